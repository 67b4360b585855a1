/*
 * Asks the adapter to connect and waits for a one-byte state code. If the first reply is empty, it
 * sleeps 500 ms and sends the request again until a reply carries data, or throws a timeout
 * UserException once 1 s has passed since the first reply. A state code of 0 means success, 1 has
 * its own error text, and any other code gives a general error that includes the code. The polling
 * blocks the calling thread.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using System.Threading;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ConnectDranerelJobClass : JobClass
    {
        private TimeSpan connectDranerelTimeout = new TimeSpan(0, 0, 0, 1,0);
        private TimeSpan pollingDelay = new TimeSpan(0, 0, 0, 0, 500);
        

        public ConnectDranerelJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.ChjStartProgress;           

            // Trigger for a new ConnectDranerel
            connection.Prepare(device, MessageNumberEnum.ConnectDranerel);

            // send 
            connection.Transfer(0);

            // check timeout
            var dt = DateTime.Now + connectDranerelTimeout;
            // Zero is the success value, so it must be overwritten by a received byte before the
            // check below means anything.
            byte stateCode = 0;
            // Any data at all ends the wait, whatever the state byte holds.
            Boolean deviceIsconnected = connection.Reader.UnreadBytes > 0;

            if (deviceIsconnected)
                stateCode = connection.Reader.ReadByte();

            while (!deviceIsconnected)
            {
                // The deadline is checked before each sleep. With 1 s and 500 ms this allows about
                // two repeat requests, depending on transfer time.
                if (DateTime.Now > dt)
                {
                    device.Connection.Tracer.Trace("Timeout connect Dranerel", null, 0);
                    throw new UserException(Texts.ChjTimeoutError);
                }

                Thread.Sleep(pollingDelay);

                // request the state again
                connection.Prepare(device, MessageNumberEnum.ConnectDranerel);

                // send 
                connection.Transfer(0);

                // receive state code until value is different from zero
                deviceIsconnected = connection.Reader.UnreadBytes > 0;
                if (deviceIsconnected)
                {
                    stateCode = connection.Reader.ReadByte();
                }
            }

            // check disconnect code user exception
            if (stateCode != 0x00)
            {
                // Every nonzero code throws, so progress reaches 1 only on success.
                switch (stateCode)
                {
                    //Other command is already running ...
                    case 0x01: throw new UserException(Texts.ChjOtherCommandRunningError, string.Format(Texts.StateCodeMask, stateCode));
                    default: throw new UserException(Texts.ChjCommonError, string.Format(Texts.StateCodeMask, stateCode));
                }  
                        
            }
            
            progressValue = 1.0F;
            progressText = Texts.ChjFinishProgress;
        }

    }
}

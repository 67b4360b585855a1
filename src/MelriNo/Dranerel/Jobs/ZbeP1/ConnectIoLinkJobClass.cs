/*
 * Asks for a connection to the IO-Link sensor node and waits for a one-byte state code. It follows
 * the same pattern as the Dranerel connect job, with a 2.5 s limit. If the first reply is empty,
 * it sleeps 500 ms and sends the request again until a reply carries data, or throws a timeout
 * UserException. State 0 is success, 1 has its own text, and any other code gives a general error
 * showing the code.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using System.Threading;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ConnectIoLinkJobClass : JobClass
    {
        /// <summary>
        /// With a 500 ms delay this allows about five repeat requests.
        /// </summary>
        private TimeSpan connectIoLinkTimeout = new TimeSpan(0, 0, 0, 2, 500);
        private TimeSpan pollingDelay = new TimeSpan(0, 0, 0, 0, 500);
        

        public ConnectIoLinkJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.CilStartProgress;           

            // Trigger connection to IO-Link SensorNode
            connection.Prepare(device, MessageNumberEnum.ConnectIoLink);

            // send 
            connection.Transfer(0);

            // check timeout
            var dt = DateTime.Now + connectIoLinkTimeout;
            byte stateCode = 0;
            // The wait ends on any reply with data; the byte's value matters only in the check
            // after the loop.
            Boolean deviceIsconnected = connection.Reader.UnreadBytes > 0;
            if (deviceIsconnected)
                stateCode = connection.Reader.ReadByte();

            while (!deviceIsconnected)
            {
                // The deadline is counted from after the first transfer, not from the start of the
                // job.
                if (DateTime.Now > dt)
                {
                    device.Connection.Tracer.Trace("Timeout connect Io-Link", null, 0);
                    throw new UserException(Texts.CilTimeoutError);
                }

                Thread.Sleep(pollingDelay);

                // request the state again
                connection.Prepare(device, MessageNumberEnum.ConnectIoLink);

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
                // Nonzero codes always throw, so the final progress is set only on success.
                switch (stateCode)
                {
                    //Other command is already running ...
                    case 0x01: throw new UserException(Texts.CilOtherCommandRunningError, string.Format(Texts.StateCodeMask, stateCode));
                    default: throw new UserException(Texts.CilCommonError, string.Format(Texts.StateCodeMask, stateCode));
                }                   
                      
            }
            
            progressValue = 1.0F;
            progressText = Texts.CilFinishProgress;
        }

    }
}

/*
 * Sends TransferIoLinkEventsCommand and reads the reply as one error byte followed by three-byte
 * event records, filling ReceivedEvents. The list is created once per instance and cleared at the
 * start of each run, so anyone holding a reference to it sees it emptied and refilled.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.ZbeP1;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveIoLinkEventJobClass : JobClass
    {
        TimeSpan receiveIoLinkParameterTimeout = new TimeSpan(0, 0, 0, 1, 500);
        TimeSpan pollingDelay = new TimeSpan(0, 0, 0, 0, 100);
        
        public List<EventDataClass> ReceivedEvents { get; private set; }
        public byte ErrorCode { get; private set; }

        public ReceiveIoLinkEventJobClass(DeviceClass device)
            : base(device)
        {
            // Created here so that ExecuteEmbeddedBp can clear it without a null check.
            this.ReceivedEvents = new List<EventDataClass>();
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            ReceivedEvents.Clear();
            progressValue = 0.0F;
            progressText = Texts.RcsjStartProgress;
                        
            // trigger for a new Event reception at the zbeP1/HPG
            connection.Prepare(device, MessageNumberEnum.TransferIoLinkEventsCommand);

            // send 
            connection.Transfer(1);
            // The error byte is only stored; it does not stop the events from being read.
            ErrorCode = connection.Reader.ReadByte();

            // One buffer is filled again for every record before it is passed to EventDataClass.
            byte[] eventData = new byte[3];
            // The loop expects the remaining length to be a multiple of three. For example, 7
            // bytes give an error code and two events.
            while (connection.Reader.UnreadBytes > 0)
            {
                eventData[0] = connection.Reader.ReadByte();
                eventData[1] = connection.Reader.ReadByte();
                eventData[2] = connection.Reader.ReadByte();

                ReceivedEvents.Add(new EventDataClass(eventData));

            }
            progressValue = 1.0F;
            progressText = Texts.RcsjFinishProgress;
        }
    }
}

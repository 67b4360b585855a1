/*
 * Checks the connection state for the event flag and fetches events only when it is set, copying
 * the event list and the error code from the event job. When the flag is clear, Events and
 * ErrorCode keep their values from an earlier run on the same instance, or null and 0 on the first
 * run.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.ZbeP1;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveIoLinkEventInformationsJobClass : MultiJobClass
    {

        // True if the last measured values contain new events.
        public bool EventsOccurs { get; private set; }

        // If EventsOccurs is true this list contains the current events.
        public List<EventDataClass> Events { get; private set; }

        public byte ErrorCode { get; private set; }

        public ReceiveIoLinkEventInformationsJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            embeddedJob = new ReceiveConnectionStateJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
            ReceiveConnectionStateJobClass connectionStateJob = embeddedJob as ReceiveConnectionStateJobClass;
            // Reading EventFlag needs State, which the connection-state job sets on success; a
            // failure there throws before this line.
            EventsOccurs = connectionStateJob.State.EventFlag;

            if (EventsOccurs)
            {
                // Writes to the console in addition to any progress reporting.
                Console.WriteLine(Texts.EventOccurred);
                embeddedJob = new ReceiveIoLinkEventJobClass(device);
                embeddedJob.ExecuteEmbeddedBp(connection);
                ReceiveIoLinkEventJobClass eventJob = embeddedJob as ReceiveIoLinkEventJobClass;
                // This is the event job's own list, not a copy of its contents.
                Events = eventJob.ReceivedEvents;
                ErrorCode = eventJob.ErrorCode;
            }
        }

    }
}

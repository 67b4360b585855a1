/*
 * Runs a caller-supplied list of request jobs one after another on the same connection, in list
 * order. An exception from one request stops the ones after it. GetRequest looks a request up by
 * its Parameter string.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class TransmitIoLinkParametersJobClass : MultiJobClass
    {
        private List<TransmitIoddRequestJobClass> requests;

        public byte[] DeviceName { get; private set; }
        public String JobName { get; private set; }

        public TransmitIoLinkParametersJobClass(DeviceClass device, List<TransmitIoddRequestJobClass> requests, string jobName)
            : base(device)
        {
            // The list reference is stored, so changes the caller makes to the list later affect
            // what runs.
            this.requests = requests;
            JobName = jobName;
        }

        
        /// <summary>
        /// A linear search that returns the first request whose Parameter matches exactly, or null
        /// if none does.
        /// </summary>
        public TransmitIoddRequestJobClass GetRequest(String parameter)
        {
            TransmitIoddRequestJobClass request = null;
            foreach(var req in this.requests )
            {
                if (req.Parameter == parameter)
                {
                    request = req;
                    break;
                }
            }

            return request;
        }
        

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            foreach(var iodd in this.requests)
            {
                // Each request runs directly, without being stored in embeddedJob.
                iodd.ExecuteEmbeddedBp(connection);
            }
        }



    }
}

using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    /// <summary>
    /// Writes an IO-Link parameter: the request of ReceiveIoLinkParameterJobClass followed by the data.
    /// </summary>
    public class TransmitIoddRequestJobClass : ReceiveIoLinkParameterJobClass
    {

        public TransmitIoddRequestJobClass(DeviceClass device, ushort index, byte subIndex, String parameter, byte[] data)
            : base(device, index, subIndex, "TransmitIoddRequest")
        {
            this.Parameter = parameter;
            // TransmitData is appended to the first request after index and subindex. Parameter is
            // only stored and never sent.
            this.TransmitData = data;
        }
        public String Parameter { get; private set; }

    }
}

/*
 * A parameter read labeled "ReceiveIoddRequest" that also holds a Parameter string. That string is
 * not sent; the read itself is the base class's unchanged.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveIoddRequestJobClass   : ReceiveIoLinkParameterJobClass
    {

        public ReceiveIoddRequestJobClass(DeviceClass device, ushort index, byte subIndex, String parameter)
            : base(device, index, subIndex, "ReceiveIoddRequest")
        {
            this.Parameter = parameter;
        }
        public String Parameter { get; private set; }

    }
}

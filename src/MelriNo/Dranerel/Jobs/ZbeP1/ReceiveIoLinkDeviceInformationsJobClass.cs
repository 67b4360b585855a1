/*
 * Collects basic IO-Link device data through three parameter reads in a row: index 0x12, index
 * 0x13 and index 0x00, each with subindex 0. Each read throws on failure, which ends the job and
 * leaves the later properties with their earlier values. The name and the page information are
 * kept as raw bytes. The material number is turned into a string.
 */
using System.Text;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveIoLinkDeviceInformationJobClass : MultiJobClass
    {
        public byte[] DeviceName { get; private set; }
        public string MaterialNumber { get; private set; }
        public byte[] PageInfos { get; private set; }            

        
                
                        
        public ReceiveIoLinkDeviceInformationJobClass(DeviceClass device)
            : base(device)
        {
        }

        
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // receive device name
            embeddedJob = new ReceiveIoLinkParameterJobClass(device, (ushort)0x12, (byte)0x00);
            embeddedJob.ExecuteEmbeddedBp(connection);
            // The cast gives the concrete job back so its ReceivedData can be read.
            ReceiveIoLinkParameterJobClass curJob = embeddedJob as ReceiveIoLinkParameterJobClass;
            DeviceName = curJob.ReceivedData;

            //receive material number
            embeddedJob = new ReceiveIoLinkParameterJobClass(device, (ushort)0x13, (byte)0x00);
            embeddedJob.ExecuteEmbeddedBp(connection);
            curJob = embeddedJob as ReceiveIoLinkParameterJobClass;
            // Zero bytes are dropped and each remaining byte becomes one char, without any
            // multi-byte decoding. For example, bytes 0x41 0x00 0x42 give "AB".
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var item in curJob.ReceivedData)
            {
                if (item != 0)
                {
                    stringBuilder.Append((char)item);
                }
            }

            MaterialNumber = stringBuilder.ToString();

            // Receive page infos
            embeddedJob = new ReceiveIoLinkParameterJobClass(device, (ushort)0x00, (byte)0x00);
            embeddedJob.ExecuteEmbeddedBp(connection);
            curJob = embeddedJob as ReceiveIoLinkParameterJobClass;
            // Kept unparsed, exactly as received after the state byte.
            PageInfos = curJob.ReceivedData;
            
        }
        

    }
}

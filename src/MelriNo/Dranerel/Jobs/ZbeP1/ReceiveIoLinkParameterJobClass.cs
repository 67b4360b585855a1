/*
 * Reads one IO-Link parameter through the adapter. The request carries the 16-bit index, the
 * subindex and any TransmitData. The reply starts with a state byte, and all the bytes after it
 * become ReceivedData. If the first reply is empty, it sleeps 100 ms and sends a bare
 * TransferIoLinkParameter request until data arrives, or throws a timeout UserException after 1.5
 * s. State 0 is success. Codes 1, 2 and 3 have their own texts, and any other code gives a general
 * error.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using System.Threading;

namespace MelriNo.Dranerel.Jobs.ZbeP1
{
    public class ReceiveIoLinkParameterJobClass : JobClass
    {
        /// <summary>
        /// With a 100 ms delay this allows about fifteen repeat requests.
        /// </summary>
        TimeSpan receiveIoLinkParameterTimeout = new TimeSpan(0, 0, 0, 1, 500);
        TimeSpan pollingDelay = new TimeSpan(0, 0, 0, 0, 100);

        public ushort Index { get; private set; }
        public byte   SubIndex { get; private set; }
        public String JobName { get; private set; }
        public byte[] ReceivedData { get; private set; }
        /// <summary>
        /// Protected and set by nothing shown here, so it stays null unless a subclass assigns it
        /// before execution.
        /// </summary>
        protected byte[] TransmitData { get; set; }

        public ReceiveIoLinkParameterJobClass(DeviceClass device, ushort index, byte subIndex)
            : base(device)
        {
            this.Index = index;
            this.SubIndex = subIndex;
        }

        /// <summary>
        /// Only this constructor sets JobName; the shorter one leaves it null.
        /// </summary>
        public ReceiveIoLinkParameterJobClass(DeviceClass device, ushort index, byte subIndex, String JobName)
            : base(device)
        {
            this.Index = index;
            this.SubIndex = subIndex;
            this.JobName = JobName;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.RipjStartProgress;

            // trigger for a new IoLink ReceiveParameter at the zbeP1/HPG
            // This trigger is executed two times because the zbeP1/HPG swithc between master_1 and master_2
            connection.Prepare(device, MessageNumberEnum.TransferIoLinkParameter);
            // Index goes first as UInt16, followed by SubIndex and any TransmitData; the repeat
            // requests below send none of these.
            connection.Writer.WriteUInt16(Index);
            connection.Writer.WriteByte(SubIndex);
            if (TransmitData != null)
                connection.Writer.WriteData(TransmitData, 0, TransmitData.Length);

            // send 
            connection.Transfer(0);

            // check timeout
            var dt = DateTime.Now + receiveIoLinkParameterTimeout;
            byte stateCode = 0;
            Boolean parameterReceived = connection.Reader.UnreadBytes > 0;

            if (parameterReceived)
            {
                stateCode = connection.Reader.ReadByte();
                // The payload is stored before the state is checked, so after an error it still
                // holds the bytes of the failing reply.
                ReceivedData = connection.Reader.ReadData(connection.Reader.UnreadBytes);
            }

            while (!parameterReceived)
            {
                if (DateTime.Now > dt)
                {
                    device.Connection.Tracer.Trace("Timeout receive parameter", null, 0);
                    throw new UserException(Texts.RipjTimeoutError);
                }

                // This blocks the calling thread; an abort takes effect only through the
                // connection during a transfer.
                Thread.Sleep(pollingDelay);

                // send a second ReceiveParameter request at the zbeP1/HPG
                connection.Prepare(device, MessageNumberEnum.TransferIoLinkParameter);
                
                // send 
                connection.Transfer(0);

                // receive state code until value is different from zero
                parameterReceived = connection.Reader.UnreadBytes > 0;
                if (parameterReceived)
                {
                    stateCode = connection.Reader.ReadByte();
                    // For example, a reply of 00 41 42 gives state 0 and ReceivedData 41 42.
                    ReceivedData = connection.Reader.ReadData(connection.Reader.UnreadBytes);
                }
            }
            

            // check disconnect code user exception
            if (stateCode != 0x00)
            {
                switch (stateCode)
                {
                    // Any nonzero state throws, so the finishing progress text is never shown
                    // after an error.
                    case 0x01: throw new UserException(Texts.RipjDeviceNotConnectedError, string.Format(Texts.StateCodeMask, stateCode));
                    case 0x02: throw new UserException(Texts.RipjZbeP1IsBusy, string.Format(Texts.StateCodeMask, stateCode));
                    case 0x03: throw new UserException(Texts.RipjReceiveDataSizeError, string.Format(Texts.StateCodeMask, stateCode));                                        
                    default: throw new UserException(Texts.RipjCommonError, string.Format(Texts.StateCodeMask, stateCode));
                }                
                

            }
            
            progressValue = 1.0F;
            progressText = Texts.RipjFinishProgress;
        }
    }
}

using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Transfers data to and from an I2C device behind the ZBE P1.
    /// Request: address, receive count, delay (ms, UInt16), send data. Response: I2C state (0 = ok), received data.
    /// </summary>
    public class TransferI2cTunnelJobClass : JobClass
    {
        private byte i2cAddress;
        private List<byte> sendData;
        private int receiveCount;
        private int delayMs;

        /// <summary>
        /// sendData must not be null. It is turned into an array only when the job executes, so
        /// changes made to the list before then are sent.
        /// </summary>
        public TransferI2cTunnelJobClass(DeviceClass device, byte i2cAddress, List<byte> sendData, int receiveCount, int delayMs)
            : base(device)
        {
            this.i2cAddress = i2cAddress;
            this.sendData = sendData;
            this.receiveCount = receiveCount;
            this.delayMs = delayMs;
        }

        /// <summary>Result of the transfer on the I2C bus</summary>
        public ResultClass I2cResult { get; private set; }

        /// <summary>Data received from the I2C device</summary>
        public byte[] ReceivedData { get; private set; }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.TransferringI2cData;

            connection.Prepare(device, MessageNumberEnum.I2cTunnel);
            connection.Writer.WriteByte(i2cAddress);
            // Receive count and delay are cast without range checks. Only 0 to 255 bytes and 0 to
            // 65535 ms fit; larger values keep their low bits only.
            connection.Writer.WriteByte((byte)receiveCount);
            connection.Writer.WriteUInt16((ushort)delayMs);
            connection.Writer.WriteData(sendData.ToArray(), 0, sendData.Count);
            // One byte is required back, the I2C state. Received data follows it only when the
            // state is 0.
            connection.Transfer(1);

            byte state = connection.Reader.ReadByte();
            I2cResult = state == 0 ? new ResultClass(true) : new ResultClass(string.Format(Texts.I2cError, state));
            // On a nonzero state no data is read, and ReceivedData is an empty array rather than
            // null.
            ReceivedData = state == 0 ? connection.Reader.ReadData(receiveCount) : new byte[0];

            progressValue = 1;
            progressText = Texts.I2cDataTransferred;
        }
    }
}

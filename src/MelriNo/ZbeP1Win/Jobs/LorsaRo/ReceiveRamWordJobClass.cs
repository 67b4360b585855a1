/*
 * Reads one 16-bit RAM word over the I2C tunnel, then reads it a second time to confirm it. Each
 * read is two transfers: a one-byte read command with no reply, then an empty transfer asking for
 * two reply bytes. The word is kept both as received and byte-swapped, and any failure or mismatch
 * ends in a UserException.
 */
using System;
using System.Collections.Generic;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    public class ReceiveRamWordJobClass : JobClass {

        byte i2cAddress;
        byte address;

        public ReceiveRamWordJobClass(DeviceClass device, byte i2cAddress, byte address)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.address = address;
        }

        /// <summary>
        /// Little-endian view of the reply: the first byte is low, the second byte high.
        /// </summary>
        public UInt16 ReceivedData { get; private set; }

        /// <summary>
        /// Big-endian view of the reply: the first byte is high, the second byte low.
        /// </summary>
        public UInt16 ReceivedDataSwapped { get; private set; }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            ResultClass result;

            progressText = string.Format(Texts.StartReceiveRam, address.Format(2, true));
            progressValue = 0;

            byte cmd = Commands.ReadRam0;
            byte ramAddr = address;

            // Addresses 0x00 to 0x0F go into the low nibble of ReadRam0, so 0x05 gives 0x45.
            // Higher addresses are rebased by 0x10 and only their low three bits enter ReadRam1,
            // so 0x12 gives 0x52 and only 0x10 to 0x17 get distinct commands.
            if (address > 0x0F) {
                cmd = Commands.ReadRam1;
                ramAddr -= 0x10;
                cmd |= (byte)(ramAddr & 0x7);
            } else {
                cmd |= (byte)(ramAddr & 0xF);
            }

            var sendData = new List<byte>();
            sendData.Add(cmd);

            var job = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 0);
            result = job.Execute();

            if (result) {
                result = job.I2cResult;
                if (result) {

                    job = new TransferI2cTunnelJobClass(device, i2cAddress, new List<byte>(), 2, 100);
                    result = job.Execute();

                    if (result) {
                        result = job.I2cResult;
                        if (result) {

                            // With reply bytes 0x12 then 0x34, ReceivedDataSwapped becomes 0x1234
                            // and ReceivedData 0x3412. Both are set before the confirming read, so
                            // they keep these values even if that read fails.
                            ReceivedDataSwapped = job.ReceivedData[1];
                            ReceivedDataSwapped += (UInt16)(job.ReceivedData[0] << 8);

                            UInt16 data = job.ReceivedData[0];
                            data += (UInt16)(job.ReceivedData[1] << 8);
                            ReceivedData = data;
                        }
                    }
                }
            }

            // second read to check
            if (result) {
                // job still holds the first reply here, and the comparison below needs its bytes,
                // so the repeated read goes into the separate job2. This step runs only when the
                // first read succeeded.
                var job2 = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 0);
                result = job2.Execute();

                if (result) {
                    result = job2.I2cResult;
                    if (result) {

                        job2 = new TransferI2cTunnelJobClass(device, i2cAddress, new List<byte>(), 2, 100);
                        result = job2.Execute();

                        if (result) {
                            result = job2.I2cResult;
                            if (result) {

                                // A mismatch in either byte is recorded by setting the result's
                                // error message, the same way HandleCrc marks a failed check
                                // before testing the result.
                                if (job2.ReceivedData[0] != job.ReceivedData[0] || job2.ReceivedData[1] != job.ReceivedData[1]) {
                                    result.ErrorMessage = Texts.ErrorReadRamWord;
                                }
                            }
                        }
                    }
                }
            }

            // The thrown exception names the RAM address and carries the result's error message as
            // its detail.
            if (!result) {
                throw new UserException(
                    string.Format(Texts.ErrorReadRamWord, address.Format(2, true)),
                    result.ErrorMessage
                );
            }

            progressValue = 1;
            progressText = string.Format(Texts.FinishReceiveRam, address.Format(2, true));
        }
    }

    //##########################################################################

}

/*
 * Reads one 16-bit EEPROM word over an I2C tunnel in two transfers: a command that selects the
 * word, then a read that returns its two bytes. Each step needs both the job's own result and its
 * I2C result to succeed, and any failure raises a UserException naming the address. The word is
 * exposed in both byte orders so callers pick the one the stored value uses.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    /// <summary>
    /// Reads one EEPROM word of the ASIC: the read command (words 0..15 and 16..23 in the command byte,
    /// others as a second byte), then the word, high byte first.
    /// </summary>
    public class ReceiveEepromWordJobClass : JobClass {

        byte i2cAddress;
        byte address;

        public ReceiveEepromWordJobClass(DeviceClass device, byte i2cAddress, byte address)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.address = address;
        }

        public UInt16 ReceivedData { get; private set; }

        public UInt16 ReceivedDataSwapped { get; private set; }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            progressText = string.Format(Texts.StartReceiveEepromWord, address.Format(2, true));
            progressValue = 0;

            var sendData = new List<byte>();
            // Example: address 0x05 sends one byte, ReadEeWord0 | 0x05. Address 0x13 sends
            // ReadEeWord1 | 0x03. Address 0x20 sends ReadEeWord followed by 0x20.
            if (address < 0x10) {
                sendData.Add((byte)(Commands.ReadEeWord0 | address));
            } else if (address < 0x18) {
                sendData.Add((byte)(Commands.ReadEeWord1 | (address - 0x10)));
            } else {
                sendData.Add(Commands.ReadEeWord);
                sendData.Add(address);
            }

            // The first transfer only sends the command. The read is attempted only when that
            // succeeded, so result holds the first failure.
            var job = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 0);
            ResultClass result = job.Execute();
            if (result) {
                result = job.I2cResult;
            }
            if (result) {
                // This transfer sends nothing, and its ReceivedData supplies the two bytes decoded
                // below.
                job = new TransferI2cTunnelJobClass(device, i2cAddress, new List<byte>(), 2, 100);
                result = job.Execute();
                if (result) {
                    result = job.I2cResult;
                }
            }

            if (!result) {
                throw new UserException(string.Format(Texts.ErrorReadEepromWord, address.Format(2, true)), result.ErrorMessage);
            }

            // Example: received bytes 0x12, 0x34 give ReceivedDataSwapped 0x1234 and ReceivedData
            // 0x3412.
            ReceivedDataSwapped = (UInt16)((job.ReceivedData[0] << 8) + job.ReceivedData[1]);
            ReceivedData = (UInt16)(job.ReceivedData[0] + (job.ReceivedData[1] << 8));

            progressValue = 1;
            progressText = string.Format(Texts.FinishReceiveEepromWord, address.Format(2, true));
        }
    }

    //##########################################################################

}

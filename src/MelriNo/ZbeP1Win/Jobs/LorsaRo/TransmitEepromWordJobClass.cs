/*
 * Writes one 16-bit EEPROM word over the I2C tunnel in a single four-byte message. It raises a
 * UserException naming the address when either the transfer or its I2C result fails.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    /// <summary>
    /// Writes one EEPROM word of the ASIC: the write command, the address, then the data, low byte first.
    /// </summary>
    public class TransmitEepromWordJobClass : JobClass {

        byte i2cAddress;
        byte address;
        UInt16 data;

        public TransmitEepromWordJobClass(DeviceClass device, byte i2cAddress, byte address, UInt16 data)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.address = address;
            this.data = data;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            progressText = string.Format(Texts.StartTransmitEepromWord, address.Format(2, true));
            progressValue = 0;

            var sendData = new List<byte>();
            // Unlike the read, every address uses the same command byte followed by the address as
            // its own byte.
            sendData.Add(Commands.WriteEeWord);
            sendData.Add(address);
            // Low byte first, the reverse of RAM writes: data 0x1234 sends 0x34, then 0x12.
            sendData.Add((byte)data);
            sendData.Add((byte)(data >> 8));

            var job = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 100);
            ResultClass result = job.Execute();
            // The I2C result is checked only when the transfer itself succeeded.
            if (result) {
                result = job.I2cResult;
            }

            if (!result) {
                throw new UserException(string.Format(Texts.ErrorWriteEepromWord, address.Format(2, true)), result.ErrorMessage);
            }

            progressValue = 1;
            progressText = string.Format(Texts.FinishTransmitEepromWord, address.Format(2, true));
        }
    }

    //##########################################################################

}

/*
 * Programs an EDS4000 configuration in a fixed order: start calibration, recompute the checksum,
 * write every data word to RAM one I2C message at a time, copy RAM to EEPROM, then read, increment
 * and write back the programming counter. All steps share the Eds4kDeviceClass passed in. Any
 * failing step throws and stops the sequence.
 */
using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    /// <summary>
    /// Writes the configuration words of the EDS4000 with a new checksum into the ASIC's RAM, copies the RAM
    /// into the EEPROM and counts the programming.
    /// </summary>
    public class TransmitCompleteConfigurationJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;

        public TransmitCompleteConfigurationJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            embeddedJob = new TransmitStartCalibrationJobClass(device, i2cAddress);
            embeddedJob.ExecuteEmbeddedBp(connection);

            // The checksum is recomputed from the current words before any word is sent.
            eds4kDevice.Crc = eds4kDevice.CalcCrc();
            for (byte address = 0; address < Eds4kDeviceClass.CompleteDataSize; address++) {
                TransmitRamWord(address, eds4kDevice.Data[address]);
            }

            // The copy follows the loop so the EEPROM takes the complete set of RAM words just
            // written.
            embeddedJob = new CopyRamToEepromJobClass(device, i2cAddress);
            embeddedJob.ExecuteEmbeddedBp(connection);

            // The counter is read from the device first, so the increment below starts from the
            // stored count.
            embeddedJob = new ReceiveProgrammingCounterJobClass(device, i2cAddress, eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);
            eds4kDevice.InternalCalibrationData.ProgrammingCounter++;

            embeddedJob = new TransmitProgrammingCounterJobClass(device, i2cAddress, eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);
        }

        /// <summary>
        /// Writes one RAM word: the write command with the address (words 0..15 and 16..23), then the word, high byte first.
        /// </summary>
        private void TransmitRamWord(byte address, ushort data) {
            progressText = string.Format(Texts.StartTransmitRam, address.Format(2, true));
            // Progress is the fraction of words already sent, so address 0 gives 0.
            progressValue = (float)address / Eds4kDeviceClass.CompleteDataSize;

            var sendData = new List<byte>();
            // Example: address 0x05 gives WriteRam0 | 0x05, and address 0x12 gives WriteRam1 |
            // 0x02.
            sendData.Add(address < 0x10 ? (byte)(Commands.WriteRam0 | address) : (byte)(Commands.WriteRam1 | (address - 0x10)));
            // High byte first: data 0x1234 sends 0x12, then 0x34.
            sendData.Add((byte)(data >> 8));
            sendData.Add((byte)data);

            var job = new TransferI2cTunnelJobClass(device, i2cAddress, sendData, 0, 0);
            ResultClass result = job.Execute();
            if (result) {
                result = job.I2cResult;
            }
            if (!result) {
                throw new UserException(string.Format(Texts.ErrorWriteRamWord, address.Format(2, true)), result.ErrorMessage);
            }
        }
    }

    //##########################################################################

}

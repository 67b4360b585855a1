/*
 * Builds the 32-bit material number of an EDS4000 from two EEPROM words read with
 * ReceiveEepromWordJobClass and stores it in the shared Eds4kDeviceClass.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    /// <summary>
    /// Reads the material number from its two EEPROM words and identifies the device by it.
    /// </summary>
    public class ReceiveMaterialNumberJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;

        public ReceiveMaterialNumberJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            progressText = Texts.StartReceiveMaterialNumber;
            progressValue = 0;

            try {
                embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.MaterialNumberHigh);
                embeddedJob.ExecuteEmbeddedBp(connection);
                // The high word, taken with its first received byte as most significant, fills the
                // upper 16 bits.
                uint materialNumber = (uint)(embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped << 16;

                embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.MaterialNumberLow);
                embeddedJob.ExecuteEmbeddedBp(connection);
                // Example: high word 0x0001 and low word 0x86A0 give 0x000186A0, that is 100000.
                materialNumber += (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;

                // Set only after both reads succeed, so a failed read leaves the previous material
                // number in place.
                eds4kDevice.MaterialNumber = materialNumber;
            } catch {
                throw new UserException(Texts.ErrorReceiveMaterialNumber);
            }

            progressValue = 1;
            progressText = Texts.FinishReceiveMaterialNumber;
        }
    }

    //##########################################################################

}

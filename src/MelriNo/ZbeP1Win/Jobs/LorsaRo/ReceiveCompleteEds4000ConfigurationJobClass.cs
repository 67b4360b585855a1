/*
 * Reads the full EDS4000 configuration through embedded jobs on one connection. It reads all data
 * words from address 0, then the stored checksum, both into the shared Eds4kDeviceClass, and only
 * then compares them.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    /// <summary>
    /// Reads the configuration words of the EDS4000 from its EEPROM and checks their checksum.
    /// </summary>
    public class ReceiveCompleteEds4000ConfigurationJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;

        public ReceiveCompleteEds4000ConfigurationJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            embeddedJob = new ReceiveDataJobClass(device, i2cAddress, eds4kDevice, 0, Eds4kDeviceClass.CompleteDataSize);
            embeddedJob.ExecuteEmbeddedBp(connection);

            // The checksum is fetched after the words, so VerifyCrc sees both in the same device
            // object. Any exception from either embedded job leaves this method before the check.
            embeddedJob = new ReceiveCrcJobClass(device, i2cAddress, eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            // A mismatch becomes a UserException with the checksum error text.
            if (!eds4kDevice.VerifyCrc()) {
                throw new UserException(Texts.ErrorCrc);
            }
        }
    }

    //##########################################################################

}

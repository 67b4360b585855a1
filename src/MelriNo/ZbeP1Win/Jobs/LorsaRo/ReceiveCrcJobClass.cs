/*
 * Reads the EEPROM word at the Crc address and stores its byte-swapped form in eds4kDevice.Crc,
 * reporting progress from 0 to 1.
 */
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    public class ReceiveCrcJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;

        public ReceiveCrcJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            progressText = Texts.StartReceiveCrc;
            progressValue = 0;

            embeddedJob = new ReceiveEepromWordJobClass(device, i2cAddress, EepromAddresses.Crc);
            // Any exception from the read or the cast, whatever its type, is replaced by a
            // UserException with the CRC error text. The original message and details are not
            // passed on, and progress then stays at 0.
            try {
                embeddedJob.ExecuteEmbeddedBp(connection);

                eds4kDevice.Crc = (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            } catch {
                throw new UserException(Texts.ErrorReceiveCrc);
            }
            progressValue = 1;
            progressText = Texts.FinishReceiveCrc;


        }
    }

    //##########################################################################

}

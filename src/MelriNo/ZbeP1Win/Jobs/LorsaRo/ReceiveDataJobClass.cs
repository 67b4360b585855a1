/*
 * Copies a run of EEPROM words into eds4kDevice.Data, reading each word with its own embedded job
 * and storing the byte-swapped value.
 */
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace  MelriNo.ZbeP1Win.Jobs.LorsaRo {

    //##########################################################################

    public class ReceiveDataJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;
        int offset;
        int size;

        public ReceiveDataJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice, int offset, int size)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
            this.offset = offset;
            this.size = size;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {

            // The EEPROM address is the loop counter itself, so reading always starts at word 0
            // and offset only shifts the destination. For example, offset 32 and size 3 read words
            // 0 to 2 into Data[32] to Data[34]. A size of 0 or less reads nothing.
            for (byte i = 0; i < size; ++i) {

                embeddedJob = new ReceiveEepromWordJobClass(device, this.i2cAddress, i);
                embeddedJob.ExecuteEmbeddedBp(connection);
                eds4kDevice.Data[i + this.offset] = (embeddedJob as ReceiveEepromWordJobClass).ReceivedDataSwapped;
            }
        }
    }

    //##########################################################################

}

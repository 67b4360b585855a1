/*
 * Runs a fixed sequence of embedded jobs over one connection. A start-calibration transmission
 * comes first, then reads of the switch output variant, range parameters, unit, noise
 * optimisation, raw range and material number. All the receive steps get the same device, I2C
 * address and shared eds4kDevice to fill.
 */
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace  MelriNo.ZbeP1Win.Jobs.LorsaRo {

    //##########################################################################

    public class InitLorsaRoDeviceJobClass : MultiJobClass {

        byte i2cAddress;
        Eds4kDeviceClass eds4kDevice;

        public InitLorsaRoDeviceJobClass(DeviceClass device, byte i2cAddress, Eds4kDeviceClass eds4kDevice)
            : base(device) {

            this.i2cAddress = i2cAddress;
            this.eds4kDevice = eds4kDevice;
        }

        /// <summary>
        /// Each step is stored in embeddedJob and runs synchronously on the caller's connection.
        /// Nothing is caught here, so an exception from any step ends the sequence, the later reads
        /// are skipped and eds4kDevice keeps whatever the earlier steps stored.
        /// </summary>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection) {
            
            embeddedJob = new TransmitStartCalibrationJobClass(device, this.i2cAddress);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveSwitchOutputVariantJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveRangeParameterJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveUnitJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveNoiceOptimisiationJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveRawRangeJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveMaterialNumberJobClass(device, this.i2cAddress, this.eds4kDevice);
            embeddedJob.ExecuteEmbeddedBp(connection);
        }
    }

    //##########################################################################

}

/*
 * Sends an HPG parameter set as three embedded jobs on one connection: first information read from
 * the device information, then the paraset texts, then the section data.
 */
using System;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel;

namespace MelriNo.ZbeP1Win.Jobs
{
    public class TransmitHpgParasetJobClass : MultiJobClass
    {
        private HpgParasetClass hpgParaset;
        private ConfigurableDeviceClass configurableDevice;

        public TransmitHpgParasetJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice)
            : base(device)
        {
            hpgParaset = new HpgParasetClass(0);
            this.configurableDevice = configurableDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // Runs outside the try, so a failure here is not wrapped in the
            // ErrorTransmitHpgParaset UserException.
            hpgParaset.ReadInformationsFromDeviceInformation(configurableDevice.DeviceInformation);
            try
            {
                embeddedJob = new TransmitHpgParasetInformationsJobClass(device, hpgParaset);
                embeddedJob.ExecuteEmbeddedBp(connection);

                embeddedJob = new TransmitHpgParasetTextsJobClass(device, configurableDevice);
                embeddedJob.ExecuteEmbeddedBp(connection);

                embeddedJob = new TransmitHpgSectionDataJobClass(device, configurableDevice);
                embeddedJob.ExecuteEmbeddedBp(connection);
            }
            catch (Exception ex)
            {
                // When an embedded job fails, the later ones do not run, and the error is wrapped
                // with ErrorTransmitHpgParaset.
                throw new UserException(Texts.ErrorTransmitHpgParaset, ex);
            }
        }
    }
}

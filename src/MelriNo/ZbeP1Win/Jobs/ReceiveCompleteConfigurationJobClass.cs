/*
 * Rebuilds a configurable device's configuration from the device. It clears the old sections,
 * receives the extended section data and initializes the HPG dialog. It then copies the paraset
 * texts from the HPG menu and finally recomputes the internal data.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class ReceiveCompleteConfigurationJobClass : MultiJobClass
	{
    private ConfigurableDeviceClass configurableDevice;

		public ReceiveCompleteConfigurationJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
		{
      this.configurableDevice = configurableDevice;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      // Clearing first keeps sections from an earlier read from being mixed with the newly
      // received ones.
      configurableDevice.ClearSectionDataList();

      embeddedJob = new ReceiveExtendedSectionDataJobClass(device, configurableDevice);
      embeddedJob.ExecuteEmbeddedBp(connection);

      embeddedJob = new InitializeHpgDialogJobClass(device);
      embeddedJob.ExecuteEmbeddedBp(connection);
      // The menu is read only after the dialog job has run on the same connection.
      configurableDevice.HpgParasetTexts.ReadFromHpgMenu(device.HpgManager.Menu);
 
      configurableDevice.UpdateInternalData();
		}
	}
}

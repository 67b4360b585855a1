/*
 * Reads every section of a configurable device, one request per id in SectionIds, appending each
 * reply to the device's section data list.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Reads the sections of the parameter set of an HPG 3000, one message per section.
	/// </summary>
	public class ReceiveHpgSectionDataJobClass : JobClass
	{
		private ConfigurableDeviceClass configurableDevice;

		public ReceiveHpgSectionDataJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
		{
			this.configurableDevice = configurableDevice;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.RilsdStartProgress;
			progressValue = 0f;

			// Clearing first keeps the list aligned with SectionIds by index, which
			// TransmitHpgSectionDataJobClass relies on.
			configurableDevice.ClearSectionDataList();
			for (int i = 0; i < configurableDevice.SectionIds.Count; i++)
			{
				connection.Prepare(device, MessageNumberEnum.HpgParasetToMaster);
				connection.Writer.WriteByte((byte)configurableDevice.SectionIds[i]);
				connection.Transfer(0);
				configurableDevice.AddSectionDataFromBuffer(connection.Reader);
				// Example: with four sections, progress goes 0.25, 0.5, 0.75, 1. With none, no
				// request is sent.
				progressValue = (i + 1f) / configurableDevice.SectionIds.Count;
			}

			progressValue = 1f;
			progressText = Texts.RilsdFinishProgress;
		}
	}
}

/*
 * Sends each section of a configurable device in its own message: the section id byte followed by
 * that section's raw bytes.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Writes the sections of a configuration into the parameter set of an HPG 3000, one message per section.
	/// </summary>
	public class TransmitHpgSectionDataJobClass : JobClass
	{
		private ConfigurableDeviceClass configurableDevice;

		public TransmitHpgSectionDataJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
		{
			this.configurableDevice = configurableDevice;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.TilsdStartProgress;
			progressValue = 0f;

			for (int i = 0; i < configurableDevice.SectionIds.Count; i++)
			{
				// Data is paired with SectionIds by index, so SectionDataList needs an entry for
				// every id, in the order ReceiveHpgSectionDataJobClass builds it.
				byte[] sectionData = configurableDevice.SectionDataList[i];
				connection.Prepare(device, MessageNumberEnum.HpgParasetToSlave);
				// Section ids are sent as one byte, so larger values keep only the low byte.
				connection.Writer.WriteByte((byte)configurableDevice.SectionIds[i]);
				connection.Writer.WriteData(sectionData, 0, sectionData.Length);
				connection.Transfer(0);
				// Progress rises by one share per section sent.
				progressValue = (i + 1f) / configurableDevice.SectionIds.Count;
			}

			progressValue = 1f;
			progressText = Texts.TilsdFinishProgress;
		}
	}
}

/*
 * Sends the configurable device's HPG paraset texts to the device as a multipacket message and
 * reports progress from 0 to 1.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class TransmitHpgParasetTextsJobClass : JobClass
	{
    private ConfigurableDeviceClass configurableDevice;

    public TransmitHpgParasetTextsJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
    {
      this.configurableDevice = configurableDevice;
    }

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      progressText = Texts.StartTransmitHpgParasetTexts;
      progressValue = 0;

      // The packet size is set on the connection before the message is prepared.
      connection.SupportedPacketSize = 128;
      connection.Prepare(device, MessageNumberEnum.TransmitHpgParaSetTexts);

      // With no texts nothing is transmitted, but the message is still prepared and progress still
      // ends at 1.
      if(configurableDevice.HpgParasetTexts.HpgParasetTextList.Count > 0)
      {
        configurableDevice.HpgParasetTexts.WriteToBuffer(connection.Writer);
        connection.TransmitMultipacket();
      }

      progressValue = 1;
      progressText = Texts.FinishTransmitHpgParasetTexts;
		}
	}
}

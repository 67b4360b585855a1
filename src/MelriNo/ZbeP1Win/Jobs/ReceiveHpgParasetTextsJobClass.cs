/*
 * Requests the HPG paraset texts as a multipacket message on the given connection and parses them
 * into the configurable device's paraset texts.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class ReceiveHpgParasetTextsJobClass : JobClass
	{
    private ConfigurableDeviceClass configurableDevice;

    public ReceiveHpgParasetTextsJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
    {
      this.configurableDevice = configurableDevice;
    }

    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      progressText = Texts.StartReceiveHpgParasetTexts;
      progressValue = 0;

      connection.Prepare(device, MessageNumberEnum.ReceiveHpgParaSetTexts);
      connection.ReceiveMultipacket(0);

      // An empty reply leaves the existing texts unchanged instead of parsing an empty buffer.
      if (connection.Reader.UnreadBytes > 0)
      {
        configurableDevice.HpgParasetTexts.ReadFromBuffer(connection.Reader);
      }

      progressValue = 1;
      progressText = Texts.FinishReceiveHpgParasetTexts;
		}
	}
}

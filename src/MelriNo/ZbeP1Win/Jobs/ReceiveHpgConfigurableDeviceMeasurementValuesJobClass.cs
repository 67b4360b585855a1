/*
 * Reads the running measured values and then the min and max values of an HPG configurable device
 * into the supplied measurement data. Min and max are located through menu entries named "Lo." or
 * "Hi." followed by a measurement's code. This covers the first measurement, or the first two when
 * the device information lists more than one.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class ReceiveHpgConfigurableDeviceMeasurementValuesJobClass : MultiJobClass
	{
    private MeasurementDataClass measurementData;
    private DeviceInformationClass deviceInformation;

    public ReceiveHpgConfigurableDeviceMeasurementValuesJobClass(DeviceClass device, MeasurementDataClass measurementData,
      DeviceInformationClass deviceInformation) : base(device)
    {
      this.measurementData = measurementData;
      this.deviceInformation = deviceInformation;
    }

    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      // laufenden Wert auslesen
      embeddedJob = new ReceiveHpgMeasuredValuesJobClass(device, measurementData);
      embeddedJob.ExecuteEmbeddedBp(connection);

      // Min und Max über die Menutexte auslesen
      int[] minEntryIds;
      int[] maxEntryIds;

      // With two or more infos, both arrays get two slots and slot 1 comes from the second info,
      // while further infos are ignored. For example, a pressure-and-temperature device looks up
      // Lo.P, Hi.P, Lo.T and Hi.T.
      if (deviceInformation.MeasurementInfoList.Count > 1)
      {
        minEntryIds = new int[2];
        maxEntryIds = new int[2];

        HpgConfigurableDeviceMeasurementInfoClass info1 = deviceInformation.MeasurementInfoList[1] as HpgConfigurableDeviceMeasurementInfoClass;
        minEntryIds[1] = device.HpgManager.GetMenuEntryId("Lo." + info1.Code);
        maxEntryIds[1] = device.HpgManager.GetMenuEntryId("Hi." + info1.Code);
      }
      else
      {
        minEntryIds = new int[1];
        maxEntryIds = new int[1];
      }

      // Slot 0 is filled from the first info in both branches. The list must not be empty, and
      // each info used must be an HpgConfigurableDeviceMeasurementInfoClass, otherwise the as-cast
      // yields null and reading Code throws.
      HpgConfigurableDeviceMeasurementInfoClass info = deviceInformation.MeasurementInfoList[0] as HpgConfigurableDeviceMeasurementInfoClass;
      minEntryIds[0] = device.HpgManager.GetMenuEntryId("Lo." + info.Code);
      maxEntryIds[0] = device.HpgManager.GetMenuEntryId("Hi." + info.Code);

      // Job zum Auslesen der Ober- und Unterwerte aufrufen
      embeddedJob = new ReceiveHpgMinMaxValuesJobClass(device, measurementData, minEntryIds, maxEntryIds);
      embeddedJob.ExecuteEmbeddedBp(connection);
    }
	}
}

/*
 * Reads one IO-Link parameter per switch point and adds each reply to a configurable device as a
 * section. Old sections are cleared before the loop, and the internal data is recomputed once
 * after all of them arrive.
 */
using System.IO;

using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class ReceiveCompleteEds81xSectionDataJobClass : MultiJobClass
	{
    private ConfigurableDeviceClass configurableDevice;

		public ReceiveCompleteEds81xSectionDataJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice) : base(device)
		{
      this.configurableDevice = configurableDevice;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      configurableDevice.ClearSectionDataList();

      for (int switchPointIndex = 0; switchPointIndex < Eds81xParameterClass.SwitchPointCount; switchPointIndex++)
      {
        // Switch point n maps to parameter 0x40 + n. For example, index 2 reads 0x42.
        embeddedJob = new ReceiveIoLinkParameterJobClass(device, (ushort)(0x40 + switchPointIndex), 0);
        embeddedJob.ExecuteEmbeddedBp(connection);

        // Each reply buffer is wrapped in its own reader and parsed in switch point order, so
        // section order follows the index.
        BufferReaderClass reader = new BufferReaderClass(new MemoryStream((embeddedJob as ReceiveIoLinkParameterJobClass).ReceivedData));
        configurableDevice.AddSectionDataFromBuffer(reader);
      }

      configurableDevice.UpdateInternalData();
		}
	}
}

/*
 * Writes each switch point's section back to the device as IO-Link parameter 0x40 plus the switch
 * point index. This matches the layout used by the section read.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.Io;

namespace MelriNo.ZbeP1Win.Jobs
{
	public class TransmitCompleteEds81xSectionDataJobClass : MultiJobClass
	{
    private Eds81xParameterClass eds81xData;

		public TransmitCompleteEds81xSectionDataJobClass(DeviceClass device, Eds81xParameterClass eds81xData) : base(device)
		{
      this.eds81xData = eds81xData;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
      for (int switchPointIndex = 0; switchPointIndex < Eds81xParameterClass.SwitchPointCount; switchPointIndex++)
      {
        // The jobs run one after another on the same connection. If one throws, the later switch
        // points are not written.
        TransmitEds81xSectionDataJobClass transmitJob = new TransmitEds81xSectionDataJobClass(device, (ushort)(0x40 + switchPointIndex), 0,
          eds81xData.SwitchPointSections[switchPointIndex]);
        transmitJob.ExecuteEmbeddedBp(connection);
      }
		}
	}
}

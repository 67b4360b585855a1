using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs.ZbeP1;
using MelriNo.ZbeP1Win.Sections.Eds81x;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Writes a switch point of an EDS 81x as IO-Link parameter: the request of ReceiveIoLinkParameterJobClass followed by the section data.
	/// </summary>
	public class TransmitEds81xSectionDataJobClass : ReceiveIoLinkParameterJobClass
	{
		public TransmitEds81xSectionDataJobClass(DeviceClass device, ushort index, byte subIndex, SwitchPointSectionClass switchPointSection)
			: base(device, index, subIndex, "TransmitEds81xSectionData")
		{
			// Setting TransmitData here makes the base request carry the section data after the
			// index and subindex.
			TransmitData = switchPointSection.GetSectionData();
		}
	}
}

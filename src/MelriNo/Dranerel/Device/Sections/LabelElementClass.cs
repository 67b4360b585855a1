using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for labels.
	/// </summary>
	public class LabelElementClass : NoDataElementClass {
	}
}

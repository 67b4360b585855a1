using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element of a list.
	/// </summary>
	public sealed class ListItemElementClass : NoDataElementClass {
		/// <summary>
		/// text representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// ListElementClass.GetPrintData prints this Caption.
			return Caption;
		}
		
		public override bool HiddenInGroup {
			// List items are hidden in a group because their list shows them.
			get { return true; }
		}
	}
}

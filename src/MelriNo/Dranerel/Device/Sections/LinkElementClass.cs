using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for linking to a device section.
	/// </summary>
	public class LinkElementClass : NoDataElementClass {
		/// <summary>
		/// Defines the section the link points to. Also defines the number 
		/// whether the link shows in the configuration or not.
		/// </summary>
		public int LinkedSectionId {
			// Comes from AdditionalInfo, so the value ranges from 0 to 255.
			get { return AdditionalInfo; }
		}
		
		public override bool HiddenInGroup {
			// Link elements are always hidden in a group.
			get { return true; }
		}
	}
}

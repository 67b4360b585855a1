using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for Password.
	/// </summary>
	public sealed class PasswordElementClass : StringElementClass {
	}
}

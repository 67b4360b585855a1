using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MelriNo.Forms
{
	/// <summary>
	/// Attaches one <see cref="LayoutDataClass"/> to each control.
	/// </summary>
	public static class LayoutDataExtension
	{
		/// <summary>
		/// Holds data only as long as the control lives, and does not keep the control alive
		/// itself.
		/// </summary>
		private static ConditionalWeakTable<Control, LayoutDataClass> table = new ConditionalWeakTable<Control, LayoutDataClass>();

		/// <summary>
		/// gets the layout data of the control, created on first access
		/// </summary>
		public static LayoutDataClass GetLayoutData(this Control control)
		{
			return table.GetOrCreateValue(control);
		}
	}
}

using System;
using System.Windows.Forms;

namespace MelriNo.Dranerel.Device.Forms
{
	static class Program
	{
		/// <summary>
		/// Shows the DRANEREL service window as the main window.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new DemoDialogClass().Show());
		}
	}
}

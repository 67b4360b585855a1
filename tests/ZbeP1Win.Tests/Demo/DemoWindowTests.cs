using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Dranerel.Device.Forms;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Demo
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DemoWindowTests
	{
		private static Form Shown(string caption)
		{
			Form shown = null;
			MainFormDriver.Pump(() => (shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption)) != null);
			return shown;
		}

		[Fact]
		public void DemoWindowConnectsAndOpensTheTestBenchFromTheParaBaseFolderOfTheSettings()
		{
			string config = Path.Combine(Path.GetTempPath(), "demo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(config, "ZbeP1Win"));
			using (DeviceStandIn standIn = new DeviceStandIn("dranerel"))
			{
				File.WriteAllText(Path.Combine(config, "ZbeP1Win", "Settings.ini"), "[UsedPorts]\r\nP01Kind=Serial\r\nP01PortName=" + standIn.PortName
					+ "\r\nP01Baudrate=38400\r\n[Directories]\r\nParaBase=Data/ParaBase\r\n");
				string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
				try
				{
					DemoDialogClass demo = new DemoDialogClass();
					Form form = demo.Show();
					ShownForm.Find<Button>(form, b => b.Name == "ConnectButton").PerformClick();
					TextBox connected = ShownForm.Find<TextBox>(form, t => t.Name == "ConnectedDeviceText");
					MainFormDriver.Pump(() => connected.Text != "");
					Assert.StartsWith("DEMO-DRNV01.00", connected.Text);

					ListBox pages = ShownForm.Find<ListBox>(form, l => true);
					pages.SelectedIndex = pages.Items.Count - 1; // the service page, added on connect
					Button testBench = ShownForm.Find<Button>(form, b => b.Name == "TestBenchDialogButton");
					MainFormDriver.Pump(() => testBench.CanSelect);
					testBench.PerformClick();
					Form bench = Shown("Test bench");
					Assert.NotNull(ShownForm.Find<Label>(bench, l => l.Text == "Pressure [0.1 bar]"));
					demo.Close();
				}
				finally
				{
					Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
					Directory.Delete(config, true);
				}
			}
		}
	}
}

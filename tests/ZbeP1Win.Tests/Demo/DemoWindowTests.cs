/*
 * Drives the demo window end to end against a DeviceStandIn. Each test runs through Serve, which
 * writes a temporary settings folder pointing at that device's port, connects, selects the service
 * page and then hands the window to the test. Tests open windows from the service page by button
 * and wait for them by caption through the message pump. Afterwards Serve closes the test bench
 * and the demo window in a set order, then restores the environment and deletes the folder. The
 * class is in the Forms collection, so xUnit does not run it in parallel with the other tests of
 * that collection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Forms;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Demo
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DemoWindowTests
	{
		/// <summary>
		/// Pumps messages until a visible form with exactly this caption is open, and returns the
		/// last such form in Application.OpenForms.
		/// </summary>
		private static Form Shown(string caption)
		{
			Form shown = null;
			MainFormDriver.Pump(() => (shown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Text == caption)) != null);
			return shown;
		}

		/// <summary>
		/// Starts the service window against the stand-in's DRANEREL device with the ParaBase folder of the settings,
		/// connects, hands its service page to the use and closes it, the test bench first.
		/// </summary>
		private static void Serve(Action<DemoDialogClass, Form> use)
		{
			// A fresh folder per run; XDG_CONFIG_HOME is pointed at it below, so the settings are
			// read from ZbeP1Win/Settings.ini inside it.
			string config = Path.Combine(Path.GetTempPath(), "demo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(config, "ZbeP1Win"));
			using (DeviceStandIn standIn = new DeviceStandIn("dranerel"))
			{
				// Port 01 is the DeviceStandIn's serial port at 38400 baud; ParaBase is given as a
				// relative path.
				File.WriteAllText(Path.Combine(config, "ZbeP1Win", "Settings.ini"), "[UsedPorts]\r\nP01Kind=Serial\r\nP01PortName=" + standIn.PortName
					+ "\r\nP01Baudrate=38400\r\n[Directories]\r\nParaBase=Data/ParaBase\r\n");
				// The earlier value is kept so the finally block can put it back even when the use
				// fails.
				string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
				try
				{
					DemoDialogClass demo = new DemoDialogClass();
					Form form = demo.Show();
					ShownForm.Find<Button>(form, b => b.Name == "ConnectButton").PerformClick();
					TextBox connected = ShownForm.Find<TextBox>(form, t => t.Name == "ConnectedDeviceText");
					// Waits until connecting has filled in the device text; the device is expected
					// to answer with an identifier beginning with DEMO-DRNV01.00.
					MainFormDriver.Pump(() => connected.Text != "");
					Assert.StartsWith("DEMO-DRNV01.00", connected.Text);

					// Takes the first list box in the window, the page list.
					ListBox pages = ShownForm.Find<ListBox>(form, l => true);
					pages.SelectedIndex = pages.Items.Count - 1; // the service page, added on connect
					use(demo, form);
					// the test bench resets the test state as it closes: that job ends before the demo window closes the port
					ManagedDialogClass bench = DialogManager.Get(demo.Name + ".Device.TestBenchManager");
					if (bench != null)
					{
						MessageHeaderClass progress = Library.DeviceDialogsTests.Progress(bench);
						bench.Close();
						// Waits both for the bench to leave the dialog manager and for its
						// progress header to turn inactive.
						MainFormDriver.Pump(() => DialogManager.Get(bench.Name) == null && !progress.Active);
					}
					demo.Close();
				}
				finally
				{
					Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
					Directory.Delete(config, true);
				}
			}
		}

		/// <summary>clicks a button of the service page once it can be clicked and returns the window it opens</summary>
		private static Form Open(Form demo, string button, string caption)
		{
			Button open = ShownForm.Find<Button>(demo, b => b.Name == button);
			// Right after the page switch the button can still be disabled or hidden, and a click
			// then would do nothing.
			MainFormDriver.Pump(() => open.CanSelect);
			open.PerformClick();
			return Shown(caption);
		}

		private static T Named<T>(Form form, string name) where T : Control
		{
			return ShownForm.Find<T>(form, control => control.Name == name);
		}

		[Fact]
		public void DemoWindowConnectsAndOpensTheTestBenchFromTheParaBaseFolderOfTheSettings()
		{
			Serve((service, demo) =>
			{
				Form bench = Open(demo, "TestBenchDialogButton", "Test bench");
				Assert.NotNull(ShownForm.Find<Label>(bench, l => l.Text == "Pressure [0.1 bar]"));
			});
		}

		[Fact]
		public void TestBenchClosesTheUpDownWindowOfAnOutputWithIt()
		{
			Serve((service, demo) =>
			{
				Form bench = Open(demo, "TestBenchDialogButton", "Test bench");
				Named<Button>(bench, "Button0").PerformClick();
				Form upDown = null;
				// The output's window has no caption to search by, so it is found as the last
				// visible form that holds a NumericUpDownBox.
				MainFormDriver.Pump(() => (upDown = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && Named<NumericUpDown>(f, "NumericUpDownBox") != null)) != null);
				ShownForm.Click(bench, "Close");
				// Closing the bench must hide that window as well.
				MainFormDriver.Pump(() => !upDown.Visible);
				Assert.False(upDown.Visible);
			});
		}

		[Fact]
		public void TableShowsEveryRowTheDeviceSendsAndSendsAnEdit()
		{
			Serve((service, demo) =>
			{
				Form table = Open(demo, "DranerelTableButton", "DRANEREL parameter");
				DataGridView grid = Named<DataGridView>(table, "TableDataGridView");
				Named<Button>(table, "ReceiveTableButton").PerformClick();
				// More than one row means data has arrived, because the grid also keeps its empty
				// new-row line.
				MainFormDriver.Pump(() => grid.Rows.Count > 1);
				// Column 0 of each data row, leaving out the new-row line, must match the six
				// values the device sends.
				Assert.Equal(new[] { "0.0", "50.0", "100.0", "150.0", "200.0", "250.0" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
				// Changes column 1 of the last row, so the receive after the transmit shows
				// whether the edit reached the device.
				grid.Rows[5].Cells[1].Value = "240.0";
				Named<Button>(table, "TransmitTableButton").PerformClick();
				// The same progress header serves both the transmit and the later receive, so each
				// wait is on it turning inactive.
				MessageHeaderClass progress = Library.DeviceDialogsTests.Progress(DialogManager.Get(service.Name + ".Device.DranerelTableDialog"));
				MainFormDriver.Pump(() => !progress.Active);
				Named<Button>(table, "ReceiveTableButton").PerformClick();
				MainFormDriver.Pump(() => !progress.Active);
				Assert.Equal("240.0", grid.Rows[5].Cells[1].Value);
			});
		}

		[Fact]
		public void TableReceivesEveryRowAfterTheCurrentCellWasInTheNewRowLine()
		{
			Serve((service, demo) =>
			{
				Form table = Open(demo, "DranerelTableButton", "DRANEREL parameter");
				DataGridView grid = Named<DataGridView>(table, "TableDataGridView");
				Named<Button>(table, "ReceiveTableButton").PerformClick();
				MainFormDriver.Pump(() => grid.Rows.Count > 1);
				grid.Rows[0].Cells[0].Value = "edited";
				// Leaves the current cell in the new-row line, which is the state this test
				// receives from.
				grid.CurrentCell = grid.Rows[grid.NewRowIndex].Cells[0];
				Named<Button>(table, "ReceiveTableButton").PerformClick();
				// Waits until row 0 is overwritten by received data; after that, all six rows must
				// be back.
				MainFormDriver.Pump(() => (string)grid.Rows[0].Cells[0].Value != "edited");
				Assert.Equal(new[] { "0.0", "50.0", "100.0", "150.0", "200.0", "250.0" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value));
			});
		}

		[Fact]
		public void MeasuredValuesTableStartsItsColumnsAtTheLeftEdgeAndEndsTheirValuesAtTheRight()
		{
			Serve((service, demo) =>
			{
				Form values = Open(demo, "MeasuredValuesButton", "Jalnonix Device Measured Values");
				PictureBox box = Named<PictureBox>(values, "MeasuremendValuePictureBox");
				// Draws only after the device has delivered measured values.
				MainFormDriver.Pump(() => service.Device.MeasuredValues != null);
				Bitmap bitmap = new Bitmap(box.Width, box.Height);
				// Renders the picture box into a bitmap. For each 20-pixel band, the scan below
				// collects the x positions where any pixel differs from the bottom-right pixel,
				// which is taken as background, so First and Last are the leftmost and rightmost
				// drawn pixels.
				box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, box.Height));
				// the rows of titles, of the pressure and of the temperature, at y 5, 30 and 55
				int[][] rows = new[] { 5, 30, 55 }.Select(top => Enumerable.Range(0, bitmap.Width)
					.Where(x => Enumerable.Range(top, 20).Any(y => bitmap.GetPixel(x, y) != bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1))).ToArray()).ToArray();
				Assert.All(rows, row => Assert.InRange(row.First(), 5, 10)); // the table starts at x 5
				Assert.InRange(rows[2].Last(), rows[1].Last() - 2, rows[1].Last() + 2); // "102.2" and "23.5" end at the right edge of the last column
				values.Close(); // closes once its measuring has ended; the service window stays open while it is open
				MainFormDriver.Pump(() => !values.Visible);
			});
		}
	}
}

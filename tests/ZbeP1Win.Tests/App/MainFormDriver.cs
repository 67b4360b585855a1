using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MelriNo.Io;
using MelriNo.Io.Forms;
using MelriNo.ZbeP1Win;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.App
{
	/// <summary>
	/// Starts the program's main window with chosen settings and works its menus.
	/// </summary>
	internal static class MainFormDriver
	{
		public static MainForm Start(string languageCode, string portName = "")
		{
			// The language and the port are saved to the settings file before the window is
			// created, so the window starts with them.
			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("CurrentLanguage");
			ApplicationSettings.Ini.WriteString("LanguageCode", languageCode);
			ApplicationSettings.Ini.SelectSection("UsedPorts");
			ApplicationSettings.Ini.WriteString("P01PortName", portName);
			FormsApplicationSettings.SaveToFile();
			// the main window's background workers report to the window's thread, as under Application.Run
			System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Processes the window messages until the condition holds, for at most the given time: by default two minutes,
		/// since a connect may take far longer on a fresh or busy machine than the seconds it takes else.
		/// </summary>
		public static void Pump(Func<bool> condition, int milliseconds = 120000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			// The condition is checked first, so one that already holds returns at once. A timeout
			// returns without throwing, and the callers' assertions report it.
			while (!condition() && DateTime.Now < end)
			{
				Application.DoEvents();
				// The short sleep keeps the loop from spinning while it waits.
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Connects through the menu and waits until the connection has been established or has failed.
		/// </summary>
		public static void Connect(MainForm form)
		{
			MenuStrip menu = (MenuStrip)typeof(MainForm).GetField("menuStrip1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			Click(form, "connectToolStripMenuItem");
			// The menu stays disabled while the connect runs.
			Pump(() => menu.Enabled);
		}

		/// <summary>
		/// Acts on the next window that shows and matches, from inside its message loop.
		/// </summary>
		public static void Then(Func<Form, bool> match, Action<Form> action)
		{
			Timer timer = new Timer();
			timer.Interval = 20;
			timer.Tick += delegate
			{
				// Takes the most recently opened visible window that matches. The timer stops at
				// the first match, so the action runs once.
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && match(f));
				if (form != null)
				{
					timer.Stop();
					action(form);
				}
			};
			ShownForm.Start(timer);
		}

		public static ToolStripItem Item(MainForm form, string name)
		{
			return (ToolStripItem)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		public static void Click(MainForm form, string name)
		{
			Item(form, name).PerformClick();
		}

		/// <summary>
		/// Enters a path into the file dialog that shows and presses its button.
		/// </summary>
		public static void ChooseFile(Form fileDialog, string path, string button)
		{
			ShownForm.Find<ComboBox>(fileDialog, box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
			ShownForm.Click(fileDialog, button);
		}

		/// <summary>
		/// Closes a dialog once it allows it: a device dialog refuses closing while its progress is shown.
		/// </summary>
		public static void CloseWhenIdle(Form dialog)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// Close is tried every 100 ms; a refused close leaves the dialog visible, so the
				// timer keeps going.
				dialog.Close();
				if (!dialog.Visible)
				{
					timer.Stop();
				}
			};
			ShownForm.Start(timer);
		}

		public static bool Shows(Form form, string text)
		{
			// A control matches when its text contains the given text, not only when it equals it.
			return ShownForm.Find<Control>(form, control => control.Text.Contains(text)) != null;
		}

		public static T Find<T>(Form form, string name) where T : Control
		{
			return ShownForm.Find<T>(form, control => control.Name == name);
		}
	}
}

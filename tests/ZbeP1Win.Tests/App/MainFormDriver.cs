using System;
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
			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("CurrentLanguage");
			ApplicationSettings.Ini.WriteString("LanguageCode", languageCode);
			ApplicationSettings.Ini.SelectSection("UsedPorts");
			ApplicationSettings.Ini.WriteString("P01PortName", portName);
			FormsApplicationSettings.SaveToFile();
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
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

		public static T Find<T>(Form form, string name) where T : Control
		{
			return ShownForm.Find<T>(form, control => control.Name == name);
		}
	}
}

using System;
using System.IO;

namespace MelriNo.Io.Forms
{
	/// <summary>
	/// The application settings, kept in an ini file in the program's folder in the user's application-data folder.
	/// </summary>
	public abstract class FormsApplicationSettings : ApplicationSettings
	{
		/// <summary>
		/// loads the settings; a missing file gives empty settings
		/// </summary>
		public static void LoadFromFile()
		{
			IniFileClass file = new IniFileClass();
			// The result is AppData\<assembly name>\Settings.ini. The typeof names the assembly
			// that declares this class, not the assembly of a derived application.
			file.FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), typeof(FormsApplicationSettings).Assembly.GetName().Name, "Settings.ini");
			file.LoadFromFile();
			ini = file;
		}

		public static void SaveToFile()
		{
			// ini must hold the IniFileClass that LoadFromFile stores.
			IniFileClass file = (IniFileClass)ini;
			// The folder can be missing on the first save; CreateDirectory does nothing if it
			// exists.
			Directory.CreateDirectory(file.FilePath.Directory);
			file.SaveToFile();
		}
	}
}

using System;
using System.IO;
using MelriNo.Io;

namespace MelriNo.Dranerel {
	public static class DirectoryConstants {
		const string BasePath = @"G:\He_ftg\ParaBase\";

		public const string XmlPath = BasePath + @"xml\";
		public const string LocalXmlPath = @"D:\Projekte\XmlConfigFiles\";
        public const string HtmlPath = BasePath + @"html\";

		/// <summary>
		/// Moves a path in BasePath to the folder named by the setting ParaBase of the section Directories (relative
		/// to the program's folder); without that setting the path stays as it is.
		/// </summary>
		public static string Map(string path) {
			string folder = "";
			// Only paths under BasePath are mapped. Without Ini, or for any other path, the path
			// is returned as it is.
			if (ApplicationSettings.Ini != null && path.StartsWith(BasePath)) {
				ApplicationSettings.Ini.SelectSection("Directories");
				folder = ApplicationSettings.Ini.ReadString("ParaBase", "");
			}
			if (folder == "") {
				return path;
			}
			// With ParaBase "data", G:\He_ftg\ParaBase\xml\a.xml becomes <program
			// folder>\data\xml\a.xml. If the setting is an absolute path, Path.Combine drops the
			// program folder.
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder, path.Substring(BasePath.Length).Replace('\\', Path.DirectorySeparatorChar));
		}
	}
}

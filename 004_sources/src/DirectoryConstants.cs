namespace MelriNo.Dranerel {
	public static class DirectoryConstants {
		const string BasePath = @"G:\He_ftg\ParaBase\";

		public const string XmlPath = BasePath + @"xml\";
		public const string LocalXmlPath = @"D:\Projekte\XmlConfigFiles\";
        public const string HtmlPath = BasePath + @"html\";
	}
}

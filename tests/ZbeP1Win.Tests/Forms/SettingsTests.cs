/*
 * Writes an entry to the UsedPorts section, saves, reloads and reads it back, selecting the
 * section again after the reload; it then deletes the entry and saves again.
 */
using MelriNo.Io;
using MelriNo.Io.Forms;
using Xunit;

namespace ZbeP1Win.Tests.Forms
{
	[Collection("Forms")]
	[ClosesWindows]
	public class SettingsTests
	{
		[Fact]
		public void SettingsAreReadBackAfterAReload()
		{
			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("UsedPorts");
			ApplicationSettings.Ini.WriteString("TestPort", "COM3");
			FormsApplicationSettings.SaveToFile();
			FormsApplicationSettings.LoadFromFile();
			ApplicationSettings.Ini.SelectSection("UsedPorts");

			Assert.Equal("COM3", ApplicationSettings.Ini.ReadString("TestPort", ""));
			ApplicationSettings.Ini.DeleteEntry("TestPort");
			FormsApplicationSettings.SaveToFile();
		}
	}
}

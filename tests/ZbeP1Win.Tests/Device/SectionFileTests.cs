/*
 * Tests for the section XML of a configuration group and the HTML files written from it. The Xml
 * constant defines English and German texts, section 5 with two elements and group 3 that lists
 * section 5. LoadDevice saves it as ConfigGroup-3.xml and reads it into a new device's section
 * manager. The remaining tests check group text, language switching and an HTML round trip with a
 * CRC.
 */
using System;
using System.IO;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Io;
using Xunit;

namespace ZbeP1Win.Tests.Device
{
	public class SectionFileTests : IDisposable
	{
		/// <summary>
		/// Only text 1 has a German version, so switching language changes the group text but
		/// nothing else asked below.
		/// </summary>
		const string Xml =
			"<DranerelConfigStructureFile><TextSection>" +
			"<Language Name=\"English\"><Text Id=\"1\">Switch points</Text><Text Id=\"2\">Switch point 1</Text><Text Id=\"3\">Delay</Text></Language>" +
			"<Language Name=\"Deutsch\"><Text Id=\"1\">Schaltpunkte</Text></Language>" +
			"</TextSection><ConfigSectionList><ConfigSection Id=\"5\" Name=\"SP1\">" +
			"<Element Type=\"0\" TextId=\"2\" AdditionalInfo=\"1\"/><Element Type=\"9\" TextId=\"3\" AdditionalInfo=\"1\" Name=\"Delay\"/>" +
			"</ConfigSection></ConfigSectionList>" +
			"<GroupList><Group Id=\"3\" TextId=\"1\" Name=\"SwitchPoints\" SectionCount=\"1\">5</Group></GroupList>" +
			"</DranerelConfigStructureFile>";

		readonly string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

		public SectionFileTests()
		{
			Directory.CreateDirectory(directory);
		}

		public void Dispose()
		{
			Directory.Delete(directory, true);
		}

		DeviceClass LoadDevice()
		{
			string path = Path.Combine(directory, "ConfigGroup-3.xml");
			File.WriteAllText(path, Xml);
			DeviceClass device = new DeviceClass();
			Assert.True(device.SectionManager.ReadFromXmlFile(new PathClass(path)));
			return device;
		}

		[Fact]
		public void SectionXmlOfAGroupIsNotTakenFromTheFileOfAnotherGroup()
		{
			// The file is named for group 31. Asking for group 1 must not match it through the
			// shared leading digit, while group 31 reads it.
			File.WriteAllText(Path.Combine(directory, "ConfigGroup-31.xml"), Xml);
			Assert.False(new DeviceClass().SectionManager.ReadFromXmlFile(1, new PathClass(directory)));
			Assert.True(new DeviceClass().SectionManager.ReadFromXmlFile(31, new PathClass(directory)));
		}

		[Fact]
		public void SectionXmlGivesSectionsGroupsAndTexts()
		{
			DeviceClass device = LoadDevice();
			SectionManagerClass manager = device.SectionManager;

			Assert.Equal(new[] { "English", "Deutsch" }, device.TextManager.GetLanguageNames());
			Assert.Equal("Switch points", manager.GetGroupById(3).Text);
			Assert.Equal(new[] { 5 }, manager.GetGroupById(3).GetSectionIds());
			SectionClass section = manager.GetSectionById(5);
			Assert.Equal("Switch point 1", section.Text);
			Assert.Equal("Delay", section.GetElementByName("Delay").Caption);
			// The expected size of 2 is the data size of section 5's two elements.
			Assert.Equal(2, section.GetDataSize());

			device.TextManager.CurrentLanguageIndex = 1;
			// Changing CurrentLanguageIndex alone does not update the sections. NotifyText passes
			// the new language's texts to them.
			manager.NotifyText(device.TextManager.CurrentTexts);
			Assert.Equal("Schaltpunkte", manager.GetGroupById(3).Text);
		}

		[Fact]
		public void HtmlFileIsReadBackWithItsCrc()
		{
			SectionManagerClass manager = LoadDevice().SectionManager;
			// With both flags set, a missing or wrong CRC makes loading fail instead of being
			// ignored.
			manager.CrcInHtmlRequired = true;
			manager.TreatInvalidCrcInHtmlAsError = true;
			ElementClass delay = manager.GetSectionById(5).GetElementByName("Delay");
			delay.Data = "12.5";
			PathClass path = new PathClass(Path.Combine(directory, "SP.html"));
			Assert.True(HtmlWriter.SaveToFile(path, manager, manager.GetGroupById(3), "EDS810"));

			delay.Data = "0";
			Assert.True(HtmlReader.LoadFromFile(path, manager));
			// Delay was reset to "0", so 12.5 can only come from the HTML file.
			Assert.Equal(12.5, double.Parse(delay.Data), 6);

			// Editing a section heading after saving no longer matches the stored CRC, and loading
			// fails.
			File.WriteAllText(path, File.ReadAllText(path).Replace("<h3>Switch point 1", "<h3>Switch point 2"));
			Assert.False(HtmlReader.LoadFromFile(path, manager));
		}
	}
}

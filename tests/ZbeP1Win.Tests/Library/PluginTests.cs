/*
 * Compiles a small section-conversion plug-in from source into a temporary plugins folder.
 * PluginManagerClass must find, install and uninstall it, and ConverterDialog must use it to carry
 * a value from a group 3 configuration into a group 4 one. Each test gets a fresh folder from the
 * constructor, removed again in Dispose. The conversion test writes two configuration files and
 * saves an HTML data file for the old group. It then drives the dialog through ShownForm handlers
 * and reads the converted HTML file back against the new configuration.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Device.Sections.Forms;
using MelriNo.Io;
using MelriNo.Plugin;
using Microsoft.CSharp;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Library
{
	[Collection("Forms")]
	[ClosesWindows]
	public class PluginTests : IDisposable
	{
		/// <summary>
		/// Holds one class with the Plugin attribute and one without, and only the attributed one
		/// is expected among the available plug-ins. Its conversion from group 3 to 4 copies the
		/// Delay element of section 5 into section 6.
		/// </summary>
		private const string PluginSource =
			"using System.Collections.Generic; using MelriNo; using MelriNo.Plugin; using MelriNo.Dranerel.Device.Sections;\n" +
			"[Plugin(typeof(ISectionConvert), \"Test\", \"1.2\")]\n" +
			"public class DelayConverter : ISectionConvert {\n" +
			"  public string Description { get { return \"copies the delay\"; } }\n" +
			"  public string DisplayName { get { return \"Delay\"; } }\n" +
			"  public IList<GroupConvertionStruct> GetAvailableConvertions() { return new[] { new GroupConvertionStruct { From = 3, To = 4 } }; }\n" +
			"  public ResultClass Convert(SectionManagerClass from, SectionManagerClass to, GroupConvertionStruct convertion) {\n" +
			"    to.GetSectionById(6).GetElementByName(\"Delay\").Data = from.GetSectionById(5).GetElementByName(\"Delay\").Data;\n" +
			"    return true; } }\n" +
			"public class NoPlugin { }\n";

		/// <summary>
		/// One group, Id 3, with one section, Id 5, holding an element named Delay; the new
		/// configuration is made from this text by swapping those ids for 4 and 6.
		/// </summary>
		private const string OldConfiguration =
			"<DranerelConfigStructureFile><TextSection><Language Name=\"English\"><Text Id=\"1\">Switch points</Text></Language></TextSection>" +
			"<ConfigSectionList><ConfigSection Id=\"5\" Name=\"SP1\"><Element Type=\"9\" TextId=\"1\" AdditionalInfo=\"1\" Name=\"Delay\"/></ConfigSection></ConfigSectionList>" +
			"<GroupList><Group Id=\"3\" TextId=\"1\" Name=\"SwitchPoints\" SectionCount=\"1\">5</Group></GroupList></DranerelConfigStructureFile>";

		/// <summary>
		/// Ends in a directory separator, so names are appended directly, as in folder + "plugins".
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "zbeplugin-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

		public PluginTests()
		{
			Directory.CreateDirectory(folder + "plugins");
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>builds the plug-in assembly into the search path and finds it</summary>
		private PluginManagerClass BuildAndFindPlugin(string assemblyName)
		{
			// The plug-in source uses the library's types, so the assembly holding
			// PluginManagerClass is its one reference.
			CompilerParameters parameters = new CompilerParameters(new[] { typeof(PluginManagerClass).Assembly.Location });
			parameters.OutputAssembly = Path.Combine(folder, "plugins", assemblyName + ".dll");
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, PluginSource);
			Assert.False(results.Errors.HasErrors);

			PluginManagerClass manager = new PluginManagerClass();
			// The first search path does not exist; Refresh still finds the plug-in in the second.
			manager.PluginSearchPaths.Add(folder + "missing");
			manager.PluginSearchPaths.Add(folder + "plugins");
			manager.Refresh();
			return manager;
		}

		private static SectionManagerClass LoadConfiguration(string path, string xml)
		{
			// Writes the XML to path and reads it into the section manager of a new DeviceClass.
			File.WriteAllText(path, xml);
			DeviceClass device = new DeviceClass();
			Assert.True(device.SectionManager.ReadFromXmlFile(new PathClass(path)));
			return device.SectionManager;
		}

		[Fact]
		public void ManagerFindsInstallsAndUninstallsThePluginOfItsSearchPaths()
		{
			PluginManagerClass manager = BuildAndFindPlugin("Plugins");
			string events = "";
			manager.PluginInstalled += (sender, e) => events += "+" + e.Plugin.DisplayName;
			manager.PluginUninstalled += (sender, e) => events += "-" + e.Plugin.DisplayName;

			// Of the two compiled classes only DelayConverter is offered, with the type and
			// version given in its attribute.
			PluginClass plugin = Assert.Single(manager.AvailablePlugins);
			Assert.Equal(typeof(ISectionConvert), plugin.PluginType);
			Assert.Equal("1.2", plugin.Version);
			Assert.Same(plugin, manager.GetPlugin("DelayConverter"));
			// Install returns the plug-in's instance. Uninstalling clears plugin.Instance, and the
			// handlers have seen one event each way, giving "+Delay-Delay".
			Assert.IsAssignableFrom<ISectionConvert>(manager.Install(plugin));
			Assert.Equal(1, manager.InstalledPluginCount);
			manager.Uninstall(plugin);
			Assert.Empty(manager.InstalledPlugins);
			Assert.Null(plugin.Instance);
			Assert.Equal("+Delay-Delay", events);

			manager.SupportedPluginTypes.Add(typeof(IPlugin));
			manager.Refresh();
			Assert.Empty(manager.AvailablePlugins);
		}

		[Fact]
		public void ConverterDialogConvertsTheSectionFilesWithThePlugin()
		{
			PluginManagerClass manager = BuildAndFindPlugin("Converter");
			manager.Install(manager.AvailablePlugins[0]);
			SectionManagerClass old = LoadConfiguration(folder + "Old-3.xml", OldConfiguration);
			// New-4.xml gets section 6 in group 4 by replacing the ids in the old text.
			LoadConfiguration(folder + "New-4.xml", OldConfiguration.Replace("Id=\"5\"", "Id=\"6\"").Replace("Id=\"3\"", "Id=\"4\"").Replace(">5<", ">6<"));
			old.GetSectionById(5).GetElementByName("Delay").Data = "12.5";
			// The HTML data file holds the old group with Delay set to 12.5; its name SP-3.html
			// carries the old group id.
			Assert.True(HtmlWriter.SaveToFile(new PathClass(folder + "SP-3.html"), old, old.GetGroupById(3), "EDS810"));
			Directory.CreateDirectory(folder + "out");
			string message = null;
			string idFollowedByAWord = null;

			ShownForm.Then(form =>
			{
				// A file name in which the id 3 is followed by a word still shows "3" in
				// OldConfigIds. The real file names are entered afterwards.
				ShownForm.Find<TextBox>(form, t => t.Name == "OldConfigDataTextBox").Text = folder + "Old-3-new.xml";
				idFollowedByAWord = ShownForm.Find<ComboBox>(form, c => c.Name == "OldConfigIds").Text;
				ShownForm.Find<TextBox>(form, t => t.Name == "OldConfigDataTextBox").Text = folder + "Old-3.xml";
				ShownForm.Find<TextBox>(form, t => t.Name == "NewConfigDataTextBox").Text = folder + "New-4.xml";
				ShownForm.Click(form, "Next");
				ShownForm.Find<TextBox>(form, t => t.Name == "InputDataDirectoryTextBox").Text = folder;
				ShownForm.Find<CheckedListBox>(form, t => t.Name == "DataCheckListBox").SetItemChecked(0, true);
				ShownForm.Find<TextBox>(form, t => t.Name == "OutputDirectoryTextBox").Text = folder + "out" + Path.DirectorySeparatorChar;
				// The handler for the message the conversion shows is queued before Convert is
				// clicked. It keeps the message text and closes the box with Ok.
				ShownForm.Then(shown =>
				{
					message = shown.Text;
					ShownForm.Click(shown, "Ok");
				});
				ShownForm.Click(form, "Convert");
				ShownForm.Click(form, "Close");
			});
			ConverterDialog.Execute(manager);

			Assert.Equal("3", idFollowedByAWord);
			Assert.NotNull(message);
			// The new configuration is read again, and the converted file, named SP-4.html after
			// the new group id, is loaded into it. Delay must come out as 12.5.
			SectionManagerClass converted = LoadConfiguration(folder + "New-4.xml", File.ReadAllText(folder + "New-4.xml"));
			Assert.True(HtmlReader.LoadFromFile(new PathClass(folder + "out/SP-4.html"), converted));
			Assert.Equal(12.5, double.Parse(converted.GetSectionById(6).GetElementByName("Delay").Data), 6);
		}
	}
}

/*
 * Runs the software update manager on files in the program's folder: Describe writes an update.xml
 * naming a version and an update.zip holding one file, update-note.txt, with the text "new".
 * Dispose deletes the description, the package and the unpacked note, so each test starts without
 * them. The note in the program folder after installing shows that the package was unpacked there.
 */
using System;
using System.IO;
using System.IO.Compression;
using MelriNo.Io;
using MelriNo.Update;
using MelriNo.ZbeP1Win;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.Base
{
	[Collection("Forms")]
	[ClosesWindows]
	public class SoftwareUpdateTests : IDisposable
	{
		private readonly string folder = AppDomain.CurrentDomain.BaseDirectory;
		private readonly string guid = Guid.NewGuid().ToString();
		/// <summary>
		/// The version of the assembly holding PathClass is the one the descriptions are compared
		/// with.
		/// </summary>
		private readonly Version current = typeof(PathClass).Assembly.GetName().Version;

		public void Dispose()
		{
			File.Delete(Path.Combine(folder, "update.xml"));
			File.Delete(Path.Combine(folder, "update.zip"));
			File.Delete(Path.Combine(folder, "update-note.txt"));
		}

		private void Describe(Version version)
		{
			File.WriteAllText(Path.Combine(folder, "update.xml"), "<Update Version=\"" + version + "\" Package=\"update.zip\" />");
			using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, "update.zip"), ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(zip.CreateEntry("update-note.txt").Open()))
				writer.Write("new");
		}

		[Fact]
		public void MissingDescriptionFailsTheCheckWithItsReason()
		{
			SoftwareUpdateManagerClass manager = new SoftwareUpdateManagerClass(guid);
			UpdateFailEventArgs failure = null;
			manager.CheckingFailed += (s, e) => failure = e;
			manager.CheckForUpdate(false);
			Assert.Contains("update.xml", failure.ErrorMessage);
			// A failed check leaves the manager at UpdateStepEnum.Nothing.
			Assert.Equal(UpdateStepEnum.Nothing, manager.CurrentUpdateStep);
		}

		[Fact]
		public void NewerVersionIsDownloadedInstalledAndReportedAfterRestart()
		{
			Version newer = new Version(current.Major, current.Minor, current.Build + 1, 0);
			Describe(newer);

			SoftwareUpdateManagerClass manager = new SoftwareUpdateManagerClass(guid);
			bool closeRequested = false;
			// closeRequested is set only if the manager has reached FinishUpdate when it asks the
			// program to close.
			manager.CloseApplicationNow += (s, e) => closeRequested = manager.CurrentUpdateStep == UpdateStepEnum.FinishUpdate;
			manager.CheckForUpdate(false);
			Assert.Equal(UpdateStepEnum.UpdateAvailable, manager.CurrentUpdateStep);
			manager.Download();
			Assert.Equal(UpdateStepEnum.UpdateReadyToInstall, manager.CurrentUpdateStep);
			manager.Install();
			Assert.True(closeRequested);
			Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "update-note.txt")));

			// A second manager with the same guid stands for the restarted program; its Initialize
			// reports the installed version.
			SoftwareUpdateManagerClass restarted = new SoftwareUpdateManagerClass(guid);
			SuccessEventArgs installed = null;
			restarted.UpdateSuccessful += (s, e) => installed = e;
			restarted.Initialize();
			Assert.Equal(newer.ToString(), installed.Version);
		}

		[Fact]
		public void InstallInTheProgramsDialogClosesTheProgram()
		{
			Describe(new Version(current.Major, current.Minor, current.Build + 1, 0));
			MainForm form = MainFormDriver.Start("en-US");
			ShownForm.Then(dialog =>
			{
				ShownForm.Click(dialog, "Check");
				ShownForm.Click(dialog, "Download");
				ShownForm.Click(dialog, "Install");
			});
			MainFormDriver.Click(form, "checkForUpdatesToolStripMenuItem");
			// IsDisposed is read before the test's own Close, so it shows whether Install closed
			// the window.
			bool closed = form.IsDisposed;
			form.Close();
			// else the next start of the program reports the installed update
			File.Delete(Path.Combine(Path.GetTempPath(), "wyUpdate AU", "00000000-0000-0000-0000-000000000000", "installed.txt"));

			Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "update-note.txt")));
			Assert.True(closed);
		}
	}
}

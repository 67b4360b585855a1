// Stand-in for the wyDay AutomaticUpdater library (AutomaticUpdaterBackend and its types), which no package
// registry serves. It has only the members SoftwareUpdateManagerClass calls, and does the update's real work on
// this machine instead of asking wyUpdate and an update server:
// - the update description is a local XML file, <Update Version="1.2.0.0" Package="ZbeP1Win-1.2.0.0.zip" />,
//   whose path is the application setting "UpdateDescription" (default: update.xml in the program's folder);
//   the package path is relative to the description;
// - checking compares the program's version with the description's version;
// - InstallNow downloads (copies) and extracts the package when an update is available, and installs it
//   (copies its files into the program's folder, then asks the program to close) once it is ready;
// - after the restart, Initialize reports the installed version.
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml;

namespace wyDay.Controls
{
	/// <summary>
	/// Checks for, downloads and installs updates of the program.
	/// </summary>
	public class AutomaticUpdaterBackend
	{
		public event SuccessHandler UpdateSuccessful;
		public event FailHandler UpdateFailed;
		public event EventHandler CloseAppNow;
		public event BeforeHandler BeforeChecking;
		public event SuccessHandler UpToDate;
		public event EventHandler UpdateAvailable;
		public event UpdateProgressChanged ProgressChanged;
		public event EventHandler ReadyToBeInstalled;
		public event BeforeHandler BeforeInstalling;
		public event FailHandler CheckingFailed;
		public event FailHandler ExtractingFailed;

		private string packagePath;

		public UpdateType UpdateType { get; set; }

		public UpdateStepOn UpdateStepOn { get; private set; }

		public string GUID { get; set; }

		/// <summary>
		/// the newest version named by the update description
		/// </summary>
		public string Version { get; private set; }

		private static string ProgramFolder
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		private string StateFolder
		{
			get { return Path.Combine(Path.GetTempPath(), "wyUpdate AU", GUID ?? string.Empty); }
		}

		private string InstalledMarker
		{
			get { return Path.Combine(StateFolder, "installed.txt"); }
		}

		/// <summary>
		/// reports an update that was installed before the program restarted
		/// </summary>
		public void Initialize()
		{
			if (File.Exists(InstalledMarker))
			{
				string version = File.ReadAllText(InstalledMarker);
				File.Delete(InstalledMarker);
				if (UpdateSuccessful != null) UpdateSuccessful(this, new SuccessArgs(version));
			}
		}

		public void AppLoaded()
		{
			if (UpdateType != UpdateType.DoNothing)
				ForceCheckForUpdate(false);
		}

		/// <summary>
		/// compares the program's version with the update description; false if no check was started
		/// </summary>
		public bool ForceCheckForUpdate(bool recheck)
		{
			if (UpdateStepOn != UpdateStepOn.Nothing && !(recheck && UpdateStepOn == UpdateStepOn.UpdateAvailable))
				return false;
			BeforeArgs before = new BeforeArgs();
			if (BeforeChecking != null) BeforeChecking(this, before);
			if (before.Cancel)
				return false;

			UpdateStepOn = UpdateStepOn.Checking;
			Version current = Assembly.GetExecutingAssembly().GetName().Version;
			Version newest;
			try
			{
				string descriptionPath = Path.Combine(ProgramFolder, ConfigurationManager.AppSettings["UpdateDescription"] ?? "update.xml");
				XmlDocument description = new XmlDocument();
				description.Load(descriptionPath);
				newest = new Version(description.DocumentElement.GetAttribute("Version"));
				packagePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(descriptionPath)), description.DocumentElement.GetAttribute("Package"));
			}
			catch (Exception e)
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				if (CheckingFailed != null) CheckingFailed(this, new FailArgs("Checking for updates failed", e.Message));
				return true;
			}

			Version = newest.ToString();
			if (newest > current)
			{
				UpdateStepOn = UpdateStepOn.UpdateAvailable;
				if (UpdateAvailable != null) UpdateAvailable(this, EventArgs.Empty);
			}
			else
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				if (UpToDate != null) UpToDate(this, new SuccessArgs(current.ToString()));
			}
			return true;
		}

		/// <summary>
		/// downloads an available update, or installs one that is ready
		/// </summary>
		public void InstallNow()
		{
			if (UpdateStepOn == UpdateStepOn.UpdateAvailable)
				Download();
			else if (UpdateStepOn == UpdateStepOn.UpdateReadyToInstall)
				Install();
		}

		public void Cancel()
		{
			UpdateStepOn = UpdateStepOn.Nothing;
		}

		private void Download()
		{
			string package = Path.Combine(StateFolder, "package.zip");
			string files = Path.Combine(StateFolder, "files");
			try
			{
				UpdateStepOn = UpdateStepOn.DownloadingUpdate;
				Directory.CreateDirectory(StateFolder);
				using (FileStream source = File.OpenRead(packagePath))
				using (FileStream target = File.Create(package))
				{
					byte[] buffer = new byte[4096];
					int count;
					while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						target.Write(buffer, 0, count);
						if (ProgressChanged != null) ProgressChanged(this, source.Length == 0 ? 100 : (int)(100 * source.Position / source.Length));
					}
				}
				UpdateStepOn = UpdateStepOn.UpdateDownloaded;
			}
			catch (Exception e)
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				if (UpdateFailed != null) UpdateFailed(this, new FailArgs("Downloading the update failed", e.Message));
				return;
			}

			try
			{
				UpdateStepOn = UpdateStepOn.ExtractingUpdate;
				if (Directory.Exists(files))
					Directory.Delete(files, true);
				ZipFile.ExtractToDirectory(package, files);
			}
			catch (Exception e)
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				if (ExtractingFailed != null) ExtractingFailed(this, new FailArgs("Extracting the update failed", e.Message));
				return;
			}
			UpdateStepOn = UpdateStepOn.UpdateReadyToInstall;
			if (ReadyToBeInstalled != null) ReadyToBeInstalled(this, EventArgs.Empty);
		}

		private void Install()
		{
			BeforeArgs before = new BeforeArgs();
			if (BeforeInstalling != null) BeforeInstalling(this, before);
			if (before.Cancel)
				return;
			try
			{
				string files = Path.Combine(StateFolder, "files");
				foreach (string file in Directory.GetFiles(files, "*", SearchOption.AllDirectories))
				{
					string target = Path.Combine(ProgramFolder, file.Substring(files.Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target, true);
				}
				File.WriteAllText(InstalledMarker, Version);
			}
			catch (Exception e)
			{
				UpdateStepOn = UpdateStepOn.Nothing;
				if (UpdateFailed != null) UpdateFailed(this, new FailArgs("Installing the update failed", e.Message));
				return;
			}
			UpdateStepOn = UpdateStepOn.Nothing;
			if (CloseAppNow != null) CloseAppNow(this, EventArgs.Empty);
		}
	}
}

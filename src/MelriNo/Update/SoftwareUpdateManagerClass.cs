/*
 * Wraps wyDay's AutomaticUpdaterBackend so the rest of the program sees update checking,
 * downloading and installing through its own delegates and argument types. The constructor
 * forwards each backend event to a handler that rebuilds the arguments and invokes the matching
 * public delegate when one is set. Callers run Initialize, then FinishInitialize once the
 * application has loaded, and start each step with CheckForUpdate, Download, Install or Cancel.
 * CurrentUpdateStep reports the stage reached.
 */
using System;
namespace MelriNo.Update
{

	#region Event Arg Classes

	/// <summary>
	/// Carries the version reported by the backend, both for a successful update and for an
	/// up-to-date result.
	/// </summary>
	public class SuccessEventArgs
	{

		public SuccessEventArgs(string version)
		{
			this.Version = version;
		}
		
		public string Version { get; private set; }

	}

	public class UpdateFailEventArgs : EventArgs
	{
		
		public UpdateFailEventArgs(string errorTitle, string errorMessage)
		{
			this.ErrorTitle = errorTitle;
			this.ErrorMessage = errorMessage;
		}

		public string ErrorMessage { get; private set; }

		public string ErrorTitle { get; private set; }

	}

	#endregion


	public class SoftwareUpdateManagerClass
	{

		#region Event Delegates

		public delegate void BeforeEventHandler(object sender, BeforeEventArgs e);

		public delegate void SuccessEventHandler(object sender, SuccessEventArgs e);

		public delegate void UpdateFailedEventHandler(object sender, UpdateFailEventArgs e);

		public delegate void UpdateProgressChangedEventHandler(object sender, double progress);

		#endregion

		private wyDay.Controls.AutomaticUpdaterBackend automaticUpdater;

		/// <summary>
		/// Set once the backend asks the application to close and never cleared, so from then on
		/// CurrentUpdateStep reports FinishUpdate.
		/// </summary>
		private bool finishUpdate;

		/// <summary>
		/// These are plain public delegate fields rather than events. Handlers are added with +=,
		/// an assignment replaces all earlier handlers, and a null field means no one is notified.
		/// </summary>
		public SuccessEventHandler UpdateSuccessful;
		public UpdateFailedEventHandler UpdateFailed;
		public System.EventHandler CloseApplicationNow;
		public BeforeEventHandler BeforeChecking;
		public SuccessEventHandler UpToDate;
		public System.EventHandler UpdateAvailable;
		public UpdateProgressChangedEventHandler ProgressChanged;
		public System.EventHandler ReadyToBeInstalled;
		public BeforeEventHandler BeforeInstalling;
		public UpdateFailedEventHandler CheckingFailed;
		public UpdateFailedEventHandler ExtractingFailed;

		#region Constructor

		public SoftwareUpdateManagerClass(String guid)
		{
			this.automaticUpdater = new wyDay.Controls.AutomaticUpdaterBackend();

			this.Guid = guid;

			// With DoNothing as the update type, the update steps are started through the public
			// methods of this class.
			automaticUpdater.UpdateType = wyDay.Controls.UpdateType.DoNothing;
			
			this.automaticUpdater.UpdateSuccessful += new wyDay.Controls.SuccessHandler(this.OnUpdateSuccessful);
			this.automaticUpdater.UpdateFailed += new wyDay.Controls.FailHandler(this.OnUpdateFailed);
			this.automaticUpdater.CloseAppNow += new System.EventHandler(this.OnCloseApplicationNow);
			this.automaticUpdater.BeforeChecking += new wyDay.Controls.BeforeHandler(this.OnBeforeChecking);
			this.automaticUpdater.UpToDate += new wyDay.Controls.SuccessHandler(this.OnUpToDate);
			this.automaticUpdater.UpdateAvailable += new System.EventHandler(this.OnUpdateAvailable);
			this.automaticUpdater.ProgressChanged += new wyDay.Controls.UpdateProgressChanged(this.OnProgressChanged);
			this.automaticUpdater.ReadyToBeInstalled += new System.EventHandler(this.OnReadyToBeInstalled);
			this.automaticUpdater.BeforeInstalling += new wyDay.Controls.BeforeHandler(this.OnBeforeInstalling);
			this.automaticUpdater.CheckingFailed += new wyDay.Controls.FailHandler(this.OnCheckingFailed);
			this.automaticUpdater.ExtractingFailed += new wyDay.Controls.FailHandler(this.OnExtractingFailed);
		}

		#endregion


		#region Event Handling

		private void OnUpdateSuccessful(object sender, wyDay.Controls.SuccessArgs e)
		{
			// Each handler passes this wrapper as sender instead of the backend, with the
			// arguments converted to this class's types.
			if (UpdateSuccessful != null) UpdateSuccessful(this, new SuccessEventArgs(e.Version));
		}

		private void OnUpdateFailed(object sender, wyDay.Controls.FailArgs e)
		{
			if (UpdateFailed != null) UpdateFailed(this, new UpdateFailEventArgs(e.ErrorTitle, e.ErrorMessage));
		}

		private void OnCloseApplicationNow(object sender, EventArgs e)
		{
			// the update is installed when the backend asks the application to close
			this.finishUpdate = true;
			if (CloseApplicationNow != null) CloseApplicationNow(this, e);
		}

		private void OnBeforeChecking(object sender, wyDay.Controls.BeforeArgs e)
		{
			if (BeforeChecking != null)
			{
				// The backend's Cancel flag is copied in and copied back, so any subscriber can
				// cancel the check. With no subscriber the flag is left as it was.
				BeforeEventArgs be = new BeforeEventArgs(e.Cancel);
				BeforeChecking(this, be);
				e.Cancel = be.Cancel;
			}
		}

		private void OnUpToDate(object sender, wyDay.Controls.SuccessArgs e)
		{
			if (UpToDate != null) UpToDate(this, new SuccessEventArgs(e.Version));
		}

		private void OnUpdateAvailable(object sender, EventArgs e)
		{
			if (UpdateAvailable != null) UpdateAvailable(this, e);
		}

		private void OnProgressChanged(object sender, int progress)
		{
			// Turns the backend's percentage into a fraction, so 45 becomes 0.45.
			if (ProgressChanged != null) ProgressChanged(this, (double)progress / 100);
		}

		private void OnReadyToBeInstalled(object sender, EventArgs e)
		{
			if (ReadyToBeInstalled != null) ReadyToBeInstalled(this, e);
		}

		private void OnBeforeInstalling(object sender, wyDay.Controls.BeforeArgs e)
		{
			if (BeforeInstalling != null)
			{
				BeforeEventArgs be = new BeforeEventArgs(e.Cancel);
				// Works as for checking, so a subscriber can cancel installation by setting
				// Cancel.
				BeforeInstalling(this, be);
				e.Cancel = be.Cancel;
			}
		}

		private void OnCheckingFailed(object sender, wyDay.Controls.FailArgs e)
		{
			if (CheckingFailed != null) CheckingFailed(this, new UpdateFailEventArgs(e.ErrorTitle, e.ErrorMessage));
		}

		private void OnExtractingFailed(object sender, wyDay.Controls.FailArgs e)
		{
			if (ExtractingFailed != null) ExtractingFailed(this, new UpdateFailEventArgs(e.ErrorTitle, e.ErrorMessage));
		}

		#endregion


		#region Properties

		public UpdateStepEnum CurrentUpdateStep
		{
			get
			{
				// After the close request, FinishUpdate takes precedence over whatever step the
				// backend reports. Backend steps not listed below map to Nothing.
				if (this.finishUpdate) return UpdateStepEnum.FinishUpdate;
				switch (automaticUpdater.UpdateStepOn)
				{
					case wyDay.Controls.UpdateStepOn.Nothing: return UpdateStepEnum.Nothing;
					case wyDay.Controls.UpdateStepOn.Checking: return UpdateStepEnum.Checking;
					case wyDay.Controls.UpdateStepOn.UpdateAvailable: return UpdateStepEnum.UpdateAvailable;
					case wyDay.Controls.UpdateStepOn.DownloadingUpdate: return UpdateStepEnum.DownloadingUpdate;
					case wyDay.Controls.UpdateStepOn.UpdateDownloaded: return UpdateStepEnum.UpdateDownloaded;
					case wyDay.Controls.UpdateStepOn.ExtractingUpdate: return UpdateStepEnum.ExtractingUpdate;
					case wyDay.Controls.UpdateStepOn.UpdateReadyToInstall: return UpdateStepEnum.UpdateReadyToInstall;
					default: return UpdateStepEnum.Nothing;
				}
			}
		}

		public string Guid
		{
			get { return this.automaticUpdater.GUID; }
			// Kept on the backend itself, and the constructor sets it from its argument.
			set { this.automaticUpdater.GUID = value; }
		}

		public string Version
		{
			get { return this.automaticUpdater.Version; }
		}

		#endregion


		#region Public Methods

		public void Initialize()
		{
			this.automaticUpdater.Initialize();
		}

		/// <summary>
		///  Inform AutomaticUpdaterBackend that the app has loaded so as to not interrupt the app's start-up
		/// </summary>
		public void FinishInitialize()
		{
			this.automaticUpdater.AppLoaded();
		}

		public void Download()
		{
			// Download and Install both call InstallNow on the backend, so they behave the same.
			this.automaticUpdater.InstallNow();
		}

		public void Install()
		{
			this.automaticUpdater.InstallNow();
		}

		public void Cancel()
		{
			this.automaticUpdater.Cancel();
		}

		public bool CheckForUpdate(bool recheck)
		{
			// Returns the backend's answer, with recheck passed through unchanged.
			return this.automaticUpdater.ForceCheckForUpdate(recheck);
		}

		#endregion

	}

}

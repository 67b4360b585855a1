/*
 * Lets the user check for, download and install a software update through the shared
 * SoftwareUpdateManagerClass, showing the current version, a state text and a progress bar. The
 * constructor builds the page and footer and subscribes to the manager's events, and DialogClosed
 * removes every one of those subscriptions again. Footer clicks start the manager's steps, and
 * UpdateButtons enables Download and Install from the manager's CurrentUpdateStep. Install is only
 * recorded in a flag during the dialog and is run by ShowModal after the modal loop has ended.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using MelriNo.Forms;

namespace MelriNo.Update.Forms
{
	/// <summary>
	/// Shows the state of the software update and lets the user check for, download and install an update.
	/// </summary>
	public class CheckForUpdatesDialogClass : ManagedDialogClass
	{
		private SoftwareUpdateManagerClass updateManager;
		private PageClass page;
		/// <summary>
		/// Set only by the Install button; ShowModal reads it to start the installation, and
		/// DialogClosed reads it to decide whether to cancel the update.
		/// </summary>
		private bool install;

		public CheckForUpdatesDialogClass(string name, SoftwareUpdateManagerClass updateManager)
			: base(name)
		{
			this.updateManager = updateManager;
			BaseDialog.Header.Caption = Texts.Caption;
			BaseDialog.Form.Text = Texts.Caption;

			page = new PageClass("UpdatePage", "", 2);
			page.InsertCaptionLabel("", Texts.CurrentVersion);
			page.InsertLabel("VersionLabel", Assembly.GetExecutingAssembly().GetName().Version.ToString());
			page.InsertCaptionLabel("", Texts.State);
			Label stateLabel = page.InsertLabel("StateLabel", Texts.StateNothing);
			stateLabel.AutoSize = true;
			// With AutoSize the label grows with longer state texts, and the handler widens the
			// dialog to fit it.
			stateLabel.SizeChanged += StateLabelSizeChanged;
			page.InsertProgressBar("ProgressBar", 30);
			BaseDialog.PageBox.Add(page);

			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.ButtonCheck, FooterButtonEnum.Application1);
			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.ButtonDownload, FooterButtonEnum.Application2);
			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.ButtonInstall, FooterButtonEnum.Application3);
			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
			BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
			BaseDialog.Closed += new DialogEventHandler(DialogClosed);

			// Every handler added here is removed in DialogClosed. Without that, the manager would
			// keep the closed dialog reachable and would go on writing to its page.
			updateManager.UpToDate += UpToDate;
			updateManager.UpdateAvailable += UpdateAvailable;
			updateManager.CheckingFailed += Failed;
			updateManager.UpdateFailed += Failed;
			updateManager.ExtractingFailed += Failed;
			updateManager.ProgressChanged += ProgressChanged;
			updateManager.ReadyToBeInstalled += ReadyToBeInstalled;
			// Sets the initial button state, for example when an update was already found before
			// the dialog opened.
			UpdateButtons();
		}

		public MessageResultEnum ShowModal()
		{
			MessageResultEnum result = BaseDialog.ShowModal();
			// True only when the dialog was closed through the Install button.
			if (install)
			{
				// the program can close only once this modal dialog no longer disables it
				updateManager.Install();
			}
			return result;
		}

		private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
		{
			if (e.Button == FooterButtonEnum.Application1)
			{
				page.SetText("StateLabel", Texts.StateChecking);
				updateManager.CheckForUpdate(true);
			}
			else if (e.Button == FooterButtonEnum.Application2)
			{
				page.SetText("StateLabel", Texts.StateDownloading);
				updateManager.Download();
			}
			else if (e.Button == FooterButtonEnum.Application3)
			{
				// The flag must be set before Close, so that DialogClosed skips Cancel and
				// ShowModal then installs.
				install = true;
				Close();
			}
			// Runs after every click, so Download and Install follow the step the manager reports
			// once the action has started.
			UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Download is enabled only in UpdateAvailable and Install only in
			// UpdateReadyToInstall. Check and Close are never disabled here.
			BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application2, updateManager.CurrentUpdateStep == UpdateStepEnum.UpdateAvailable);
			BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application3, updateManager.CurrentUpdateStep == UpdateStepEnum.UpdateReadyToInstall);
		}

		/// <summary>
		/// Widens the dialog as far as the state label needs to show its whole text.
		/// </summary>
		private void StateLabelSizeChanged(object sender, EventArgs e)
		{
			Label stateLabel = (Label)sender;
			// Widens by the part of the label beyond the parent's client area, so the dialog never
			// shrinks. Example: label Right 420 with client width 400 widens the form by 20; Right
			// 380 adds 0.
			BaseDialog.Form.Width += Math.Max(0, stateLabel.Right - stateLabel.Parent.ClientSize.Width);
		}

		private void UpToDate(object sender, SuccessEventArgs e)
		{
			page.SetText("StateLabel", string.Format(Texts.StateUpToDate, e.Version));
		}

		private void UpdateAvailable(object sender, EventArgs e)
		{
			page.SetText("StateLabel", string.Format(Texts.StateUpdateAvailable, updateManager.Version));
		}

		/// <summary>
		/// Shared by the checking, update and extracting failure events, so all three show the same
		/// kind of state text.
		/// </summary>
		private void Failed(object sender, UpdateFailEventArgs e)
		{
			page.SetText("StateLabel", string.Format(Texts.StateFailed, e.ErrorTitle, e.ErrorMessage));
		}

		private void ProgressChanged(object sender, double progress)
		{
			page.SetProgress("ProgressBar", progress);
		}

		private void ReadyToBeInstalled(object sender, EventArgs e)
		{
			page.SetText("StateLabel", string.Format(Texts.StateReadyToInstall, updateManager.Version));
		}

		/// <summary>
		/// An update that is not installed is given up when the dialog closes.
		/// </summary>
		private void DialogClosed(DialogClass sender, EventArgs e)
		{
			updateManager.UpToDate -= UpToDate;
			updateManager.UpdateAvailable -= UpdateAvailable;
			updateManager.CheckingFailed -= Failed;
			updateManager.UpdateFailed -= Failed;
			updateManager.ExtractingFailed -= Failed;
			updateManager.ProgressChanged -= ProgressChanged;
			updateManager.ReadyToBeInstalled -= ReadyToBeInstalled;
			// Closing without Install gives up whatever step the manager has reached.
			if (!install)
			{
				updateManager.Cancel();
			}
		}
	}
}

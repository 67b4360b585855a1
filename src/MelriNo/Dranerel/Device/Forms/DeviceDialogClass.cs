/*
 * Runs device jobs from a dialog and tracks their progress. Schedule clears the shared job fields,
 * starts the header's progress display and queues the job on the connection's launcher. RunJob,
 * which the launcher invokes, publishes the running job and then its result. ProgressRefresh reads
 * those fields to show waiting, running or finished, and calls the cancel, error or success hook.
 * An optional 100 ms timer calls OnTransmitterReady once after each scheduled job's progress ends,
 * and OnRefresh at the set interval.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Globalization;
using System.Threading;
using System.Runtime.ExceptionServices;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.Dranerel.Device.Forms
{
	public class DeviceDialogClass : ManagedDialogClass
	{
		private DateTime lastRefresh = DateTime.Now;
		private CultureInfo currentUICulture;

		protected DeviceClass device;
		protected bool suppressTransmissionErrors;

		AsyncLauncherClass launcher;

		/// <summary>
		/// Written by Schedule and RunJob and read by ProgressRefresh; volatile keeps each read
		/// current.
		/// </summary>
		private volatile JobClass scheduledJob;
		private volatile JobClass currentJob;
		private volatile ResultClass jobResult;

		TimeSpan refreshInterval;
		bool progressActive;


		protected DeviceDialogClass(string name, DeviceClass device,bool useTimer)
			: base(name)
		{
			this.device = device;
			BaseDialog.MessageHeader.ProgressRefresh += ProgressRefresh;
			if (useTimer)
			{
				BaseDialog.TimerTick += TimerTick;
				BaseDialog.TimerInterval = 100; // millis
				BaseDialog.TimerEnabled = true;

				SetRefreshInterval(300); // millis
			}

			// Captured so that RunJob can give the thread executing the job the same UI culture.
			currentUICulture = Thread.CurrentThread.CurrentUICulture;
		}

		public DeviceClass Device
		{
			get { return device; }
		}

		void RunJob(object task)
		{
			Thread.CurrentThread.CurrentUICulture = currentUICulture;
			// currentJob is set before Execute, so ProgressRefresh moves from waiting to running
			// while the job works; jobResult stays null until Execute returns.
			currentJob = task as JobClass;
			jobResult = currentJob.Execute();
		}


		protected void Schedule(JobClass job, ProgressSequenceEnum progressSequence)
		{
			if (device.Connection == null)
			{
				throw new InvalidOperationException("Job can't be scheduled. Device has no connection");
			}


			// Clearing both fields first stops ProgressRefresh from reading a previous job's
			// result as this job's end.
			currentJob = null;
			jobResult = null;
			scheduledJob = job;
			BaseDialog.MessageHeader.StartProgress(progressSequence);
			progressActive = true;

			launcher = device.Connection.Port.Launcher;
			launcher.Add(job, RunJob);
		}


		protected virtual void OnTransmissionCancel()
		{ }


		protected virtual void OnTransmissionSuccess()
		{ }


		protected virtual void OnTransmissionError()
		{ }


		void ProgressRefresh(object sender, ProgressEventArgs e)
		{
			// No current job means still queued, a job without a result means running, and a
			// result means done.
			if (currentJob == null)
			{
				e.ProgressText = Texts.DeviceDialogWaitingForAllocation;
				if (e.AbortRequested)
				{
					// Cancelling only works while the job is still queued; if Remove returns
					// false, a later refresh picks up the job's state.
					if (launcher.Remove(scheduledJob))
					{
						e.Finished = true;
						e.ProgressText = Texts.DeviceDialogTransmissionCanceled;
						OnTransmissionCancel();
						return;
					}
				}
			}
			else if (jobResult == null)
			{
				e.ProgressText = currentJob.ProgressText;
				e.ProgressValue = currentJob.ProgressValue;

				if (e.AbortRequested)
				{
					// The job is only asked to abort; polling continues until jobResult is set.
					currentJob.RequestAbort();
				}
			}
			else
			{
				e.Finished = true;

				if (!jobResult)
				{
					BaseDialog.Show();
					if (!suppressTransmissionErrors)
					{
						StandardWindows.ShowResultMessage(Texts.DeviceDialogTransmissionError, jobResult);
					}
					OnTransmissionError();
					return;
				}

				OnTransmissionSuccess();
			}
		}


		protected JobClass CurrentJob
		{
			get { return currentJob; }
		}


		protected ResultClass JobResult
		{
			get { return jobResult; }
		}


		protected void SetRefreshInterval(int millis)
		{
			refreshInterval = TimeSpan.FromMilliseconds(millis);
		}


		void TimerTick(DialogClass sender, EventArgs e)
		{
			sender.TimerEnabled = false;

			if (!BaseDialog.MessageHeader.Active)
			{
				if (BaseDialog.MessageHeader.CloseRequest)
				{
					Close();
				}
				else
				{
					if (progressActive)
					{
						progressActive = false;
						OnTransmitterReady();
					}

					// With a 100 ms tick and a 300 ms interval, the elapsed time first exceeds 300
					// ms on about the fourth tick, so OnRefresh runs about every 400 ms.
					if ((DateTime.Now - lastRefresh) > refreshInterval)
					{
						lastRefresh = DateTime.Now;
						OnRefresh();
					}
				}
			}

			sender.TimerEnabled = true;
		}


		protected virtual void OnTransmitterReady()
		{ }


		protected virtual void OnRefresh()
		{ }
	}
}

/*
 * Shows live measured values by polling the device in a loop. While the values page is showing,
 * each OnRefresh from the base timer schedules a new extended measuring job. A successful job
 * refreshes the page, and once the header's progress ends a later tick schedules the next job. The
 * first failed job stops the loop and closes the dialog.
 */
using MelriNo.Graphic;
using MelriNo.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Device.Forms
{
	public class MeasuredValuesDialogClass : DeviceDialogClass
	{
		MeasuredValuesPageClass measuredValuesPage;
		bool refreshData = true;


		public MeasuredValuesDialogClass(string name, DeviceClass device, bool useTimer)
			: base(name, device, useTimer)
		{
			BaseDialog.Form.Text = Texts.MvCaption;
			BaseDialog.Header.Caption = Texts.MvCaption;

			measuredValuesPage = new MeasuredValuesPageClass(this);

			BaseDialog.PageBox.Add(measuredValuesPage.Page);

			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.CloseButton);
			BaseDialog.Footer.ButtonClick += FooterButtonClick;

			BaseDialog.StartSize = new System.Drawing.Size(500, 400);
		
			// 50 ms is below the base 100 ms tick, so the interval has passed on every tick where
			// the header is idle.
			SetRefreshInterval(50);
        }


		void FooterButtonClick(FooterClass sender, FooterEventArgs e)
		{
			if (e.Button == FooterButtonEnum.CloseButton)
			{
				BaseDialog.Close();
			}
		}


		protected override void OnRefresh()
		{
			if (refreshData && measuredValuesPage != null)
			{
				if (BaseDialog.PageBox.CurrentPage == measuredValuesPage.Page)
				{
					Schedule(new ExtentedMeasuringJobClass(Device), ProgressSequenceEnum.MeasuringValues);
				}
			}
		}


		protected override void OnTransmissionSuccess()
		{
			if (CurrentJob is ExtentedMeasuringJobClass && measuredValuesPage != null)
			{
				measuredValuesPage.Refresh();
			}
		}


		protected override void OnTransmissionError()
		{
			// Cleared so that no further job is scheduled while the dialog closes.
			refreshData = false;
			Close();
		}
	}
}

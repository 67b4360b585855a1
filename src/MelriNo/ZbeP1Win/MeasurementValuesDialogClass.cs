/*
 * Shows a text view of a device's measurement values that is refreshed repeatedly. OnRefresh
 * schedules one receive job, choosing the Eds81x job or the generic configurable-device job by
 * DeviceKind, and clears doRefresh so that no second job starts while one is outstanding. The job
 * fills the shared measurementData. OnTransmissionSuccess turns that data into lines per value
 * (value, state, optional min and max), adds switch states for known HPG configurable devices,
 * fills the text box and sets doRefresh again. A failed read reports the error, disconnects the
 * owning MainForm and closes the dialog.
 */
using System;
using System.Text;
using MelriNo.Forms;
using MelriNo.ZbeP1Win.Jobs;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;

namespace MelriNo.ZbeP1Win
{
    public class MeasurementValuesDialogClass : DeviceDialogClass
	{
		private ConfigurableDeviceClass configurableDevice;
		private PageClass page;
		private MeasurementDataClass measurementData;
		private bool doRefresh;

		public MeasurementValuesDialogClass(string name, DeviceClass device, ConfigurableDeviceClass configurableDevice): base(name, device, true)
		{
			this.suppressTransmissionErrors = true; // Beim Timeout dieses Job hier keine Fehlermeldung ausgeben, Beim naechsten Timeout geht auch die Verbindung runter

			this.configurableDevice = configurableDevice;
			// measurementData is the single buffer shared with every receive job: the jobs fill it
			// and OnTransmissionSuccess only reads it.
			this.measurementData = new MeasurementDataClass(configurableDevice.DeviceInformation, device.HpgManager);

			this.BaseDialog.Header.Caption = Texts.MvdHeaderCaption;
			this.BaseDialog.Header.Icon = Icons.Loader_24;

			page = new PageClass("", "", 1);
			page.InsertReadOnlyMultilineTextBox("MeasurementValueTextBox", "", 50, 10);
			this.BaseDialog.PageBox.Add(page);
			this.BaseDialog.TimerInterval = 500;
            // Starting true lets the first OnRefresh call schedule a read at once.
            doRefresh = true;

			this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
		}

		protected override void OnRefresh()
		{
            // doRefresh becomes true again only in OnTransmissionSuccess, so after a failed job
            // OnRefresh schedules nothing further.
            if (doRefresh)
            {
                doRefresh = false;
                // Only Eds81xDevice gets its own job; every other kind, not just
                // KnownHpgConfigurableDevice, goes through the HPG job with the device
                // information.
                if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                {
                    this.Schedule(new ReceiveEds81xMeasurementValuesJobClass(device, measurementData), ProgressSequenceEnum.NonBlockingProgressWindow);
                }
                else
                {
                    this.Schedule(new ReceiveHpgConfigurableDeviceMeasurementValuesJobClass(device, measurementData, configurableDevice.DeviceInformation), ProgressSequenceEnum.NonBlockingProgressWindow);
                }
            }
		}

		protected override void OnTransmissionSuccess()
		{
			// Text is built only for the two receive job types; success of any other job leaves
			// the text box unchanged.
			if (this.CurrentJob is ReceiveEds81xMeasurementValuesJobClass || this.CurrentJob is Jobs.ReceiveHpgConfigurableDeviceMeasurementValuesJobClass)
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < measurementData.ValueCount; i++)
				{
                    string text = "";
                    string unit = "";

                    // Both known kinds take the label from MeasurementInfoList entry i, but only
                    // Eds81x also takes a unit, from measurement range 0. For any other kind,
                    // label and unit stay empty.
                    if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
                    {
                        text = (this.configurableDevice.DeviceInformation.MeasurementInfoList[i] as HpgConfigurableDeviceMeasurementInfoClass).Text;
                    }
                    else if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                    {
                        text = (this.configurableDevice.DeviceInformation.MeasurementInfoList[i] as HpgConfigurableDeviceMeasurementInfoClass).Text;
                        unit = this.configurableDevice.DeviceInformation.MeasurementInfoList[i].GetMeasurementRange(0).Unit;
                    }

					string text2;
                    if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                    {
                        // Eds81x values are built from the raw value and the decimals of range 0,
                        // while other kinds use GetCustomizeValue.
                        MeasuredValueClass mv = measurementData.GetValue(i);
                        text2 = String.Format("{0}: {1} {2}", text, ConvertExtensions.ToDouble(mv.Value, mv.MeasurementInfo.GetMeasurementRange(0).Decimals).Format(mv.MeasurementInfo.GetMeasurementRange(0).Decimals), unit);
                    }
                    else
                    {
                        text2 = String.Format("{0}: {1}", text, measurementData.GetValue(i).GetCustomizeValue());
                    }
					sb.AppendLine(text2);

					text2 = String.Format(Texts.MvdState, measurementData.GetValue(i).GetStateString());
					sb.AppendLine(text2);

					// Min and max lines appear only when Exists is set. For Eds81x they reuse the
					// label-value-unit format of the current value instead of the MvdMin and
					// MvdMax texts.
					if (measurementData.GetMinValue(i).Exists)
					{
                        if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                        {
                            MeasuredValueClass mv = measurementData.GetMinValue(i);
                            text2 = String.Format("{0}: {1} {2}", text, ConvertExtensions.ToDouble(mv.Value, mv.MeasurementInfo.GetMeasurementRange(0).Decimals).Format(mv.MeasurementInfo.GetMeasurementRange(0).Decimals), unit);
                        }
                        else
                        {
                            text2 = String.Format(Texts.MvdMin, measurementData.GetMinValue(i).GetCustomizeValue());
                        }
						sb.AppendLine(text2);
					}
					if (measurementData.GetMaxValue(i).Exists)
					{
                        if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.Eds81xDevice)
                        {
                            MeasuredValueClass mv = measurementData.GetMaxValue(i);
                            text2 = String.Format("{0}: {1} {2}", text, ConvertExtensions.ToDouble(mv.Value, mv.MeasurementInfo.GetMeasurementRange(0).Decimals).Format(mv.MeasurementInfo.GetMeasurementRange(0).Decimals), unit);
                        }
                        else
                        {
                            // unit is always empty here because it is set only in the Eds81x
                            // branch, and String.Format ignores it if MvdMax has no slot for it.
                            text2 = String.Format(Texts.MvdMax, measurementData.GetMaxValue(i).GetCustomizeValue(), unit);
                        }
						sb.AppendLine(text2);
					}
					sb.AppendLine("");
				}

				if (this.configurableDevice.DeviceInformation.DeviceKind == DeviceKindEnum.KnownHpgConfigurableDevice)
				{
					// With a nonzero SpCount, every switch point is listed under a caption as
					// switched or not switched. Otherwise indexes 0 to 4 are probed and only
					// switched ones are listed, without a caption. Example: SpCount 0 with states
					// true at indexes 1 and 3 gives two lines, numbered 2 and 4.
					if (measurementData.SpCount > 0)
					{
						sb.AppendLine(Texts.SwitchingStateCaption);
						for (int i = 0; i < measurementData.SpCount; i++)
						{
							bool value = measurementData.GetSwitchState(i);
							if (value)
							{
								sb.AppendLine(String.Format(Texts.SwitchingStateSp, i + 1, Texts.Switched));
							}
							else
							{
								sb.AppendLine(String.Format(Texts.SwitchingStateSp, i + 1, Texts.NotSwitched));
							}
						}
					}
					else
					{
						for (int i = 0; i < 5; i++)
						{
							bool value = measurementData.GetSwitchState(i);
							if (value)
							{
								sb.AppendLine(String.Format(Texts.SwitchingStateSp, i + 1, Texts.Switched));
							}
						}
					}
				}

				page.SetText("MeasurementValueTextBox", sb.ToString());
                // Re-arming only after the text box is updated lets the next OnRefresh start the
                // next poll.
                doRefresh = true;
			}
		}

		protected override void OnTransmissionError()
		{
			// A false JobResult means the read failed. The message joins the receive-error and
			// connection-cause texts with the job's own error message. The owner form is then cast
			// to MainForm and disconnected before the dialog closes.
			if (!(bool)this.JobResult)
			{
				ResultClass result = new ResultClass(Texts.ErrorReceiveMesurementValues + Texts.ErrorMessageCausesConnected, JobResult.ErrorMessage);
				MelriNo.Forms.StandardWindows.ShowResultMessage(result); 
				((MainForm)BaseDialog.Form.Owner).Disconnect();
				this.Close();
			}
		}

		public MessageResultEnum ShowModal()
		{
			MessageResultEnum mr = this.BaseDialog.ShowModal();
			
			return mr;
		}
	}
}

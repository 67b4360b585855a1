/*
 * Shows the device's measurement values in a read-only text box, polled by a 500 ms dialog timer.
 * The doRefresh flag lets a tick schedule a new job only after the previous job has succeeded. The
 * first job initializes the dialog, and later jobs fetch a measurement and print it. A failed job
 * shows the error, disconnects through the owner form and closes the dialog.
 */
using System;

using MelriNo.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.ZbeP1Win.Properties;

namespace MelriNo.ZbeP1Win
{
  public class HpgMeasurementDialogClass : DeviceDialogClass
  {
    private PageClass     page;

    /// <summary>
    /// False until InitializeHpgDialogJobClass succeeds; it decides which job the next tick
    /// schedules.
    /// </summary>
    private bool          initFinish;
    /// <summary>
    /// True only when no polling job is pending; a tick clears it and a successful job sets it
    /// again.
    /// </summary>
    private bool          doRefresh;

    public HpgMeasurementDialogClass(DeviceClass device)
      : base("HpgMeasurementDialog", device, true)
    {
      suppressTransmissionErrors  = true;

      BaseDialog.Header.Caption   = Texts.MvdHeaderCaption;
      BaseDialog.Header.Icon      = Resources.MeasurementValues_32;

      this.page                   = new PageClass("", "", 1);
      this.page.InsertReadOnlyMultilineTextBox("MeasurementValueTextBox", "", 50, 10);
      BaseDialog.PageBox.Add(this.page);

      BaseDialog.TimerInterval    = 500;
      BaseDialog.TimerTick        += this.OnTimerTick;
      BaseDialog.TimerEnabled     = true;

      doRefresh                   = true;

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
    }

    private void OnTimerTick(DialogClass sender, EventArgs e)
    {
      if (doRefresh)
      {
        doRefresh                 = false;
        if (initFinish)
        {
          Schedule(new ReceiveHpgMeasurementJobClass(Device), ProgressSequenceEnum.Silent);
        }
        else
        {
          Schedule(new InitializeHpgDialogJobClass(Device), ProgressSequenceEnum.Silent);
        }
      }
    }

    protected override void OnTransmissionError()
    {
      if (! JobResult)
      {
        ResultClass             result;

        // The message joins two error texts and adds the job's own error detail.
        result                  = new ResultClass(Texts.ErrorReceiveMesurementValues + Texts.ErrorMessageCausesConnected, JobResult.ErrorMessage);
        StandardWindows.ShowResultMessage(result);
        (BaseDialog.Form.Owner as MainForm).Disconnect();
        this.Close();
      }
    }

    protected override void OnTransmissionSuccess()
    {
      if (this.CurrentJob is ReceiveHpgMeasurementJobClass)
      {
        page.SetText("MeasurementValueTextBox", Device.HpgManager.Measurement.ToString());
      }
      else if (this.CurrentJob is InitializeHpgDialogJobClass)
      {
        initFinish                = true;
      }
      // Re-arms polling after any successful job, so the next tick, at most 500 ms later,
      // schedules the next job.
      doRefresh                   = true;
    }

    public MessageResultEnum ShowModal()
    {
      MessageResultEnum         ret;
      
      ret                    = BaseDialog.ShowModal();

      return ret;
    }
  }
}

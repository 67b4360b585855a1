/*
 * Lets the operator log on to or off from the device, change its password, and switch its password
 * protection on or off, all through one shared password manager. All five buttons route to
 * ButtonClickEvent, which sets the manager's Mode from the button name. Every mode but logoff then
 * opens a modal PasswordDialogClass on the same manager, while logoff schedules a command
 * transmission directly. The only state here is which buttons are enabled: the constructor sets it
 * from the manager's last result text, and it changes after an Ok password dialog or a finished
 * logoff transmission.
 */
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Io;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Container for password handling dialog
  /// </summary>
  public class PasswordHandlingDialogClass : DeviceDialogClass
  {
    // instance of password handling dialog
    PasswordManagerClass passwordManager;
    PageClass page;


    public PasswordHandlingDialogClass(string name, DeviceClass device,
      PasswordManagerClass passwordManager)
      : base(name, device, false)
    {
      // Shared with the password dialog, which reads the Mode set here. CommandData must be
      // non-null before this dialog is built, since the constructor reads its ResultText.
      this.passwordManager = passwordManager;

      BaseDialog.Header.Caption = Texts.PasswordHandlingCaption;
      BaseDialog.Form.Text = Texts.PasswordHandlingCaption;

      // Buildung details dialog

      page = new PageClass("PasswordHandlingPage", "", 5);

      page.InsertButton("LogonButton", Texts.Login);
      page.AddClickEvent(ButtonClickEvent);

      page.InsertButton("LogoffButton", Texts.Logoff);
      page.AddClickEvent(ButtonClickEvent);

      page.InsertButton("PasswordChangeButton", Texts.ChangePassword);
      page.AddClickEvent(ButtonClickEvent);

      page.InsertButton("LockButton", Texts.ActivatePasswordProtection);
      page.AddClickEvent(ButtonClickEvent);

      page.InsertButton("FreeButton", Texts.DeactivatePasswordProtection);
      page.AddClickEvent(ButtonClickEvent);

      // A last result equal to the activate-protection command string counts as protection being
      // active, so Login and Deactivate stay usable. Otherwise only Change password and Activate
      // are enabled. Logoff starts disabled in both cases.
      if (passwordManager.CommandData.ResultText != PasswordModeEnumClass.Command(
        PasswordModeEnum.ActivatePasswordProtection))
      {
        page.SetEnabled("LogonButton", false);
        page.SetEnabled("LogoffButton", false);
        page.SetEnabled("FreeButton", false);
      }
      else
      {
        page.SetEnabled("LogoffButton", false);
        page.SetEnabled("LockButton", false);
      }

      BaseDialog.PageBox.Add(page);
    }


    void ButtonClickEvent(PageClass sender, PageEventArgs e)
    {
      // A name not listed here leaves Mode unchanged, so the code below runs with whatever mode
      // was set before.
      switch (e.Name)
      {
        // depending on button, set mode
        case "LogonButton":
          passwordManager.Mode = PasswordModeEnum.Login;
          break;

        case "LogoffButton":
          passwordManager.Mode = PasswordModeEnum.Logoff;
          break;

        case "PasswordChangeButton":
          passwordManager.Mode = PasswordModeEnum.ChangePassword;
          break;

        case "LockButton":
          passwordManager.Mode = PasswordModeEnum.ActivatePasswordProtection;
          break;

        case "FreeButton":
          passwordManager.Mode = PasswordModeEnum.DeactivatePasswordProtection;
          break;
      }

      // logoff doesnt need password entry!
      if (passwordManager.Mode != PasswordModeEnum.Logoff)
      {
        PasswordDialogClass dialog = new PasswordDialogClass("PasswordDialog", device,
          passwordManager);

        // Buttons change only when the dialog ends with Ok. A password change leaves them as they
        // are, and a cancel changes nothing.
        if (dialog.ShowModal() == MessageResultEnum.Ok)
        {
          // set appropriate button to visible
          if (passwordManager.Mode == PasswordModeEnum.Login)
          {
            page.SetEnabled("LogonButton", false);
            page.SetEnabled("LogoffButton", true);
          }
          else if (passwordManager.Mode == PasswordModeEnum.ActivatePasswordProtection)
          {
            page.SetEnabled("LogonButton", true);
            page.SetEnabled("LockButton", false);
            page.SetEnabled("FreeButton", true);
          }
          else if (passwordManager.Mode == PasswordModeEnum.DeactivatePasswordProtection)
          {
            page.SetEnabled("LogonButton", false);
            page.SetEnabled("LogoffButton", false);
            page.SetEnabled("LockButton", true);
            page.SetEnabled("FreeButton", false);
          }
        }
      }
      else
      {
        // prepare command data
        passwordManager.CommandData.Command = PasswordModeEnumClass.Command(PasswordModeEnum.Logoff);

        // schedule transmission
        Schedule(new MelriNo.Dranerel.Jobs.TransmitCommandJobClass(Device,
          passwordManager.CommandData), ProgressSequenceEnum.Asynchronous);
      }
    }


    /// <summary>
    /// Overriden method used because development framework requires this method
    /// </summary>
    protected override void OnTransmissionSuccess()
    {
      // check current job
      if (CurrentJob is MelriNo.Dranerel.Jobs.TransmitCommandJobClass)
      {
        // check if logoff was successful
        if (passwordManager.CommandData.ResultText == Texts.Ok)
        {
          // show message box to inform operator about sucessful logoff
          StandardWindows.ShowMessage(Texts.LogoffSuccessful);

          // set required buttons to visible
          page.SetEnabled("LogonButton", true);
          page.SetEnabled("LogoffButton", false);
        }
        else
        {
          // Any result text other than Texts.Ok counts as a failed logoff. The buttons keep their
          // state, so Logoff stays enabled for another try.
          StandardWindows.ShowMessage(Texts.LogoffError);
        }
      }
    }
  }
}

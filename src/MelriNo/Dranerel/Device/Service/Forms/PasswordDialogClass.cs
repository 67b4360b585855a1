/*
 * Shows the password fields that the password manager's Mode needs, validates them, lets the
 * manager build the command and sends it with TransmitCommandJobClass. OK does not close the
 * dialog. The success override sets accepted only when the answer equals Texts.Ok, and
 * OnTransmitterReady closes the dialog with Ok only in that case. A rejected password shows a
 * message and leaves the fields for another try, while Cancel leaves through the footer.
 */
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Asks for the password(s) of the password manager's mode and transmits the command
  /// </summary>
  public class PasswordDialogClass : DeviceDialogClass
  {
    PasswordManagerClass passwordManager;
    PageClass page;
    bool needsPassword;
    bool needsNewPassword;
    bool accepted;


    public PasswordDialogClass(string name, DeviceClass device,
      PasswordManagerClass passwordManager)
      : base(name, device, true)
    {
      this.passwordManager = passwordManager;

      BaseDialog.Header.Caption = Texts.PasswordHandlingCaption;
      BaseDialog.Form.Text = Texts.PasswordHandlingCaption;

      // activating the protection sets a new password, changing it needs the old and the new one
      needsPassword = passwordManager.Mode != PasswordModeEnum.ActivatePasswordProtection;
      // ChangePassword needs both flags, ActivatePasswordProtection needs only the new password,
      // and every other mode needs only the current one.
      needsNewPassword = passwordManager.Mode == PasswordModeEnum.ChangePassword
        || passwordManager.Mode == PasswordModeEnum.ActivatePasswordProtection;

      page = new PageClass("PasswordPage", "", 2);

      if (needsPassword)
      {
        page.InsertCaptionLabel("", Texts.PleaseInsertPassword);
        page.InsertPasswordTextBox("PasswordTextBox", "", 12);
        page.Stretch();
      }

      if (needsNewPassword)
      {
        page.InsertCaptionLabel("", Texts.PleaseInsertNewPassword);
        page.InsertPasswordTextBox("NewPasswordTextBox", "", 12);
        page.Stretch();

        page.InsertCaptionLabel("", Texts.PleaseConfirmNewPassord);
        page.InsertPasswordTextBox("ConfirmPasswordTextBox", "", 12);
        page.Stretch();
      }

      page.InsertLabel("", Texts.PasswordSizeHint);
      page.Stretch();

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
      BaseDialog.Footer.ButtonClick += FooterButtonClick;
    }


    void FooterButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button != FooterButtonEnum.Ok)
      {
        return;
      }

      // the dialog closes when the device accepted the command
      e.CloseDialog = false;

      // The entered texts reach the password manager only when no field has an error.
      ValidateData();
      if (BaseDialog.PageBox.HasError())
      {
        BaseDialog.PageBox.ShowErrorMessages();
        return;
      }

      // The SetCommand overload matches the fields shown: old and new password for a change, only
      // the new one for activation, only the current one otherwise.
      if (passwordManager.Mode == PasswordModeEnum.ChangePassword)
      {
        passwordManager.SetCommand(page.GetText("PasswordTextBox"), page.GetText("NewPasswordTextBox"));
      }
      else if (needsNewPassword)
      {
        passwordManager.SetCommand(page.GetText("NewPasswordTextBox"));
      }
      else
      {
        passwordManager.SetCommand(page.GetText("PasswordTextBox"));
      }

      Schedule(new TransmitCommandJobClass(Device, passwordManager.CommandData),
        ProgressSequenceEnum.Asynchronous);
    }


    /// <summary>
    /// checks length and characters of each password and that the new one was confirmed
    /// </summary>
    void ValidateData()
    {
      if (needsPassword)
      {
        ValidatePassword("PasswordTextBox");
      }

      if (needsNewPassword)
      {
        ValidatePassword("NewPasswordTextBox");

        // The mismatch error is raised only when the new and confirmed texts differ. The string
        // comparison is case sensitive.
        page.SetError("ConfirmPasswordTextBox", "", Texts.PasswordsDontMatch,
          page.GetText("NewPasswordTextBox") != page.GetText("ConfirmPasswordTextBox"));
      }
    }


    void ValidatePassword(string name)
    {
      string password = page.GetText(name);
      string error = "";

      // The length is checked against 4 and 10 first. Characters are checked only when the length
      // passes, so a too-short password reports only the size hint.
      if (!Validator.ValidateInputLength(password, 4, 10))
      {
        error = Texts.PasswordSizeHint;
      }
      else
      {
        foreach (char c in password)
        {
          // Any character that is not a letter or digit sets the error. char.IsLetterOrDigit also
          // accepts non-ASCII letters and digits.
          if (!char.IsLetterOrDigit(c))
          {
            error = Texts.OnlyNumbersAndCharacterInPassword;
          }
        }
      }

      // The error is set on every check, with an empty text when the password passed.
      page.SetError(name, "", error);
    }


    protected override void OnTransmissionSuccess()
    {
      // accepted is set again on every successful transmission, so a later rejected try resets it
      // to false.
      accepted = passwordManager.CommandData.ResultText == Texts.Ok;

      if (!accepted)
      {
        StandardWindows.ShowMessage(passwordManager.Mode == PasswordModeEnum.ChangePassword
          ? Texts.WrongPasswordNoChange : Texts.WrongPassword);
      }
      else if (passwordManager.Mode == PasswordModeEnum.ChangePassword)
      {
        StandardWindows.ShowMessage(Texts.PasswordChanged);
      }
    }


    /// <summary>
    /// Closes the modal dialog with Ok only if the last answer was accepted; after a rejected try
    /// the dialog stays open.
    /// </summary>
    protected override void OnTransmitterReady()
    {
      if (accepted)
      {
        BaseDialog.CloseModal(MessageResultEnum.Ok);
      }
    }


    public MessageResultEnum ShowModal()
    {
      return BaseDialog.ShowModal();
    }
  }
}

namespace MelriNo.Dranerel.Device.Sections.Forms
{
  using MelriNo.Forms;

  /// <summary>
  /// A dialog that prompts for a material number.
  /// </summary>
  public class PromptForMaterialnumberDialogClass
  {
    #region private fields

    private DialogClass baseDialog;
    private uint materialNumber;

    #endregion

    #region constructors

    /// <summary>
    /// Creates the dialog.
    /// </summary>
    /// <param name="materialNumber">The material number shown as default value.</param>
    public PromptForMaterialnumberDialogClass(uint materialNumber)
    {
      this.materialNumber = materialNumber;

      this.baseDialog = new DialogClass();
      this.baseDialog.Header.Caption = Texts.GdLoadFactorySettings;
      this.baseDialog.Form.Text = Texts.GdLoadFactorySettings;

      PageClass page = new PageClass("", "", 1);
      page.InsertLabel("", Texts.PfmPleaseEnterMaterialNumber);
      // The key "MaterialNumberTextBox" must match the one used by GetText and SetError.
      page.InsertTextBox("MaterialNumberTextBox", this.materialNumber.Format(), 10);
      this.baseDialog.PageBox.Add(page);

      this.baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
      this.baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);

      this.baseDialog.Footer.ButtonClick += new FooterEventHandler(this.FooterButtonClick);
    }

    #endregion

    #region private methods

    private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button == FooterButtonEnum.Ok)
      {
        // Validation must run before UpdateData, so ParseUInt32 only ever sees text already
        // checked against the range 0 to uint.MaxValue.
        this.ValidateData();
        if (!this.baseDialog.PageBox.HasError())
        {
          this.UpdateData();
        }
        else
        {
          this.baseDialog.PageBox.ShowErrorMessages();
          // Keeping the dialog open lets the user correct the entry instead of closing with an
          // invalid value.
          e.CloseDialog = false;
        }
      }
    }

    private void ValidateData()
    {
      ResultClass result = Validator.ValidateIntegerInput(
        this.baseDialog.PageBox.CurrentPage.GetText("MaterialNumberTextBox"),
        0,
        uint.MaxValue);

      this.baseDialog.PageBox.CurrentPage.SetError("MaterialNumberTextBox", "", result.ErrorMessage);
    }

    private void UpdateData()
    {
      // Only reached when validation reported no error.
      this.materialNumber = this.baseDialog.PageBox.CurrentPage.GetText("MaterialNumberTextBox").ParseUInt32();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Shows the dialog and blocks execution until the dialog was closed.
    /// </summary>
    /// <param name="materialNumber">The entered material number, or 0 if the dialog was not confirmed.</param>
    /// <returns>The result of the dialog.</returns>
    public MessageResultEnum ShowModal(out uint materialNumber)
    {
      MessageResultEnum result = this.baseDialog.ShowModal();
      if (result == MessageResultEnum.Ok)
      {
        materialNumber = this.materialNumber;
        return result;
      }

      // A dialog that is not confirmed also yields 0, so only the returned result tells a cancel
      // apart from an entered 0.
      materialNumber = 0;
      return result;
    }

    #endregion
  }
}

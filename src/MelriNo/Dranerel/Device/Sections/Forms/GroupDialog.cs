/*
 * Shows and edits all sections of one group on a single page, either as a modal OK/Cancel dialog
 * or as a non-modal window with file and device actions. Each section is bound to the page through
 * a short-lived AdapterClass: WriteDataToDialog fills the controls, ValidateDataFromDialog marks
 * errors and ReadDataFromDialog copies values back. Every action that writes data out, whether OK,
 * Save or Transmit, first validates and then copies the controls into the sections, so the section
 * manager holds what the user sees. Loading a file or a finished receive job goes the other way
 * and refreshes the controls from the sections.
 */
namespace MelriNo.Dranerel.Device.Sections.Forms
{
  using System;
  using System.Collections.Generic;
  using MelriNo.Forms;
  using MelriNo.Dranerel.Device.Forms;
  using MelriNo.Dranerel.Jobs;
  using MelriNo.Io;

  /// <summary>
  /// A dialog for editing and displaying data of a <see cref="MelriNo.Dranerel.Device.Sections.GroupClass">group</see>.
  /// </summary>
  public sealed class GroupDialogClass : DeviceDialogClass
  {
    #region private fields

    private PageClass page;
    private SectionManagerClass sectionManager;
    private GroupClass group;
    private IList<SectionClass> sections;
    private bool modal;
    /// <summary>
    /// Starts at 0 and remembers the last confirmed material number as the default for the next
    /// factory settings prompt.
    /// </summary>
    private UInt32 lastMaterialNumber;

    #endregion

    #region constructor

    /// <summary>
    /// Constructs a instance of this type.
    /// </summary>
    /// <param name="name">
    /// Identifies this dialog for scripting.
    /// </param>
    /// <param name="device">
    /// The <see cref="MelriNo.Dranerel.Device.DeviceClass">device</see> this dialog is assigned to. Can be <c>null</c>.
    /// </param>
    /// <param name="group">
    /// The <see cref="MelriNo.Dranerel.Device.Sections.GroupClass">group</see> the sections belongs to.
    /// </param>
    /// <param name="modal">Sets the dialog modal or not.</param>
    public GroupDialogClass(string name, DeviceClass device, GroupClass group, bool modal)
      : base(name, device, false)
    {
      sectionManager = device.SectionManager;
      this.group = group;
      this.modal = modal;

      this.BaseDialog.Header.Caption = group.Text;
      this.BaseDialog.Form.Text = group.Text;

      this.page = new PageClass("", "", 2);
      this.sections = this.sectionManager.GetSectionsByGroupId(group.Id);
      // The flag puts a divider only between sections, so three sections get two dividers.
      bool first = true;
      foreach (SectionClass section in this.sections)
      {
        if (!first)
        {
          this.page.InsertDivider("", 16);
          this.page.Stretch();
        }

        first = false;
        AdapterClass sectionAdapter = new AdapterClass(section, this.page);
        sectionAdapter.InsertGroupControlsIntoDialog();
      }

      this.BaseDialog.PageBox.Add(this.page);

      // A modal dialog gets only OK and Cancel; OK validates and copies the data before it closes.
      if (modal)
      {
        this.BaseDialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);
      }
      else
      {
        // Receive and Transmit are offered only when the device has a connection; without one the
        // dialog works on files alone.
        if (this.sectionManager.Device.Connection != null)
        {
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Open);
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Receive);
          this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.GdLoadFactorySettings, FooterButtonEnum.ApplicationSpecific1);
          this.BaseDialog.Footer.NextRow();
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Transmit);
        }
        else
        {
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Open);
          this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
          this.BaseDialog.Footer.NextRow();
          this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.GdLoadFactorySettings, FooterButtonEnum.ApplicationSpecific1);
        }

        this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
      }

      this.BaseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
    }

    #endregion

    #region private methods

    private void OnCrcFailed(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Called when communication operation on the device has finished with success.
    /// </summary>
    protected override void OnTransmissionSuccess()
    {
      // Only a finished receive changes the sections, so only it refreshes the controls; a
      // transmit leaves them as they are.
      if (this.CurrentJob is ReceiveSectionDataJobClass)
      {
        RefreshDialog();
      }
    }

    /// <summary>
    /// Copies control values into the sections; callers validate first so no invalid input is
    /// stored.
    /// </summary>
    private void UpdateData()
    {
      foreach (SectionClass section in sections)
      {
        AdapterClass sectionAdapter = new AdapterClass(section, this.page);
        sectionAdapter.ReadDataFromDialog();
      }
    }

    /// <summary>
    /// Has every section's adapter mark its errors on the page, then reports whether the page is
    /// free of errors. Unless silent is set, the collected error messages are shown.
    /// </summary>
    private bool ValidateData(bool silent)
    {
      foreach (SectionClass section in this.sections)
      {
        AdapterClass sectionAdapter = new AdapterClass(section, this.page);
        sectionAdapter.ValidateDataFromDialog();
      }

      bool hasError = this.page.Box.HasError();
      if (hasError && !silent)
      {
        this.page.Box.ShowErrorMessages();
      }

      return !hasError;
    }

    private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
    {
      // Footer clicks are ignored while a message header is shown.
      if (this.BaseDialog.MessageHeader.Active)
      {
        return;
      }

      switch (e.Button)
      {
        case FooterButtonEnum.Ok:
          {
            if (ValidateData(false))
            {
              UpdateData();
            }
            else
            {
              // An invalid OK keeps the dialog open so the user can correct the input.
              e.CloseDialog = false;
            }

            break;
          }

        case FooterButtonEnum.Open:
          {
            Load();
            break;
          }

        case FooterButtonEnum.Save:
          {
            this.Save();
            break;
          }

        case FooterButtonEnum.Transmit:
          {
            Transmit();
            break;
          }

        case FooterButtonEnum.Receive:
          {
            Receive();
            break;
          }

        case FooterButtonEnum.ApplicationSpecific1:
          {
            this.LoadFactorySettings();
            break;
          }

        default:
          {
            // Do nothing.
            break;
          }
      }
    }

    private void Load()
    {
      // An empty path means the user cancelled the prompt.
      PathClass path = StandardWindows.PromptForSingleOpen(Texts.CdHtmlExtension, string.Format(Texts.GdHtmlFilterMask, Texts.ConfigurationFileFilterName));
      if (path.IsEmpty)
      {
        return;
      }

      // The result is tested as a boolean: on success the controls are refreshed, otherwise its
      // message is shown.
      ResultClass result = HtmlReader.LoadFromFile(path, sectionManager, group);
      if (result)
      {
        RefreshDialog();
      }
      else
      {
        StandardWindows.ShowResultMessage(result);
      }
    }

    private void LoadFactorySettings()
    {
      PromptForMaterialnumberDialogClass materialNumberDialog = new PromptForMaterialnumberDialogClass(this.lastMaterialNumber);

      UInt32 materialNumber;
      if (materialNumberDialog.ShowModal(out materialNumber) == MessageResultEnum.Ok)
      {
        // Store the last material number, so it can be used as a new default value for the next load factory settings session.
        this.lastMaterialNumber = materialNumber;

        // Get path to html factory settings.
        PathClass factorySettingsPath = DirectoryConstants.Map(@"G:\He_ftg\ParaBase\html\");
        // The file name comes from Texts.GdExtendenHtmlMask formatted with the material number and
        // this group's id.
        factorySettingsPath = factorySettingsPath.ReplaceFileName(string.Format(Texts.GdExtendenHtmlMask, materialNumber, this.group.Id));

        if (FileUtilities.Exists(factorySettingsPath))
        {
          ResultClass result = HtmlReader.LoadFromFile(factorySettingsPath, sectionManager, group);
          if (result)
          {
            RefreshDialog();
          }
          else
          {
            StandardWindows.ShowResultMessage(result);
          }
        }
        else
        {
          // When no factory file exists, OK lets the user pick a file by hand through Load.
          if (StandardWindows.ShowMessage(MessageIconEnum.Stop, Texts.GdFileNotFound, Texts.GdFileNotFoundErrorMessage, MessageButtonsEnum.OkCancel) == MessageResultEnum.Ok)
          {
            this.Load();
          }
        }
      }
    }

    private void RefreshDialog()
    {
      foreach (SectionClass section in sections)
      {
        AdapterClass sectionAdapter = new AdapterClass(section, this.page);
        sectionAdapter.WriteDataToDialog();
      }
    }

    private void Save()
    {
      if (ValidateData(false))
      {
        UpdateData();
        PathClass path = StandardWindows.PromptForSave("\\", Texts.CdHtmlExtension, string.Format(Texts.GdHtmlFilterMask, Texts.ConfigurationFileFilterName));
        if (path.IsEmpty)
        {
          return;
        }

        string serial = "";
        // The device id is written as the serial only when a connection exists; otherwise the file
        // gets an empty serial.
        if (this.device.Connection != null)
        {
          serial = this.device.Id.Value;
        }

        ResultClass result = HtmlWriter.SaveToFile(path, sectionManager, group, serial);

        if (!result)
        {
          StandardWindows.ShowResultMessage(result);
        }
      }
    }

    private void Receive()
    {
      // Receiving needs no validation because the received data replaces the controls once the job
      // succeeds.
      Schedule(new ReceiveSectionDataJobClass(this.Device, group.GetSectionIds()), ProgressSequenceEnum.Multiple);
    }

    private void Transmit()
    {
      if (ValidateData(false))
      {
        UpdateData();
        // The job sends the current section values of this group, so the controls are copied into
        // the sections first.
        Schedule(new TransmitSectionDataJobClass(this.Device, group.GetSectionIds()), ProgressSequenceEnum.Multiple);
      }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Shows the dialog and returns.
    /// </summary>
    public override void Show()
    {
      if (this.modal)
      {
        // Show and ShowModal each accept only the mode chosen in the constructor, because that
        // mode decided which footer buttons exist.
        throw new InvalidOperationException("Try to show an modal Dialog as nonmodal.");
      }

      base.Show();
    }

    /// <summary>
    /// Shows the dialog and blocks execution until the dialog was closed
    /// </summary>
    public MessageResultEnum ShowModal()
    {
      if (!this.modal)
      {
        throw new InvalidOperationException("Try to show a nonmodal Dialog as modal.");
      }

      return BaseDialog.ShowModal();
    }

    #endregion
  }
}

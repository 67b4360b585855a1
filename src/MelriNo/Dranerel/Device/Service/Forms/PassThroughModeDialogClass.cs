/*
 * Lists ports 1..portCount in a combo box, with a check box for a permanent mode. The two page
 * buttons schedule EnterPassThroughModeJobClass for the chosen port or
 * ExitPassThroughModeJobClass. With portCount 0 the list is empty, nothing is selected and only
 * the Enter button is disabled, so Exit can still be sent. ShowModal returns the result of the
 * base dialog's modal run.
 */
using System.Collections.Generic;
using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Chooses a port of the device and enters or leaves the pass through mode to it
  /// </summary>
  public class PassThroughModeDialogClass : DeviceDialogClass
  {
    PageClass page;


    public PassThroughModeDialogClass(string name, DeviceClass device, int portCount)
      : base(name, device, false)
    {
      BaseDialog.Header.Caption = Texts.PassThroughMode;
      BaseDialog.Form.Text = Texts.PassThroughMode;

      // ports are numbered from 1, port 0 means no pass through
      List<int> ports = new List<int>();
      for (int port = 1; port <= portCount; port++)
      {
        ports.Add(port);
      }

      page = new PageClass("PassThroughModePage", "", 2);

      page.InsertLabel("", Texts.PassThroughModeDescription);
      page.Stretch();

      page.InsertCaptionLabel("", Texts.PtmPort);
      // Selects index 0, the first port, when any port exists, and -1 (no selection) otherwise.
      // For example, portCount 3 lists 1, 2 and 3 with 1 selected.
      page.InsertComboListBox("PortComboBox", portCount > 0 ? 0 : -1, 10, ports);
      page.Stretch();

      page.InsertCheckBox("PermanentCheckBox", Texts.PermanentPassThroughMode, false);
      page.Stretch();

      page.InsertButton("EnterButton", Texts.EnterPassThroughMode);
      page.SetWidthGroup("button");
      page.AddClickEvent(EnterButtonClick);

      page.InsertButton("ExitButton", Texts.ExitPassThroughMode);
      page.SetWidthGroup("button");
      page.AddClickEvent(ExitButtonClick);

      // Enter needs a selected port, so it is enabled only when the list is not empty.
      page.SetEnabled("EnterButton", portCount > 0);

      BaseDialog.PageBox.Add(page);

      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
    }


    void EnterButtonClick(PageClass sender, PageEventArgs e)
    {
      // The selected item is the port number itself, not its list index, narrowed to a byte for
      // the job.
      byte port = (byte)page.GetSelectedItem<int>("PortComboBox");
      Schedule(new EnterPassThroughModeJobClass(Device, port, page.GetChecked("PermanentCheckBox")),
        ProgressSequenceEnum.Asynchronous);
    }


    void ExitButtonClick(PageClass sender, PageEventArgs e)
    {
      // Exit needs no port or flag, only the device.
      Schedule(new ExitPassThroughModeJobClass(Device), ProgressSequenceEnum.Asynchronous);
    }


    public MessageResultEnum ShowModal()
    {
      return BaseDialog.ShowModal();
    }
  }
}

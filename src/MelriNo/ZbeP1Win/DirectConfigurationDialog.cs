/*
 * Lets the user browse a device's standard or extended menu, view a single entry and send a
 * changed value back to the device. Choosing a menu fills the entry list from HpgManager.Menu, and
 * choosing an entry schedules a receive job. When that job succeeds, OnTransmissionSuccess shows
 * the editor panel that fits the item's kind. The Apply buttons update the item, schedule a
 * transmit job and copy the item's reload wishes into reloadMenu and reloadMeasurementRanges.
 * OnTransmitterReady turns those flags into a single reload job and clears them, and after a menu
 * reload the entry list is rebuilt for the current menu choice.
 */
using System;
using System.Collections.Generic;

using MelriNo.Forms;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.ZbeP1Win.Jobs;

namespace MelriNo.ZbeP1Win
{
  public class DirectConfigurationDialogClass : DeviceDialogClass
  {
    /// <summary>
    /// The dialog's only page; the handlers and the job callbacks all find their controls on it by
    /// name.
    /// </summary>
    private PageClass   page;
    /// <summary>
    /// Copied from the last transmitted item's ReloadMenuIfChanged, then read and reset in
    /// OnTransmitterReady.
    /// </summary>
    private bool        reloadMenu;
    /// <summary>
    /// Copied from the last transmitted item's ReloadRangesIfChanged, then read and reset in
    /// OnTransmitterReady.
    /// </summary>
    private bool        reloadMeasurementRanges;
    
    public DirectConfigurationDialogClass(DeviceClass device)
      : base("Hpg-Device", device, true)
    {
      this.reloadMenu                   = false;
      this.reloadMeasurementRanges      = false;

      // The caption text is a format string filled with the device's material number.
      BaseDialog.Header.Caption          = String.Format(Texts.HmdCaption, device.HpgManager.MaterialNumber);
      BaseDialog.Header.Icon             = Icons.Settings_32;
      BaseDialog.PageBox.Add(CreatePage());
      BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
    }

    private PageClass CreatePage()
    {
      this.page                                 = new PageClass("", "", 2);
      // Menu chooser: index 0 is the standard menu and index 1 the extended menu, matching the
      // branches in MenuSelectComboListBoxChanged and GetCurrentEntry.
      this.page.InsertComboListBox(
        "MenuSelectComboListBox",
        -1,
        10,
        new string[] 
          { 
            Texts.HmdStdMenu,
            Texts.HmdExtMenu
          });
      this.page.AddIndexChangedEvent(this.MenuSelectComboListBoxChanged);

      this.page.Stretch();
      this.page.NextRow();

      // Starts empty and is filled by MenuSelectComboListBoxChanged once a menu is chosen.
      this.page.InsertListBox(
        "MenuListBox",
        25, 8, new MenuEntryClass[0], false);
      this.page.AddIndexChangedEvent(this.ItemSelectIndexChanged);

      // Entry area: a caption label plus several editor panels, of which OnTransmissionSuccess
      // shows at most one for each received item.
      this.page.BeginSubpanel("MenuEntrySubPanel", 1, 1);
      this.page.InsertLabel("MenuEntryCaptionLabel", "");
      this.page.Stretch();

      this.page.BeginCoveredSubpanel("ReadOnlySubPanel", 1, 1);
      this.page.InsertReadOnlyTextBox("ReadOnlyTextBox", "", 25);
      this.page.Stretch();
      this.page.EndSubPanel();

      this.page.BeginCoveredSubpanel("ReadOnlyComboSubPanel", 1, 1);
      this.page.EndSubPanel();

      this.page.BeginCoveredSubpanel("TextSelectionSubPanel", 1, 1);
      this.page.InsertComboListBox("TextSelectionComboListBox", -1, 25, new string[0]);
      this.page.Stretch();
      this.page.InsertButton("TransmitSelectionButton", Texts.HmdApply);
      this.page.AddClickEvent(this.TransmitSelectionButtonClick);
      this.page.Stretch();
      this.page.EndSubPanel();

      this.page.BeginSubpanel("TextBoxSubPanel", 1, 1);
      this.page.InsertTextBox("EditTextBox", "", 25);
      this.page.Stretch();
      this.page.InsertButton("TransmitTextButton", Texts.HmdApply);
      this.page.AddClickEvent(this.TransmitTextButtonClick);
      this.page.Stretch();
      this.page.EndSubPanel();

      this.page.EndSubPanel();

      // Selects the menu first, because only its change handler fills MenuListBox; only after that
      // does index 0 of the entry list exist to select.
      this.page.SetSelectedIndex("MenuSelectComboListBox", 0);
      this.page.SetSelectedIndex("MenuListBox", 0);

      return this.page;
    }

    /// <summary>
    /// Copies the chosen option index into a selection item before sending; other item kinds are
    /// sent as they are. The reload flags are overwritten rather than combined, so only the latest
    /// transmitted item counts when OnTransmitterReady runs.
    /// </summary>
    private void TransmitSelectionButtonClick(PageClass sender, PageEventArgs e)
    {
      MenuEntryClass    entry;
      SelectionItemClass selectionItem;
      int               index;

      entry                   = GetCurrentEntry(sender);
      selectionItem           = entry.Item as SelectionItemClass;
      if (selectionItem != null)
      {
        index                 = this.page.GetSelectedIndex("TextSelectionComboListBox");
       
        selectionItem.Index   = index;
      }
      this.reloadMeasurementRanges  = entry.Item.ReloadRangesIfChanged;
      this.reloadMenu               = entry.Item.ReloadMenuIfChanged;
      Schedule(new TransmitHpgMenuDataJobClass(this.device, entry.EntryId, entry.Item), ProgressSequenceEnum.Multi);
    }

    /// <summary>
    /// The typed text is checked by the item's SetText before anything is sent; if it is rejected,
    /// the flags stay unchanged and no job is scheduled.
    /// </summary>
    private void TransmitTextButtonClick(PageClass sender, PageEventArgs e)
    {
      MenuEntryClass    entry;
      string            text;
      ResultClass       result;

      entry                         = GetCurrentEntry(sender);
      text                          = this.page.GetText("EditTextBox");
      result                        = entry.Item.SetText(text);
      // ResultClass is used as a condition here; a false result means the text was rejected.
      if (! result)
      {
        StandardWindows.ShowResultMessage(result);
        return;
      }
      this.reloadMeasurementRanges  = entry.Item.ReloadRangesIfChanged;
      this.reloadMenu               = entry.Item.ReloadMenuIfChanged;
      Schedule(new TransmitHpgMenuDataJobClass(this.device, entry.EntryId, entry.Item), ProgressSequenceEnum.Multi);
    }

    /// <summary>
    /// Fills the entry list with each menu entry's ToString in the same order as StandardEntries or
    /// ExtendedEntries, so a list index equals an entry index, which GetCurrentEntry relies on. Any
    /// other code, such as -1 when nothing is selected, clears the list. It is also called with a
    /// null event argument after a reload.
    /// </summary>
    private void MenuSelectComboListBoxChanged(PageClass sender, PageEventArgs e)
    {
      IList<string>     standardMenu;
      IList<string>     extendedMenu;
      int               code;

      code                                    = sender.GetSelectedIndex("MenuSelectComboListBox");
      if (code == 0)
      {
        standardMenu                          = new List<string>();
        for (int i = 0; i < this.device.HpgManager.Menu.StandardEntries.Count; i++)
        {
          standardMenu.Add(this.device.HpgManager.Menu.StandardEntries[i].ToString());
        }
        sender.SetListItems("MenuListBox", standardMenu);
      }
      else if (code == 1)
      {
        extendedMenu                          = new List<string>();
        for (int i = 0; i < this.device.HpgManager.Menu.ExtendedEntries.Count; i++)
        {
          extendedMenu.Add(this.device.HpgManager.Menu.ExtendedEntries[i].ToString());
        }
        sender.SetListItems("MenuListBox", extendedMenu);
      }
      else
      {
        sender.SetListItems("MenuListBox", new MenuEntryClass[0]);
      }
    }

    /// <summary>
    /// Each change of selection fetches the item fresh from the device with silent progress; the
    /// panels change only when that job succeeds.
    /// </summary>
    private void ItemSelectIndexChanged(PageClass sender, PageEventArgs e)
    {
      MenuEntryClass    entry;

      entry                 = GetCurrentEntry(sender);
      Schedule(new ReceiveHpgMenuItemJobClass(this.device, entry), ProgressSequenceEnum.Silent);
    }
    
    /// <summary>
    /// Maps the two selections back to a menu entry: code 0 reads StandardEntries and any other
    /// code reads ExtendedEntries, using the list index directly.
    /// </summary>
    private MenuEntryClass GetCurrentEntry(PageClass page)
    {
      int               code;
      int               listBoxIndex;

      code                            = page.GetSelectedIndex("MenuSelectComboListBox");
      listBoxIndex                    = page.GetSelectedIndex("MenuListBox");
      if (code == 0)
      {
        return this.device.HpgManager.Menu.StandardEntries[listBoxIndex];
      }
      else
      {
        return this.device.HpgManager.Menu.ExtendedEntries[listBoxIndex];
      }
    }

    public MessageResultEnum ShowModal()
    {
      MessageResultEnum             ret;
      
      ret                           = BaseDialog.ShowModal();

      return ret;
    }

    protected override void OnRefresh()
    {
    }
    
    /// <summary>
    /// Picks what to do from the type of the job that just finished.
    /// </summary>
    protected override void OnTransmissionSuccess()
    {
      if (this.CurrentJob is ReceiveHpgMenuItemJobClass)
      {
        MenuEntryClass            entry;
        MenuItemClass             menuItem;
        SelectionItemClass        selectionItem;
        MeasuredValueItemClass    measuredValueItem;

        entry                     = ((ReceiveHpgMenuItemJobClass) CurrentJob).Entry;
        menuItem                  = entry.Item;
        selectionItem             = menuItem as SelectionItemClass;
        measuredValueItem         = menuItem as MeasuredValueItemClass;
        // All three editor panels are hidden first, so only the one chosen below is visible.
        page.SetVisibility("ReadOnlySubPanel", false);
        page.SetVisibility("TextBoxSubPanel", false);
        page.SetVisibility("TextSelectionSubPanel", false);
        page.SetText("MenuEntryCaptionLabel", entry.ToString());
        // Measured values are checked before selection items and are always shown read-only; other
        // items are shown read-only or editable according to their ReadOnly flag.
        if (measuredValueItem != null)
        {
          page.SetVisibility("ReadOnlySubPanel", true);
          page.SetText("ReadOnlyTextBox", menuItem.GetText());
        }
        else if (selectionItem != null)
        {
          IList<string>           lstText;
          page.SetVisibility("TextSelectionSubPanel", true);
          lstText                 = selectionItem.GetItems();
          // Each option text goes through SevenSegmentTextConverterClass.ConvertText, and the
          // order is kept so that the combo index still equals selectionItem.Index.
          List<string>            lstTranscodet = new List<string>();
          for(int i = 0; i < lstText.Count; i++)
          {
            lstTranscodet.Add(SevenSegmentTextConverterClass.ConvertText(lstText[i]));
          }
          page.SetListItems("TextSelectionComboListBox", lstTranscodet);
          page.SetSelectedIndex("TextSelectionComboListBox", selectionItem.Index);
        }
        else
        {
          if (menuItem.ReadOnly)
          {
            page.SetVisibility("ReadOnlySubPanel", true);
            page.SetText("ReadOnlyTextBox", menuItem.GetText());
          }
          else
          {
            page.SetVisibility("TextBoxSubPanel", true);
            page.SetText("EditTextBox", menuItem.GetText());
          }
        }
      }
      else if (this.CurrentJob is TransmitHpgMenuDataJobClass)
      {
        TransmitHpgMenuDataJobClass   job;

        job                       = (CurrentJob as TransmitHpgMenuDataJobClass);
        // Only a positive response text id is looked up in the device's text table and shown; 0 or
        // below shows nothing.
        if (job.ResponseTextId > 0)
        {
          StandardWindows.ShowMessage(this.device.HpgManager.Texts.GetText(job.ResponseTextId));
        }
      }
      else if (this.CurrentJob is ReceiveHpgMenuJobClass)
      {
        // After a menu reload, the entry list is rebuilt for the menu chosen now.
        MenuSelectComboListBoxChanged(page, null);
      }
      else if (this.CurrentJob is ReceiveHpgMenuAndMeasurementRangesJobClass)
      {
        MenuSelectComboListBoxChanged(page, null);
      }
    }

    protected override void OnTransmitterReady()
    {
      // When both flags are set, one combined job is scheduled; otherwise a single reload job is.
      // For example, an item with only ReloadMenuIfChanged set schedules just
      // ReceiveHpgMenuJobClass.
      if (this.reloadMenu && this.reloadMeasurementRanges)
      {
        Schedule(new ReceiveHpgMenuAndMeasurementRangesJobClass(this.device), ProgressSequenceEnum.Multi);
      }
      else if (this.reloadMenu)
      {
        Schedule(new ReceiveHpgMenuJobClass(this.device), ProgressSequenceEnum.Multi);
      }
      else if (this.reloadMeasurementRanges)
      {
        Schedule(new ReceiveHpgMeasurementRangesJobClass(this.device), ProgressSequenceEnum.Multi);
      }
      // Both flags are cleared whatever was scheduled, so each reload request is acted on once.
      this.reloadMenu               = false;
      this.reloadMeasurementRanges  = false;
    }
  }
}

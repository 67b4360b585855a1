/*
 * Runs a two-page wizard that converts HTML section data files of one configuration group into
 * files for another group, using installed conversion plugins. The first page picks an old and a
 * new XML configuration file and a group id from each; the second picks an input directory, the
 * files to convert and an output directory. Link labels fill the disabled text boxes, text changes
 * refill the id and file lists, and the footer's Next and Convert buttons validate the current
 * page into the fields that StartConvert reads. Both configurations are loaded into fresh devices,
 * and each selected file is read into the old one, converted and written from the new one.
 */
namespace MelriNo.Dranerel.Device.Sections.Forms
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using MelriNo.Forms;
  using MelriNo.Dranerel.Device.Forms;
  using MelriNo.Io;
  using MelriNo.Plugin;

  #region ConverterDialogClass

  /// <summary>
  /// Class represents the html file converter.
  /// </summary>
  public class ConverterDialog
  {
    #region private fields

    /// <summary>
    /// Created once in the constructor; every page and footer handler works on this one dialog
    /// instance.
    /// </summary>
    private DialogClass dialog;
    private List<PathClass> selectedDataList;
    private PluginManagerClass pluginManager;
    /// <summary>
    /// Holds the source (From) and target (To) group ids; From also filters the input file list and
    /// To names the output files.
    /// </summary>
    private GroupConvertionStruct convertion;
    private PathClass oldConfig;
    private PathClass newConfig;
    private PathClass outputDirectory;
    private PathClass inputDirectory;

    #endregion

    #region contstructors

    /// <summary>
    /// Creates a converter that uses the plugins of the given manager.
    /// </summary>
    private ConverterDialog(PluginManagerClass manager)
    {
      pluginManager = manager;
      dialog = new DialogClass();
      // Starting From at 0 means the first valid id picked on the first page always counts as a
      // change and fills the file list.
      convertion.From = 0;
      convertion.To = 0;
      selectedDataList = new List<PathClass>();
    }

    #endregion

    #region private methods

    /// <summary>
    /// Opens a file or folder picker for the link label named in e.Name and writes the chosen path
    /// into the matching text box. That box is disabled, so this is the only way its text is set,
    /// and the text change then drives DataDirectoryChanged. The chosen path also becomes the
    /// current directory, so the next folder prompt starts there.
    /// </summary>
    private void LinkClicked(object sender, PageEventArgs e)
    {
      PathClass tmpPath
        , result = null;
      string textBoxName = "";

      if (e.Name == "OldConfigDataLinkLabel")
      {
        result = StandardWindows.PromptForSingleOpen(Texts.CdXmlExtension, Texts.CdXmlFilter);
        textBoxName = "OldConfigDataTextBox";
      }
      else if (e.Name == "NewConfigDataLinkLabel")
      {
        result = StandardWindows.PromptForSingleOpen(Texts.CdXmlExtension, Texts.CdXmlFilter);
        textBoxName = "NewConfigDataTextBox";
      }
      else if (e.Name == "InputDataDirectoryLinkLabel")
      {
        DirectoryUtilities.GetCurrentDirectory(out tmpPath);
        result = StandardWindows.PromptForFolder(tmpPath, Texts.CdPleasEnterDataDirectory);
        textBoxName = "InputDataDirectoryTextBox";
      }
      else if (e.Name == "OutputDirectoryLinkLabel")
      {
        DirectoryUtilities.GetCurrentDirectory(out tmpPath);
        result = StandardWindows.PromptForFolder(tmpPath, Texts.CdPleasEnterOutputDirectory);
        textBoxName = "OutputDirectoryTextBox";
      }

      // An empty result means the picker was cancelled, and the box keeps its old text.
      if (!result.IsEmpty && textBoxName != string.Empty)
      {
        dialog.PageBox.CurrentPage.SetText(textBoxName, result);
        DirectoryUtilities.SetCurrentDirectory(result);
      }
    }

    private void CreateDialog()
    {
      dialog.Header.Caption = Texts.GroupDialogCaption;

      dialog.PageBox.Add(GetFirstPage());
      dialog.PageBox.Add(GetSecondPage());

      // The dialog starts on the first page, so Previous and Convert are disabled below and only
      // Next and Close can be used.
      dialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.Visible;
      dialog.Footer.InsertStandardButton(FooterButtonEnum.Previous);
      dialog.Footer.InsertStandardButton(FooterButtonEnum.Next);
      dialog.Footer.InsertStandardButton(FooterButtonEnum.Convert);
      dialog.Footer.InsertStandardButton(FooterButtonEnum.Close);

      dialog.Footer.ButtonClick += new FooterEventHandler(FooterButonClick);

      dialog.Footer.SetEnabled(FooterButtonEnum.Previous, false);
      dialog.Footer.SetEnabled(FooterButtonEnum.Convert, false);
    }

    /// <summary>
    /// Navigation runs one way: Next validates the first page and moves on only when it has no
    /// errors; Previous returns without validating; Convert validates the second page and then
    /// converts.
    /// </summary>
    private void FooterButonClick(object sender, FooterEventArgs e)
    {
      FooterClass footer = (FooterClass)sender;

      PageClass page = footer.Dialog.PageBox.CurrentPage;

      if (e.Button == FooterButtonEnum.Next)
      {
        // Next is enabled only on the first page, so this validates the old and new configuration
        // choices.
        ValidateAndUpadateData(footer.Dialog.PageBox.CurrentPage);
        if (!page.HasError())
        {
          footer.Dialog.PageBox.Select("SecondPage");
          footer.SetEnabled(FooterButtonEnum.Previous, true);
          footer.SetEnabled(FooterButtonEnum.Convert, true);
          footer.SetEnabled(FooterButtonEnum.Next, false);
        }
      }
      else if (e.Button == FooterButtonEnum.Previous)
      {
        footer.Dialog.PageBox.Select("FirstPage");
        footer.SetEnabled(FooterButtonEnum.Previous, false);
        footer.SetEnabled(FooterButtonEnum.Convert, false);
        footer.SetEnabled(FooterButtonEnum.Next, true);
      }
      else if (e.Button == FooterButtonEnum.Convert)
      {
        ValidateAndUpadateData(page);
        if (!page.HasError())
        {
          StartConvert();
        }
      }
    }

    /// <summary>
    /// Loads both XML configurations into separate new devices, then handles each selected file. A
    /// file is read into the old group, converted by every installed ISectionConvert plugin that
    /// lists this From/To pair, and written from the new group. If the output file exists the user
    /// is asked: Yes overwrites, No skips this file, Cancel stops the loop, and the completion
    /// message is shown in every case.
    /// </summary>
    private void StartConvert()
    {
      DeviceClass newConfigDevice = new DeviceClass()
                , oldConfigDevice = new DeviceClass();
      SectionManagerClass newConfigManager = newConfigDevice.SectionManager
                        , oldConfigManager = oldConfigDevice.SectionManager;
      CommonXmlReaderClass reader = new CommonXmlReaderClass();
      reader.LoadFromFile(newConfig, newConfigManager.ReadFromXml);
      reader.LoadFromFile(oldConfig, oldConfigManager.ReadFromXml);

      ISectionConvert convertPlugin;
      StringBuilder builder = new StringBuilder();
      bool exists = false;

      foreach (PathClass path in selectedDataList)
      {
        // The output name is the output directory, the input name up to its first '-', then "-",
        // the target id and Texts.CdHtmlExtension. For example "pump-3.html" with To = 7 gives the
        // output directory plus "pump-7" plus that extension.
        builder.Append(outputDirectory);
        // Files listed by GetDataList match "*-id.html", so their names contain the '-' used here.
        builder.Append(path.ReplaceFileName(path.FileName.Substring(0, path.FileName.IndexOf('-'))).FileNameWithoutExtension);
        builder.Append("-");
        builder.Append(convertion.To);
        builder.Append(Texts.CdHtmlExtension);
        PathClass fileName = builder.ToString();
        exists = FileUtilities.Exists(fileName);

        if (exists)
        {
          MessageResultEnum result = StandardWindows.ShowMessage(MessageIconEnum.Warning, Texts.CdFileAlreadyExists, string.Format(Texts.OverwriteFileText, fileName.FileName), MessageButtonsEnum.YesNoCancel);
          if (result == MessageResultEnum.Yes)
          {
            exists = false;
          }
          else if (result == MessageResultEnum.Cancel)
          {
            break;
          }
        }

        // When the user answers No, exists stays true and the file is neither read nor converted.
        if (!exists && HtmlReader.LoadFromFile(path, oldConfigManager, oldConfigManager.GetGroupById(convertion.From)))
        {
          foreach (PluginClass plugin in pluginManager.InstalledPlugins)
          {
            if (plugin.PluginType == typeof(ISectionConvert))
            {
              convertPlugin = (ISectionConvert)plugin.Instance;

              // Contains compares the whole From/To pair, so a plugin runs only for that exact
              // direction.
              if (convertPlugin.GetAvailableConvertions().Contains(convertion))
              {
                convertPlugin.Convert(oldConfigManager, newConfigManager, convertion);

                // The file is written once for each matching plugin, each time to the same name.
                HtmlWriter.SaveToFile(builder.ToString(), newConfigManager, newConfigManager.GetGroupById(convertion.To), Texts.CdDranerelConfig);
              }
            }
          }
        }
        // Reset so the next file builds its name from an empty builder and starts without an
        // existing-file flag.
        builder.Length = 0;
        exists = false;
      }

      StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.ConversionCompleted, Texts.ConversionCompleted, MessageButtonsEnum.Ok);
    }

    /// <summary>
    /// Builds the configuration page: for both the old and the new configuration, a disabled file
    /// box with a "..." link and a combo of group ids read from that file's name.
    /// </summary>
    private PageClass GetFirstPage()
    {
      PageClass page = new PageClass("FirstPage", "", 3);
      page.InsertHeadLabel("OldConfigLabel", Texts.CdOldConfigurations);
      page.Span(3);
      page.NextRow();

      page.InsertCaptionLabel("OldConfigDataLabel", Texts.CdFile + ":");
      page.InsertTextBox("OldConfigDataTextBox", "", 30);
      page.SetEnabled("OldConfigDataTextBox", false);
      page.AddTextChangedEvent(new PageEventHandler(DataDirectoryChanged));
      page.InsertLinkLabel("OldConfigDataLinkLabel", "...");
      page.AddClickEvent(new PageEventHandler(LinkClicked));
      page.NextRow();

      page.InsertCaptionLabel("OldConfigIdLabel", Texts.CdId + ":");
      // The list starts empty and is filled by DataDirectoryChanged once a file is chosen.
      page.InsertComboListBox<UInt16>("OldConfigIds", -1, 30, new List<UInt16>());
      page.Span(2);
      page.NextRow();

      page.InsertDivider("Divider", 30);
      page.Span(3);
      page.Fit();
      page.NextRow();

      //---------------- NEW -----------------

      page.InsertHeadLabel("NewConfigLabel", Texts.CdNewConfiguration);
      page.Span(3);
      page.NextRow();
      page.InsertCaptionLabel("NewConfigDataLabel", Texts.CdFile + ":");
      page.InsertTextBox("NewConfigDataTextBox", "", 30);
      page.AddTextChangedEvent(new PageEventHandler(DataDirectoryChanged));
      page.SetEnabled("NewConfigDataTextBox", false);
      page.InsertLinkLabel("NewConfigDataLinkLabel", "...");
      page.AddClickEvent(new PageEventHandler(LinkClicked));
      page.NextRow();
      page.InsertCaptionLabel("NewConfigIdLabel", Texts.CdId + ":");
      page.InsertComboListBox<UInt16>("NewConfigIds", -1, 30, new List<UInt16>());
      page.Span(2);

      return page;
    }

    /// <summary>
    /// Builds the file page: an input directory box whose change lists the matching files in a
    /// checked list box, and an output directory box with its own "..." link.
    /// </summary>
    private PageClass GetSecondPage()
    {
      PageClass page = new PageClass("SecondPage", "", 3);
      page.InsertHeadLabel("DataHeaderLabel", Texts.CdFiles);
      page.Span(3);
      page.NextRow();

      page.InsertCaptionLabel("InputDataDirectoryLabel", Texts.CdDirectory + ":");
      page.InsertTextBox("InputDataDirectoryTextBox", "", 30);
      page.AddTextChangedEvent(new PageEventHandler(DataDirectoryChanged));
      page.SetEnabled("InputDataDirectoryTextBox", false);
      page.InsertLinkLabel("InputDataDirectoryLinkLabel", "...");
      page.AddClickEvent(new PageEventHandler(LinkClicked));
      page.NextRow();

      page.InsertCaptionLabel("BlankLabel", string.Empty);
      page.InsertCheckedListBox<string>("DataCheckListBox", 30, 8, new List<string>());
      page.Span(2);
      page.NextRow();

      page.InsertDivider("InputDataDivider", 40);
      page.Span(3);
      page.Fit();
      page.NextRow();

      page.InsertCaptionLabel("OutputDirectoryLabel", Texts.CdDirectory + ":");
      page.InsertTextBox("OutputDirectoryTextBox", "", 30);
      page.SetEnabled("OutputDirectoryTextBox", false);
      page.InsertLinkLabel("OutputDirectoryLinkLabel", "...");
      page.AddClickEvent(new PageEventHandler(LinkClicked));
      return page;
    }

    /// <summary>
    /// Copies the controls of the given page into the fields and marks errors on that page; callers
    /// check page.HasError afterwards. On the first page both ids must be at least 1. On the second
    /// page an input directory, at least one checked file and an output directory are needed.
    /// </summary>
    private void ValidateAndUpadateData(PageClass page)
    {
      bool listsChanged = false;

      if (page.Name == "FirstPage")
      {
        ushort tmp = page.GetSelectedItem<ushort>("OldConfigIds");

        // A new From id means the files already listed on the second page may match the old id.
        if (tmp != convertion.From)
        {
          convertion.From = tmp;
          listsChanged = true;
        }

        convertion.To = page.GetSelectedItem<UInt16>("NewConfigIds");
        oldConfig = (PathClass)page.GetText("OldConfigDataTextBox");
        newConfig = (PathClass)page.GetText("NewConfigDataTextBox");

        if (convertion.From < 1)
        {
          page.SetError("OldConfigIds", Texts.CdSelectOfConfiguration, " " + Texts.CdSelectValidConfiguration);
        }
        else
        {
          page.ClearError("OldConfigIds");
        }

        if (convertion.To < 1)
        {
          page.SetError("NewConfigIds", Texts.CdSelectOfConfiguration, " " + Texts.CdSelectValidConfiguration);
        }
        else
        {
          page.ClearError("NewConfigIds");
        }

        if (page.HasError())
        {
          // do nothing
        }
        else if (listsChanged)
        {
          // The file list is rebuilt only when the second page already has an input directory;
          // otherwise DataDirectoryChanged fills it once one is chosen.
          PageClass page2 = dialog.PageBox["SecondPage"];
          PathClass directory = (PathClass)page2.GetText("InputDataDirectoryTextBox");

          if (!directory.IsEmpty)
          {
            page2.SetListItems<string>("DataCheckListBox", GetDataList(convertion.From, directory));
          }
        }
      }
      else if (page.Name == "SecondPage")
      {
        inputDirectory = (PathClass)page.GetText("InputDataDirectoryTextBox");
        // Cleared first so that going Previous and Next again does not keep files from an earlier
        // pass.
        selectedDataList.Clear();
        List<string> tmp = page.GetCheckedItems<string>("DataCheckListBox");
        for (int i = 0; i < tmp.Count; i++)
        {
          // The full path is the directory text and the file name joined as strings.
          selectedDataList.Add((PathClass)((string)inputDirectory + tmp[i]));
        }

        outputDirectory = (PathClass)page.GetText("OutputDirectoryTextBox");

        if (inputDirectory.IsEmpty)
        {
          page.SetError("InputDataDirectoryTextBox", Texts.CdFileDirectorySelection, " " + Texts.CdPleaseSelectValidDirectory);
        }
        else
        {
          page.ClearError("InputDataDirectoryTextBox");
        }

        if (selectedDataList.Count < 1)
        {
          page.SetError("DataCheckListBox", Texts.CdFileSelectionError, Texts.CdSelectOneOrMoreFiles);
        }
        else
        {
          page.ClearError("DataCheckListBox");
        }

        if (outputDirectory.IsEmpty)
        {
          page.SetError("OutputDirectoryTextBox", Texts.CdOutputDirectorySelection, " " + Texts.CdPleaseSelectValidOutputDirectory);
        }
        else
        {
          page.ClearError("OutputDirectoryTextBox");
        }
      }
    }

    /// <summary>
    /// Lists the names, without directory, of the files in dir that end in "-" plus the id and
    /// ".html". For example id 3 matches "pump-3.html" but not "pump-13.html".
    /// </summary>
    private List<string> GetDataList(ushort id, PathClass dir)
    {
      List<string> files = new List<string>();
      PathClass[] retVal;
      string searchPattern = "*-" + id.ToString() + ".html";
      DirectoryUtilities.GetFiles(dir, searchPattern, out retVal);

      foreach (PathClass path in retVal)
      {
        files.Add(path.FileName);
      }

      return files;
    }

    /// <summary>
    /// Refills the dependent list when a path box changes: a configuration file refills its id
    /// combo and selects the first entry, and the input directory refills the checked file list.
    /// </summary>
    private void DataDirectoryChanged(object sender, PageEventArgs e)
    {
      PageClass page = (PageClass)sender;
      PathClass path = (PathClass)page.GetText(e.Name);

      if (e.Name == "OldConfigDataTextBox")
      {
        page.SetListItems<UInt16>("OldConfigIds", GetIdsFormConfigFile(path));
        page.SetSelectedIndex("OldConfigIds", 0);
      }
      else if (e.Name == "NewConfigDataTextBox")
      {
        page.SetListItems<UInt16>("NewConfigIds", GetIdsFormConfigFile(path));
        page.SetSelectedIndex("NewConfigIds", 0);
      }
      else if (e.Name == "InputDataDirectoryTextBox")
      {
        // Uses the From id stored by the last Next, so the list shows only files of the chosen
        // source group.
        page.SetListItems<string>("DataCheckListBox", GetDataList(convertion.From, path));
      }
    }

    /// <summary>
    /// Reads the group ids from the part of the file name after the first '-'. For example
    /// "cfg-3-12.xml" gives "-3-12", which splits into "3" and "12", so the result is [3, 12]. A
    /// name with no '-' or starting with '-' gives an empty list, and parts that are not numbers or
    /// exceed 65535 are skipped.
    /// </summary>
    private List<UInt16> GetIdsFormConfigFile(PathClass configFile)
    {
      List<UInt16> ids = new List<UInt16>();
      char[] splitChar = { '-' };
      string name = configFile.FileNameWithoutExtension;
      int index = name.IndexOf('-');

      if (index > 0)
      {
        name = name.Substring(index);
        foreach (string s in name.Split(splitChar, StringSplitOptions.RemoveEmptyEntries))
        {
          ushort id;
          if (UInt16.TryParse(s, out id))
          {
            ids.Add(id);
          }
        }
      }

      return ids;
    }

    #endregion

    #region public methods

    /// <summary>
    /// Opens the ConverterDialog-Dialog.
    /// </summary>
    /// <param name="manager">The PluginManager that contains the plugins.</param>
    public static void Execute(PluginManagerClass manager)
    {
      // The constructor is private, so this is the only way to create the dialog, and it is built
      // before it is shown.
      ConverterDialog dialog = new ConverterDialog(manager);
      dialog.CreateDialog();
      dialog.dialog.ShowModal();
    }

    #endregion
  }

  #endregion
}

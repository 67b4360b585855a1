using MelriNo;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Io;
using System.Windows.Forms;


namespace MelriNo.Dranerel.Device.Service.Forms
{
  /// <summary>
  /// Container for table dialog
  /// </summary>
  public class DranerelTableDialogClass : DeviceDialogClass
  {
    PageClass page;
    TableManagerClass tableManager;
    DataGridView dataGridView;


    public DranerelTableDialogClass(string name, DeviceClass device) :
      base(name, device, true)
    {
      tableManager = device.TableManager;

      // Erzeugen den Dialogs

      BaseDialog.Header.Caption = Texts.DranerelTableCaption;

      BaseDialog.Form.Text = Texts.DranerelTableCaption;

      page = new PageClass("TablePage", "", 2);

      page.InsertCaptionLabel("", Texts.SelectTable);
      page.InsertComboListBox("SelectTableComboListBox", 0, 25, tableManager.TableList);
      page.InsertDivider("", 40);
      page.Stretch();

      page.InsertButton("ReceiveTableButton", Texts.Receive, 20);
      page.AddClickEvent(ReceiveTableButtonClick);

      page.InsertButton("TransmitTableButton", Texts.Send, 20);
      page.AddClickEvent(TransmitTableButtonClick);


      page.InsertButton("LoadTableButton", Texts.Open, 20);
      page.AddClickEvent(LoadTableButtonClick);

      page.InsertButton("SaveTableButton", Texts.Save, 20);
      page.AddClickEvent(SaveTableButtonClick);

      dataGridView = page.InsertDataGridView("TableDataGridView", 55, 20);
      page.AnchorVertical();
      page.Stretch();

      SetControls();

      BaseDialog.PageBox.Add(page);

    }


    protected override void OnTransmissionSuccess()
    {
      // The grid is rebuilt only after a receive. After a transmit it already holds what was sent.
      if (CurrentJob is MelriNo.Dranerel.Jobs.ReceiveCompleteTableJobClass)
      {
        RefreshTableDataGridView();
      }

      SetControls();
    }


    protected override void OnTransmissionError()
    {
    }


    void SetControls()
    {
      // -1 means no table is selected. These buttons are re-evaluated at construction and after
      // every successful transmission.
      page.SetEnabled("LoadTableButton", tableManager.CurrentSelectedTableIndex != -1);
      page.SetEnabled("SaveTableButton", tableManager.CurrentSelectedTableIndex != -1);
    }


    bool ValidateData()
    {
      bool valid = true;

      // All row errors are cleared first, so corrected rows lose old messages.
      for (int row = 0; row < tableManager.RowCount; row++)
      {
        // clear error in row
        dataGridView.Rows[row].ErrorText = "";
      }

      // Columns are outer and rows inner. The break only leaves the row loop, so each column
      // reports at most its first bad row. A later column's error on the same row overwrites the
      // earlier message.
      for (int cell = 0; cell < tableManager.ColCount; cell++)
      {
        for (int row = 0; row < tableManager.RowCount; row++)
        {
          // Empty or non-string cells give null here.
          string value = dataGridView.Rows[row].Cells[cell].Value as string;

          ResultClass checkResult = tableManager.ValidateValue(value, cell);

          if (!checkResult)
          {
            valid = false;
            dataGridView.Rows[row].ErrorText = checkResult.ErrorMessage;
            break;
          }
        }
      }

      return valid;
    }


    /// <summary>
    /// called while transmit button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void TransmitTableButtonClick(PageClass sender, PageEventArgs e)
    {
      // Values are copied into the table manager only when every cell is valid; otherwise nothing
      // is written or sent.
      if (ValidateData())
      {
        // checks ok - were we able to read the data AND validate it (validate UI data)
        for (int i = 0; i < tableManager.ColCount; i++)
        {
          for (int j = 0; j < tableManager.RowCount; j++)
          {
            // Arguments are column then row, the same order as GetStringValue.
            tableManager.SetStringValue(dataGridView.Rows[j].Cells[i].Value as string, i, j);
          }
        }

        Schedule(new MelriNo.Dranerel.Jobs.TransmitTableDataJobClass(Device),
          ProgressSequenceEnum.Silent);
      }
    }


    /// <summary>
    /// called while receive button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void ReceiveTableButtonClick(PageClass sender, PageEventArgs e)
    {
      // start table receive process for a firmware table
      Schedule(new MelriNo.Dranerel.Jobs.ReceiveCompleteTableJobClass(Device,
        (byte)page.GetSelectedIndex("SelectTableComboListBox")), ProgressSequenceEnum.Silent);
    }


    /// <summary>
    /// called while load button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void LoadTableButtonClick(PageClass sender, PageEventArgs e)
    {
      PathClass path = StandardWindows.PromptForSingleOpen(Texts.CvsExtension,
        Texts.CvsFilter);

      // A cancelled dialog gives an empty path and nothing happens.
      if (!PathClass.IsNullOrEmpty(path))
      {
        // The grid is rebuilt only on success; on failure it keeps its previous content.
        ResultClass result = tableManager.LoadDataFromFile(path);

        if (result)
        {
          RefreshTableDataGridView();
        }
        else
        {
          StandardWindows.ShowResultMessage(result);
        }
      }
    }


    /// <summary>
    /// called while save button click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public void SaveTableButtonClick(PageClass sender, PageEventArgs e)
    {
      PathClass path;
      ResultClass result = DirectoryUtilities.GetCurrentDirectory(out path);

      if (result)
      {
        // The current directory is the starting folder. If it cannot be read, no prompt is shown
        // and the error is reported below.
        path = StandardWindows.PromptForSave(path, Texts.CvsExtension, Texts.CvsFilter);

        if (!PathClass.IsNullOrEmpty(path))
        {
          result = tableManager.SaveDataToFile(path);
        }
      }

      // This covers both the directory lookup and the save. A cancelled prompt leaves the result
      // ok, so no message appears.
      if (!result)
      {
        StandardWindows.ShowResultMessage(result);
      }
    }


    /// <summary>
    /// refresh table data grid view
    /// </summary>
    void RefreshTableDataGridView()
    {
      // the rows go first: cleared with the columns while the current cell is in the new-row line, Mono's grid loses its new row
      dataGridView.Rows.Clear();
      dataGridView.Columns.Clear();

      dataGridView.AutoGenerateColumns = false;

      for (int i = 0; i < tableManager.ColCount; i++)
      {
        // Grid column i corresponds to table manager column i, which ValidateData and the transmit
        // handler rely on.
        dataGridView.Columns.Add(string.Format("Column{0}", i), tableManager.GetCaption(i));

        // make sorting for this column impossible
        dataGridView.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
      }

      // Adds RowCount empty rows at once; their values are filled in below.
      dataGridView.Rows.Add(tableManager.RowCount);

      for (int i = 0; i < tableManager.ColCount; i++)
      {
        for (int j = 0; j < tableManager.RowCount; j++)
        {
          dataGridView.Rows[j].Cells[i].Value = tableManager.GetStringValue(i, j);
        }
      }
    }
  }
}

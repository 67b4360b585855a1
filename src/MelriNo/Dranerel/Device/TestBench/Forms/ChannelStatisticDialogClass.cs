/*
 * Shows per-channel statistics in two picture boxes: an upper grid with one row per channel and
 * twelve statistic columns, and a lower, scrollable table of values and counts for the channel
 * whose grid row was clicked. The constructor builds the page, copies channel captions from the
 * test bench's input list into the statistic, and subscribes to statistic changes, footer clicks,
 * grid clicks, resizing and scrollbar changes. Each of these events ends in RefreshPage, which
 * repaints both boxes. The grid paint stores its row height in statisticRowHeight, and the click
 * handler divides by that value, so a click is only mapped correctly after the grid has been
 * painted once. The footer buttons copy the statistic as text, reset it, and start or stop a log
 * that is then saved to a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.TestBench.Forms
{
    public class ChannelStatisticDialogClass : DeviceDialogClass
    {
        PageClass page;
        IList<InputValueClass> channelList;
        ChannelStatisticDataClass statistic;
        /// <summary>
        /// Counted from 1 because grid row 0 is the header, so the value 1 selects the first
        /// channel.
        /// </summary>
        int selectedRow = 1;
        /// <summary>
        /// Written by StatisticPictureBoxPaintEvent and read by OnMouseClick to turn a click's Y
        /// position into a row.
        /// </summary>
        int statisticRowHeight;
        VScrollBar vScrollBar;

         /// <summary>
         /// Maps the generic application footer slots to named buttons, and FooterButtonClickEvent
         /// dispatches on these constants.
         /// </summary>
         private const FooterButtonEnum ClipboardButton = FooterButtonEnum.Application1;
         private const FooterButtonEnum ResetButton = FooterButtonEnum.Application2;
         private const FooterButtonEnum StartLogButton = FooterButtonEnum.Application3;
         private const FooterButtonEnum StopLogButton = FooterButtonEnum.Application4;

        public ChannelStatisticDialogClass(string name, DeviceClass device, ChannelStatisticDataClass statistic)
            : base(name, device, true)
        {
            this.statistic = statistic;

            BaseDialog.Header.Caption = Texts.ChannelStatistic;
            BaseDialog.Form.Text = Texts.ChannelStatistic;
            page = new PageClass("ChannelStatistic", Texts.ChannelStatistic, 1);

            channelList = this.Device.TestBenchManager.GetInputChannels();
            SetChannelName();

             // Height is one 25-pixel row per channel plus a header row plus 20 pixels; for
             // example, 3 channels give (3 + 1) * 25 + 20 = 120 pixels.
             PictureBox statisticPictureBox = page.InsertPictureBox("StatisticPictureBox",  620, ((statistic.ChannelDictionaryList.Count + 1) * 25) + 20);
             page.Stretch();
             page.AddPaintEvent(StatisticPictureBoxPaintEvent);

            page.InsertStretchedDivider();

            PictureBox statisticDiagramPictureBox = page.InsertPictureBox("StatisticDiagramPictureBox", 620, 250);
            page.Stretch();
            page.AnchorVertical();
            // The scrollbar sits inside the diagram box and stays hidden until the diagram paint
            // finds more value rows than fit.
            vScrollBar = new VScrollBar();
            vScrollBar.Dock = DockStyle.Right;
            vScrollBar.ValueChanged += new EventHandler(ScrollbarValueChanged);
            vScrollBar.Visible = false;
            statisticDiagramPictureBox.Controls.Add(vScrollBar);

            page.AddPaintEvent(StatisticDiagramPictureBoxPaintEvent);

            page.AddResizeEvent(OnResize);


            BaseDialog.PageBox.Add(page);

            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.CopyToClipboard, ClipboardButton);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Reset, ResetButton);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.StartLog, StartLogButton);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.StopLog, StopLogButton);
            // Stop starts disabled, and the two log buttons are then toggled so that only one of
            // them is enabled at a time.
            BaseDialog.Footer.SetEnabled(StopLogButton, false);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            BaseDialog.Footer.ButtonClick += FooterButtonClickEvent;

            statistic.StatisticChanged += StatisticChangeEvent;

            statisticPictureBox.MouseClick += OnMouseClick;
        }

        /// <summary>
        /// Copies captions into the statistic by index, so channelList needs an entry for every
        /// index in ChannelDictionaryList; when channelList is null the names are left unchanged.
        /// </summary>
        void SetChannelName()
        {
            if (channelList != null)
            {
                for (int i = 0; i < statistic.ChannelDictionaryList.Count; i++)
                {
                    statistic.SetChannelNames(i, channelList[i].Caption);
                }
            }
        }

        void ScrollbarValueChanged(object sender, EventArgs e)
        {
            RefreshPage();
        }

        void OnResize(PageClass sender, PageEventArgs e)
        {
            RefreshPage();
        }

        void OnMouseClick(object sender, MouseEventArgs e)
        {
            // Integer division picks the row; for example, with a row height of 30, Y = 75 gives
            // row 2, the second channel.
            int newrow = e.Y/statisticRowHeight;

            // Clicks on the header row or below the last channel keep the current selection, but
            // the page is still repainted.
            if ((newrow > 0) && (newrow <= statistic.ChannelDictionaryList.Count))
            {
                selectedRow = newrow;
            }

            RefreshPage();
        }
        void StatisticDiagramPictureBoxPaintEvent(PageClass sender, PagePaintEventArgs e)
        {
            //note: selected row is counted from 1 (0 is an invisible top row) but you need the selected (in listdictionary) row which starts with index 0
            //so the selectedRow in the listdictionary is selectedRow -1 
            int selectedRowIndex = selectedRow - 1;
            
            // Fixed layout with 40-pixel columns and 15-pixel rows; data rows also get a gap of
            // rowSpace (7 pixels) below them.
            int columnWidth = 40;
            int rowHeight = 15;
            int rowSpace = rowHeight / 2;

            RectangleStruct r = new RectangleStruct(0, 0, columnWidth, rowHeight);

            e.Canvas.ForeGroundColor = 0u;

            // The keys of the selected channel's dictionary are the distinct values seen, each
            // mapped to how often it occurred; sorting lists them in ascending order.
            List<int> list = new List<int>(statistic.ChannelDictionaryList[selectedRowIndex].Keys);
            list.Sort();

            // rows includes the header, so Maximum equals the number of distinct values.
            int rows = list.Count + 1;
            vScrollBar.Minimum = 0;
            vScrollBar.Maximum = rows-1;
            // For example, a 250-pixel canvas gives 250 / 22 + 1 = 12 visible rows and a
            // LargeChange of 10; the check avoids rewriting LargeChange when it has not changed.
            int numberOfVisibleRows = (int)((e.Canvas.Height / (rowHeight + rowSpace)) + 1);

            if(vScrollBar.LargeChange != numberOfVisibleRows - 2)
            {
                vScrollBar.LargeChange = numberOfVisibleRows-2;
            }
            
            // When the channel has no recorded values nothing is drawn, and the scrollbar
            // visibility is left as it was.
            if (list.Count > 0)
            {
              for (int row = 0; row < numberOfVisibleRows; row++)
                {
                    // The header row advances by rowHeight only, with no gap; its first two
                    // captions are right-aligned and the third, with the total entry count, is
                    // left-aligned.
                    if (row == 0)
                    {
                        for (int col = 0; col < 3; col++) //only three columns to output
                        {
                            string text = "";

                            switch (col)
                            {
                                case 0: //Value:
                                    text = Texts.Value;
                                    break;

                                case 1: //Amount
                                    text = Texts.Count;
                                    break;
                                case 2:
                                    text = string.Format("{0}  {1}: {2}",
                                        Texts.Amount,
                                        Texts.MeasurmentCount,
                                        statistic.EntryCount.Format());
                                    break;
                            }

                            // Right-aligns the text: x is the column's right edge minus the text
                            // width minus rowSpace of padding, and y centres the text vertically
                            // in the row.
                            int x = (int)(r.Left + r.Width - (e.Canvas.GetTextWidth(text) + rowSpace));
                            int y = (int)((r.Top + rowHeight / 2) - ((int)e.Canvas.GetTextHeight() / 2));

                            if (col == 2)
                            {
                                x = (int)r.Left;
                            }

                            e.Canvas.DrawText(x, y, text);

                            r.Left += columnWidth;
                        }

                        r.Left = 0;
                        r.Top += rowHeight;
                    }
                    else
                    {
                        // The scroll value offsets which value is shown; for example, with Value
                        // 5, screen row 1 shows list[5]. Rows past the end of the list draw
                        // nothing but still move r.Top down.
                        int rowIndex = row - 1 + vScrollBar.Value;
                        if (rowIndex < rows - 1)
                        {

                            for (int i = 0; i < 3; i++) //only three columns do be output
                            {
                                string text = "";

                                // Only columns 0 and 1 receive text; column 2 keeps an empty
                                // string and gets the bar instead.
                                switch (i)
                                {
                                    case 0: //Values
                                        text = list[rowIndex].Format();
                                        break;

                                    case 1: //amount
                                        text = statistic.ChannelDictionaryList[selectedRowIndex][list[rowIndex]].Format();
                                        break;

                                }

                                // With no entries at all, the count column is left blank and only
                                // the values are drawn.
                                if ((statistic.EntryCount != 0) || (i == 0) || (row == 0))
                                {
                                    int x = (int)(r.Left + r.Width - (e.Canvas.GetTextWidth(text) + rowSpace));
                                    int y = (int)((r.Top + rowHeight / 2) - ((int)e.Canvas.GetTextHeight() / 2));

                                    e.Canvas.DrawText(x, y, text);
                                }

                                if (i == 2) //we want a bar chart for the amount 
                                {
                                    // The bar runs from the third column's left edge to 21 pixels
                                    // short of the canvas's right edge.
                                    RectangleStruct barArea = new RectangleStruct(r.Left, r.Top, e.Canvas.Width - r.Left - 21, rowHeight);

                                    // The bar's length is the share of all entries; for example, 3
                                    // of 12 entries gives 0.25.
                                    float fraction = ((float)statistic.ChannelDictionaryList[selectedRowIndex][list[rowIndex]] / (float)statistic.EntryCount);
                                    e.Canvas.DrawValueBar(barArea, fraction);
                                }
                                r.Left += columnWidth;
                            }
                        }
                        // The scrollbar is shown only when LargeChange is below Maximum, meaning
                        // there are more values than about two fewer than the visible rows.
                        if (vScrollBar.LargeChange < vScrollBar.Maximum)
                        {
                            vScrollBar.Visible = true;
                        }
                        else
                        {
                            vScrollBar.Visible = false;
                        }

                        r.Left = 0;
                        r.Top += rowHeight + rowSpace;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the grid column by column, giving a header row plus one row per channel and twelve
        /// columns.
        /// </summary>
        void StatisticPictureBoxPaintEvent(PageClass sender, PagePaintEventArgs e)
        {

            // Columns are at least 50 pixels wide; a 620-pixel canvas gives 619 / 12 = 51. Rows
            // split the height evenly; for example, 120 pixels and 3 channels give 119 / 4 = 29.
            int columnWidth = Math.Max(50, (int)((e.Canvas.Width - 1) / 12));
            statisticRowHeight = (int)((e.Canvas.Height - 1) / (statistic.ChannelDictionaryList.Count + 1));

            // Text padding is one tenth of the row height.
            int rowSpace = statisticRowHeight / 10;

            RectangleStruct r = new RectangleStruct(0, 0, columnWidth, statisticRowHeight);

            e.Canvas.ForeGroundColor = 0u;

            for (int col = 0; col < 12; col++)
            {
                for (int row = 0; row <= statistic.ChannelDictionaryList.Count; row++)
                {
                    string text = "";

                    // The header row and the channel-name column get a fixed fill colour, and the
                    // selected channel's row is highlighted in the remaining columns.
                    if (row == 0 || col == 0)
                    {
                        e.Canvas.ForeGroundColor = 12237498u;
                        e.Canvas.Fill(r);
                        e.Canvas.ForeGroundColor = 0u;
                    }
                    else if (row == selectedRow)
                    {
                        e.Canvas.ForeGroundColor = 2003199u; // DodgerBlue
                        e.Canvas.Fill(r);
                        e.Canvas.ForeGroundColor = 0u;
                    }

                    e.Canvas.DrawRectangle(r);

                    // Until any entry is recorded, only the headers and the channel names are
                    // written.
                    if ((statistic.EntryCount != 0) || (col == 0) || (row == 0) )
                    {
                        text = GetTextToDraw(col, row);

                        int x = (int)(r.Left + r.Width - (e.Canvas.GetTextWidth(text) + rowSpace));
                        int y = (int)((r.Top + statisticRowHeight / 2) - ((int)e.Canvas.GetTextHeight() / 2));

                        e.Canvas.DrawText(x, y, text);
                    }
                    r.Top += statisticRowHeight;
                }
                // After each column, the top is reset to the first row and the rectangle moves one
                // column to the right.
                r.Top = 0;
                r.Left += columnWidth;
            }
        }
        void StatisticChangeEvent(object sender, EventArgs e)
        {
            RefreshPage();
        }

        /// <summary>
        /// The names passed here must match those given to InsertPictureBox in the constructor.
        /// </summary>
        void RefreshPage()
        {  
             page.Refresh("StatisticPictureBox");
             page.Refresh("StatisticDiagramPictureBox");
        }

        void FooterButtonClickEvent(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Close)
            {
                BaseDialog.Close();
            
            }
            else if (e.Button == ClipboardButton)
            {
                Clipboard.SetText(statistic.ToString());
            }
            else if (e.Button == ResetButton)
            {
                this.statistic.Reset();
                RefreshPage();
            }
            else if (e.Button == StartLogButton)
            {
                this.Device.TestBenchManager.StartLog();
                this.BaseDialog.Footer.SetEnabled(StartLogButton, false);
                this.BaseDialog.Footer.SetEnabled(StopLogButton, true);
            }
            else if (e.Button == StopLogButton)
            {
                // Logging is stopped before the save prompt. Cancelling the prompt skips the save,
                // but the buttons are still reset so a new log can be started.
                this.Device.TestBenchManager.StopLog();

                PathClass file = StandardWindows.PromptForSave((PathClass)@".\ChannelLog.txt", "txt", "txt-Datei (*.txt)|*.txt");
                if (PathClass.IsNullOrEmpty(file) == false)
                {
                    this.Device.TestBenchManager.SaveLog(file);
                }

                this.BaseDialog.Footer.SetEnabled(StartLogButton, true);
                this.BaseDialog.Footer.SetEnabled(StopLogButton, false);
            }
        }

        /// <summary>
        /// Row 0 takes its caption from the statistic's head text; any other row maps to channel
        /// index row - 1, and the column chooses the figure. A column outside 0 to 11 yields an
        /// empty string.
        /// </summary>
        private string GetTextToDraw(int col, int row)
        {
            string outText = "";

            if (row == 0)
            {
                outText = statistic.GetHeadText(col);
            }
            else
            {
                int rowToChannel = row-1;
                switch (col)
                {
                    case 0: //Channelnr 
                        outText = statistic.GetChannelName(rowToChannel);
                        break;

                    case 1: //Value
                        outText = statistic.GetCurrnetValue(rowToChannel).Format();
                        break;

                    case 2: //Min
                        outText = statistic.GetMinValue(rowToChannel).Format();
                        break;

                    case 3: //Max
                        outText = statistic.GetMaxValue(rowToChannel).Format();
                        break;

                    case 4: //Mean value
                        // The mean, the mean absolute deviation and the variance use Format(2),
                        // while the other figures use the plain Format().
                        outText = statistic.GetAverageValue(rowToChannel).Format(2);
                        break;

                    case 5: //Mode
                        outText = statistic.GetMostCommonValue(rowToChannel).Format();
                        break;

                    case 6: //Median
                        outText = statistic.GetMedian(rowToChannel).Format();
                        break;

                    case 7: //Quartile 1
                        outText = statistic.GetFirstQuartil(rowToChannel).Format();
                        break;
                    case 8: //Quartile 3
                        outText = statistic.GetThirdQuartil(rowToChannel).Format();
                        break;
                    case 9: //Range: Max - Min
                        outText = statistic.GetRange(rowToChannel).Format();
                        break;
                    case 10: //Mean absolute deviation
                        outText = statistic.GetMiddleAbsoluteDeviation(rowToChannel).Format(2);
                        break;

                    case 11: //standard variance
                        outText = statistic.GetStandardVariance(rowToChannel).Format(2);
                        break;
                } 
            }
            return outText;
        }
    }
}

/*
 * Draws an ITable as a grid on a PictureBox, with a dark header row and alternately shaded body
 * rows. The Value of the vertical scroll bar gives the first row shown, and the Value of the
 * horizontal one gives the first column. The constructor hooks resize, scroll and paint events.
 * Resize and scroll only invalidate the picture box; each paint builds a canvas, measures row
 * height and column widths once per data set, then redraws everything. SetData swaps the table and
 * resets that one-time measurement.
 */
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
  {
  public class FormsTableDrawerClass
    {
    private PictureBox pictureBox;
    private VScrollBar vScrollBar;
    private HScrollBar hScrollBar;

    /// <summary>
    /// Table being shown; when it is null, paints leave the picture box plain white and the scroll
    /// bars stay disabled.
    /// </summary>
    private ITable data;
    /// <summary>
    /// Pixel width of each column: the widest of its caption and all its cells, plus 16. It is
    /// filled on the first paint after SetData.
    /// </summary>
    private int[] columnWidths;

    private const int GapToRectangle = 3;
    private const int Padding = 7;

    private readonly Color HeaderBackgroundColor = Color.FromArgb(72, 80, 88);
    private readonly Color HeaderTextColor = Color.FromArgb(255, 255, 255);

    private readonly Color NormalBackgroundColor = Color.FromArgb(240, 240, 240);
    private readonly Color AlternateBackgroundColor = Color.FromArgb(255, 255, 255);
    private readonly Color NormalTextColor = Color.FromArgb(8, 16, 32);

    private readonly Color TableDividerColor = Color.FromArgb(189, 186, 189);

    private int rowHeight;

    private bool firstInitializeDone;
    
    public void SetData(ITable data)
      {
      this.data = data;
      // Makes Initialize measure again on the next paint. SetData does not invalidate by itself,
      // so the new table appears after Refresh, a resize or a scroll.
      firstInitializeDone = false;

      if (data != null)
        {
        vScrollBar.Minimum = 0;
        // Maximum is the row count. Paint later sets LargeChange to the visible row count, and
        // WinForms lets Value reach only Maximum − LargeChange + 1.
        vScrollBar.Maximum = data.RowCount;
        hScrollBar.Minimum = 0;
        hScrollBar.Maximum = data.ColumnCount;
        vScrollBar.Enabled = true;
        hScrollBar.Enabled = true;
        }
      else
        {
        vScrollBar.Enabled = false;
        hScrollBar.Enabled = false;
        }
      }
    public FormsTableDrawerClass(PictureBox pictureBox, VScrollBar vScrollBar, HScrollBar hScrollBar, ITable data)
      {
      this.pictureBox = pictureBox;
      this.vScrollBar = vScrollBar;
      this.hScrollBar = hScrollBar;

      // The scroll bar fields must be assigned before this call, because SetData writes to them.
      SetData(data);

      pictureBox.BackColor = Color.White;
      pictureBox.Resize += new EventHandler(ChangeHandler);
      pictureBox.Paint += new PaintEventHandler(PaintHandler);
      hScrollBar.Scroll += new ScrollEventHandler(ChangeHandler);
      vScrollBar.Scroll += new ScrollEventHandler(ChangeHandler);
      
      }

    public void Refresh()
      {
      pictureBox.Invalidate(true);
      }

    private void ChangeHandler(object sender, EventArgs e)
      {
      pictureBox.Invalidate(true);
      }
    
    private void PaintHandler(object sender, PaintEventArgs e)
      {
      CanvasClass canvas = new FormsCanvasClass(e.Graphics, new Font(FontFamily.GenericMonospace, 8), (sender as PictureBox).ClientSize);

      // Initialize must run first, because Paint reads rowHeight and columnWidths, which it fills.
      Initialize(canvas);
      Paint(canvas);
      }
    private void Initialize(CanvasClass canvas)
      {
      if (data != null)
        {
        if (!firstInitializeDone)
          {
          firstInitializeDone = true;
          // Example: a text height of 13 gives rows 19 pixels high, leaving the 3-pixel gap above
          // and below the text.
          rowHeight = (int)(canvas.GetTextHeight() + 6);
          columnWidths = new int[data.ColumnCount];
          for (int columnIndex = 0; columnIndex < data.ColumnCount; columnIndex++)
            {
            // Example: caption 40 pixels and widest cell 64 give 64 + 16 = 80. Every cell is
            // measured, so this paint costs rows × columns text measurements.
            columnWidths[columnIndex] = (int)canvas.GetTextWidth(data.GetCaption(columnIndex));
            for (int rowIndex = 0; rowIndex < data.RowCount; rowIndex++)
              {
              columnWidths[columnIndex] = Math.Max(columnWidths[columnIndex], (int)canvas.GetTextWidth(data.GetCell(rowIndex, columnIndex)));
              }
            columnWidths[columnIndex] += 16;

            }
          }
        }
      }

    private void Paint(CanvasClass canvas)
      {
      try
        {
        canvas.ForeGroundColor = (uint)Color.White.ToArgb();
        canvas.DrawFilledRectangle(0, 0, canvas.Width, canvas.Height);

        if (data != null)
          {
          // Counts the rows that fit fully below the top padding and the header; e.g. height 200
          // and row 19 give (200 − 7 − 19) / 19 = 9. The row loops use <=, so one more, partly cut
          // row is drawn.
          int canvasVisibleRowsNumber = (int)((canvas.Height - Padding - rowHeight) / rowHeight);
          bool showRestWidth = false;
          int visibleColumnCount = 1;

          #region calculate if rest of form is wide enough to show additional column (for empty space after last header cell)
          int rest = (int)canvas.Width - Padding;
          int columnIndex;
          // Counts columns that start before the right edge, beginning at the first column
          // whatever the horizontal scroll, and including a partly visible last one.
          for (columnIndex = 0; rest > 0 && columnIndex < data.ColumnCount; columnIndex++)
            {
            rest -= columnWidths[columnIndex];
            }
          // The filler appears only when every column fits and more than 10 pixels remain. E.g.
          // width 300 leaves 293; columns 80, 90 and 70 leave 53, so the filler is 48 wide after
          // the 5 below.
          showRestWidth = columnIndex == data.ColumnCount && rest > 10;
          rest -= 5;
          #endregion
          visibleColumnCount = Math.Max(visibleColumnCount, columnIndex);
          #region normalize horizontal scrollbar
          hScrollBar.Enabled = data.ColumnCount > visibleColumnCount;
          #endregion
          #region normalize vertical scrollbar
          // Ends equal to the visible row count, so a page step moves one screenful and the
          // largest Value still shows the last row.
          vScrollBar.LargeChange = (vScrollBar.LargeChange != canvasVisibleRowsNumber) ? canvasVisibleRowsNumber : vScrollBar.LargeChange;
          #endregion
          #region normalize advancing let
          hScrollBar.LargeChange = (hScrollBar.LargeChange != visibleColumnCount) ? visibleColumnCount : hScrollBar.LargeChange;
          #endregion

          string text;

          int offsetY = Padding;
          int offsetX = Padding;

          bool alternate = false;
          // Draws from column hScrollBar.Value onward, up to visibleColumnCount + 2 columns,
          // stopping at the last column. Each column is drawn as its header cell followed by its
          // body cells, top to bottom.
          for (int columnCounter = 0; columnCounter <= visibleColumnCount + 1 && columnCounter + hScrollBar.Value < data.ColumnCount; columnCounter++)
            {
            canvas.ForeGroundColor = (uint)this.HeaderBackgroundColor.ToArgb();
            canvas.DrawFilledRectangle(offsetX, offsetY, columnWidths[columnCounter + hScrollBar.Value], rowHeight);
            canvas.ForeGroundColor = (uint)this.TableDividerColor.ToArgb();
            canvas.DrawRectangle(offsetX, offsetY, columnWidths[columnCounter + hScrollBar.Value], rowHeight);
            canvas.ForeGroundColor = (uint)this.HeaderTextColor.ToArgb();
            text = data.GetCaption(columnCounter + hScrollBar.Value);
            canvas.TextAlignment = data.GetColumnAlignment(columnCounter + hScrollBar.Value);
            canvas.DrawText(offsetX + GapToRectangle, offsetY + GapToRectangle, columnWidths[columnCounter + hScrollBar.Value] - GapToRectangle * 2, rowHeight - GapToRectangle * 2, text);
            // Reset for each column so a given row gets the same shade in every column; the first
            // body row is white and the next light grey.
            alternate = false;
            offsetY += rowHeight;
            for (int rowCounter = 0; rowCounter <= canvasVisibleRowsNumber && rowCounter + vScrollBar.Value < data.RowCount; rowCounter++)
              {
              canvas.ForeGroundColor = (alternate ? (uint)this.NormalBackgroundColor.ToArgb() : (uint)this.AlternateBackgroundColor.ToArgb());
              canvas.DrawFilledRectangle(offsetX, offsetY, columnWidths[columnCounter + hScrollBar.Value], rowHeight);
              canvas.ForeGroundColor = (uint)this.TableDividerColor.ToArgb();
              canvas.DrawRectangle(offsetX, offsetY, columnWidths[columnCounter + hScrollBar.Value], rowHeight);
              canvas.ForeGroundColor = (uint)this.NormalTextColor.ToArgb();
              text = data.GetCell(rowCounter + vScrollBar.Value, columnCounter + hScrollBar.Value);
              canvas.DrawText(offsetX + GapToRectangle, offsetY + GapToRectangle, columnWidths[columnCounter + hScrollBar.Value] - GapToRectangle * 2, rowHeight - GapToRectangle * 2, text);
              offsetY += rowHeight;
              alternate = !alternate;
              }
            offsetX += columnWidths[columnCounter + hScrollBar.Value];
            offsetY = Padding;
            }
          // Filler column: an empty header cell and empty body cells spanning the width left after
          // the last column, starting at the top padding.
          if (showRestWidth)
            {
            canvas.ForeGroundColor = (uint)this.HeaderBackgroundColor.ToArgb();
            canvas.DrawFilledRectangle(offsetX, offsetY, rest, rowHeight);
            canvas.ForeGroundColor = (uint)this.TableDividerColor.ToArgb();
            canvas.DrawRectangle(offsetX, offsetY, rest, rowHeight);
            alternate = false;
            offsetY += rowHeight;
            for (int rowCounter = 0; rowCounter <= canvasVisibleRowsNumber && rowCounter + vScrollBar.Value < data.RowCount; rowCounter++)
              {
              canvas.ForeGroundColor = (alternate ? (uint)this.NormalBackgroundColor.ToArgb() : (uint)this.AlternateBackgroundColor.ToArgb());
              canvas.DrawFilledRectangle(offsetX, offsetY, rest, rowHeight);
              canvas.ForeGroundColor = (uint)this.TableDividerColor.ToArgb();
              canvas.DrawRectangle(offsetX, offsetY, rest, rowHeight);
              canvas.ForeGroundColor = (uint)this.NormalTextColor.ToArgb();
              offsetY += rowHeight;
              alternate = !alternate;
              }
            }
          }
        }
      catch (Exception e)
        {
        // An exception during drawing is written to the console instead of leaving the Paint
        // handler.
        System.Console.WriteLine(e.StackTrace);
        }
      }
    }
  }

/*
 * Arranges child controls in a grid of ColumnCount columns, filled row by row. AddControl stamps
 * each control's layout data with the current cell and advances a cursor, wrapping to a new row at
 * the end of a row. Column left edges come from the widest control ending at each column, and row
 * tops come from the tallest control in each row, with a font-derived gap between them.
 * SetGroupWidths gives controls that share a width group the largest width found in the whole
 * nested tree, and SetPanelSizes sizes nested panels innermost first. Fix then places, stretches
 * and anchors controls from their current sizes, and ends the layout suspension begun in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelriNo.Forms
{
   public class LayoutPanelClass : Panel
   {
      public LayoutPanelClass()
      {
         // Gap between cells is half the font height plus one, e.g. 7 for a 13-pixel font.
         spacing = this.Font.Height / 2 + 1;
         columnCount = 1;
         // Layout stays suspended until Fix calls ResumeLayout.
         this.SuspendLayout();
      }

      public int RowCount
      {
         get { return rowCount; }
      }

      public int ColumnCount
      {
         get { return columnCount; }
         set
         {
            if (value <= 0)
               throw new ArgumentOutOfRangeException("value", "value is <= 0");
            columnCount = value;
         }
      }

      public int CurrentColumn
      {
         get { return currentColumn; }
      }

      public int CurrentRow
      {
         get { return currentRow; }
      }

      public int RemainingColumns
      {
         // Counted from the cursor: with 3 columns and currentColumn 1 this is 2, while at column
         // 0 it is 0.
         get { return currentColumn <= 0 ? 0 : columnCount - currentColumn; }
      }

      internal void NextRow()
      {
         currentColumn = 0;
         ++currentRow;
      }

      /// <summary>
      /// Moves the cursor right without placing a control, wrapping to the next row when the end is
      /// reached. For example, with 3 columns at column 1, Skip(2) lands on column 0 of the next
      /// row. rowCount is not changed here.
      /// </summary>
      internal void Skip(int columns)
      {
         if (columns < 0)
            throw new ArgumentOutOfRangeException("columns", "value < 0");
         if (columns > RemainingColumns)
            throw new ArgumentOutOfRangeException("columns", "value > remaining columns");
         currentColumn += columns;
         if (currentColumn >= columnCount)
         {
            currentColumn = 0;
            ++currentRow;
         }
      }

      internal void SetPanelSizes()
      {
         // Nested panels are sized first so their final Width and Height feed this panel's column
         // and row measurements.
         foreach (Control control in this.Controls)
         {
            LayoutPanelClass panel = control as LayoutPanelClass;
            if (panel != null)
               panel.SetPanelSizes();
         }
         int[] left = CalculateLeftPositions();
         int[] top = CalculateTopPositions();

         // The last entries of the position arrays hold the total extent, without a trailing gap.
         this.Width = left[columnCount];
         this.Height = top[rowCount];
      }

      internal void SetGroupWidths()
      {
         // Two passes over the whole nested tree: first collect the largest width per group name,
         // then assign it to every member of that group.
         Dictionary<string, int> dictionary = new Dictionary<string, int>();
         CalculateGroupWidth(dictionary);
         SetWidthByNumber(dictionary);
      }

      /// <summary>
      /// Controls with a null or empty WidthGroup are ignored, and nested panels themselves never
      /// join a group; only their children are examined.
      /// </summary>
      private void CalculateGroupWidth(Dictionary<string, int> dictionary)
      {
         foreach (Control control in this.Controls)
         {
            LayoutPanelClass panel = control as LayoutPanelClass;
            if (panel != null)
            {
               panel.CalculateGroupWidth(dictionary);
            }
            else
            {
               string widthGroup = control.GetLayoutData().WidthGroup;
               if (!string.IsNullOrEmpty(widthGroup))
               {
                  int width = control.Width;
                  if (dictionary.ContainsKey(widthGroup))
                  {
                     if (dictionary[widthGroup] < width)
                        dictionary[widthGroup] = width;
                  }
                  else
                  {
                     dictionary[widthGroup] = width;
                  }
               }
            }
         }
      }

      /// <summary>
      /// The indexer throws KeyNotFoundException for a group missing from the dictionary. A
      /// dictionary filled by CalculateGroupWidth over the same tree, as in SetGroupWidths, holds
      /// every key needed.
      /// </summary>
      internal void SetWidthByNumber(Dictionary<string, int> dictionary)
      {
         foreach (Control control in this.Controls)
         {
            LayoutPanelClass panel = control as LayoutPanelClass;
            if (panel != null)
            {
               panel.SetWidthByNumber(dictionary);
            }
            else
            {
               if (!string.IsNullOrEmpty(control.GetLayoutData().WidthGroup))
                  control.Width = dictionary[control.GetLayoutData().WidthGroup];
            }
         }
      }

      /// <summary>
      /// Positions are computed from the present control sizes, and controls are handled in
      /// Controls order, which the anchoring below depends on.
      /// </summary>
      internal void Fix()
      {
         int[] left = CalculateLeftPositions();
         int[] top = CalculateTopPositions();
         // int.MaxValue means no row counts as below a vertically anchored one until one is seen;
         // -1 matches no row.
         int verticalAnchorRowNumber = int.MaxValue;
         int horizontalAnchorRowNumber = -1;

         foreach (Control control in this.Controls)
         {
            LayoutDataClass data = control.GetLayoutData();
            control.Left = left[data.Column];
            if (data.HorizontalFitted)
            {
               // Index of the edge just past the spanned columns. For example, Column 1 with
               // ColumnExtension 1 gives 3, so the width covers columns 1 and 2.
               int rightColumn = data.Column + 1 + data.ColumnExtension;
               control.Width = left[rightColumn] - left[data.Column];
               // The gap is taken off only while rightColumn is below columnCount - 1; for
               // instance, with 3 columns, Column 0 with no extension gives rightColumn 1 and
               // loses it.
               if (rightColumn < columnCount - 1)
                  control.Width -= spacing;
            }
            data.LayoutedWidth = control.Width;

            control.Top = top[data.Row];
            if (data.VerticalFitted)
            {
               control.Height = top[data.Row + 1] - top[data.Row];
               // top[rowCount] already lacks the trailing gap, so only rows above the last lose
               // it.
               if (data.Row < rowCount - 1)
                  control.Height -= spacing;
            }
            data.LayoutedHeight = control.Height;
            // Dock is cleared so the explicit bounds and anchors set here take effect.
            control.Dock = DockStyle.None;
            // A horizontally anchored control stretches with the panel; later controls in the same
            // row are then right-anchored so they move with its growing edge.
            if (data.HorizontalAnchored)
            {
               control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
               horizontalAnchorRowNumber = data.Row;
            }
            else
            {
               if (horizontalAnchorRowNumber == data.Row)
                  control.Anchor = AnchorStyles.Right;
               else
                  control.Anchor = AnchorStyles.Left;
            }
            // Once a control is vertically anchored, controls in later rows anchor to the bottom
            // and follow height changes, while earlier rows stay top-anchored.
            if (data.VerticalAnchored)
            {
               control.Anchor |= AnchorStyles.Top | AnchorStyles.Bottom;
               verticalAnchorRowNumber = data.Row;
            }
            else
            {
               if (data.Row > verticalAnchorRowNumber)
                  control.Anchor |= AnchorStyles.Bottom;
               else
                  control.Anchor |= AnchorStyles.Top;
            }
         }
         // Nested panels are fixed after their own bounds have been set above.
         foreach(Control control in this.Controls)
         {
            LayoutPanelClass panel = control as LayoutPanelClass;
            if (panel != null)
               panel.Fix();
         }
         this.ResumeLayout();
      }

      /// <summary>
      /// positions[c] is the left edge of column c, and positions[columnCount] is the total width.
      /// Each edge is at least the previous edge plus spacing, and it is pushed right by any
      /// control ending at that column: that control's start edge plus its width plus spacing. For
      /// example, with spacing 7, a 100-wide control in column 0 sets positions[1] to 107, and an
      /// empty column 1 then gives positions[2] = 114.
      /// </summary>
      private int[] CalculateLeftPositions()
      {
         int[] positions = new int[columnCount + 1];

         positions[0] = 0;
         for (int column = 1; column < columnCount + 1; column++)
         {
            positions[column] = positions[column - 1] + spacing;
            foreach (Control control in this.Controls)
            {
               LayoutDataClass data = control.GetLayoutData();
               if (data.Column + 1 + data.ColumnExtension == column)
               {
                  int left = positions[data.Column] + control.Width + spacing;
                  if (left > positions[column])
                     positions[column] = left;
               }
            }
         }
         // Drops the gap after the last column.
         if (columnCount > 0)
            positions[columnCount] -= spacing;

         return positions;
      }

      /// <summary>
      /// The array first holds the tallest control per row, then is rewritten in place to row tops.
      /// Rows of height zero add no gap; for example, heights 20, 0, 30 with spacing 7 give tops 0,
      /// 27, 27 and a total of 57.
      /// </summary>
      private int[] CalculateTopPositions()
      {
         int[] positions = new int[rowCount + 1];

         foreach (Control control in this.Controls)
         {
            LayoutDataClass data = control.GetLayoutData();
            int height = control.Height;
            if (height > positions[data.Row])
               positions[data.Row] = height;
         }
         int position = 0;
         for (int row = 0; row < rowCount; row++)
         {
            int height = positions[row];
            positions[row] = position;
            if (height > 0)
               position += height + spacing;
         }
         // With no row height at all, the total stays 0.
         if (position > 0)
            positions[rowCount] = position - spacing;
         return positions;
      }

      internal void AddControl(Control control)
      {
         if (control == null)
            throw new ArgumentNullException("control");
         // Saves the cursor state before this add, for RestorePositionsBeforeAdd; that method does
         // not remove the control from Controls.
         savedRowCount = rowCount;
         savedCurrentColumn = currentColumn;
         savedCurrentRow = currentRow;
         this.Controls.Add(control);
         // AutoSize is turned off so the widths and heights assigned by the layout stick.
         control.AutoSize = false;
         LayoutDataClass newData = control.GetLayoutData();
         newData.Row = currentRow;
         newData.Column = currentColumn;
         ++currentColumn;
         // A row counts as soon as it holds one control.
         rowCount = currentRow + 1;
         if (currentColumn >= columnCount)
         {
            currentColumn = 0;
            ++currentRow;
         }
      }

      /// <summary>
      /// Restores the row count and cursor saved by the most recent AddControl; each add overwrites
      /// the earlier save.
      /// </summary>
      internal void RestorePositionsBeforeAdd()
      {
         this.rowCount = savedRowCount;
         this.currentColumn = savedCurrentColumn;
         this.currentRow = savedCurrentRow;
      }

      private int spacing;
      private int rowCount;
      private int columnCount;
      private int currentColumn;
      private int currentRow;
      private int savedRowCount;
      private int savedCurrentColumn;
      private int savedCurrentRow;
   }
}

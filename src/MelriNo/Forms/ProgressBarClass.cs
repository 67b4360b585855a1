/*
 * A control that paints a horizontal bar filled to the fraction Progress of its width in
 * ForeColor, with the rest in BackColor. With HasFrame, the bar is one font height tall, centred
 * vertically, inside a 1-pixel ControlDark border; without it, the fill covers the whole control.
 * Both setters repaint only when the value changes, and ResizeRedraw repaints on every resize.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
  {
  public class ProgressBarClass : Control
    {
    //----------------------------------------------------------------------------------------------------
    
    #region Constructors

    public ProgressBarClass()
      {
      this.Height = Font.Height;
      this.Width = this.Height;
      this.TabStop = false;
      this.hasFrame = true;
      SetStyle(ControlStyles.ResizeRedraw, true);
      }

    #endregion
    #region properties

    public double Progress
      {
      get { return this.progress; }
      set
        {
        if (this.progress != value)
          {
          this.progress = value;
          Invalidate();
          }
        }
      }
    public bool HasFrame
      {
      get { return this.hasFrame; }
      set
        {
        if (this.hasFrame != value)
          {
          this.hasFrame = value;
          Invalidate();
          }
        }
      }
    #endregion
    #region overridden

    protected override void OnPaint(PaintEventArgs e)
      {
      int h = Font.Height;
      // Top of the framed strip, so that the strip sits centred; it becomes 0 when the control is
      // shorter than the font.
      int v = (Height - h) / 2;
      if (v < 0)
        {
        v = 0;
        }
      Graphics g = e.Graphics;
      if (this.hasFrame)
        {
        // The fill spans the inner width; e.g. Width 102 and Progress 0.5 give 50 pixels, and
        // values above 1 are capped at 100.
        int w = (int)((Width - 2) * this.progress);
        if (w > Width - 2)
          {
          w = Width - 2;
          }
        g.DrawRectangle(new Pen(SystemColors.ControlDark), 0, v, Width - 1, h - 1);
        g.FillRectangle(new SolidBrush(ForeColor), 1, v + 1, w, h - 2);
        if (w < Width - 2)
          {
          g.FillRectangle(new SolidBrush(BackColor), w + 1, v + 1, Width - w - 2, h - 2);
          }
        }
      else
        {
        int w = (int)(Width * this.progress);
        if (w > Width)
          {
          w = Width;
          }
        g.FillRectangle(new SolidBrush(ForeColor), 0, 0, w, Height);
        if (w < Width)
          {
          g.FillRectangle(new SolidBrush(BackColor), w, 0, Width - w, Height);
          }
        }
      }
    #endregion
    #region fields

    private double progress;
    private bool hasFrame;
    #endregion
    }
  }

/*
 * Draws a square indicator one font height in size, vertically centered, filled with ForeColor
 * when On and BackColor otherwise, inside a ControlDark border; changing On repaints it. A color
 * table maps LedColorEnum values to colors by their integer value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
   public class LedClass : Control
   {
      public LedClass()
      {
         Height = this.Font.Height;
         Width = Height;
         TabStop = false;
      }

      protected override void OnPaint(PaintEventArgs e)
      {
         int height = this.Font.Height;
         // Centers the font-height square in the control, clamped to the top edge when the control
         // is shorter.
         int top = (Height - height) / 2;

         if (top < 0)
            top = 0;
         Graphics graphics = e.Graphics;
         if (Height > 0)
         {
            Color c;
            if (on)
               c = this.ForeColor;
            else
               c = this.BackColor;
            graphics.FillRectangle(new SolidBrush(c), 1, top + 1, height - 2, height - 2);
            graphics.DrawRectangle(new Pen(SystemColors.ControlDark), 0, top, height - 1, height - 1);
         }
      }

      public bool On
      {
         get { return on; }
         set
         {
            if (on != value)
            {
               on = value;
               this.Invalidate();
            }
         }
      }

      private bool on;
   }

   public static class LedColorExtension
   {
      public static Color GetColor(this LedColorEnum ledColor)
      {
         // An enum value whose integer lies outside 0 to 4 throws IndexOutOfRangeException.
         return ColorTable[(int)ledColor];
      }

      static Color[] ColorTable = new Color[]{Color.Chartreuse, Color.Tomato, Color.Gold, Color.DeepSkyBlue, Color.White};
   }
}

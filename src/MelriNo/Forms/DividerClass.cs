using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
	/// <summary>
	/// A line in its BackColor, or an etched line, for visual grouping.
	/// </summary>
	public class DividerClass : Control
	{
		private bool asBevel;

		public DividerClass()
		{
			TabStop = false;
			// Repaint on resize so the etched line follows the new width.
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		/// <summary>
		/// gets or sets whether the line is drawn etched
		/// </summary>
		public bool AsBevel
		{
			get { return asBevel; }
			set
			{
				asBevel = value;
				Invalidate();
			}
		}

		protected override Size DefaultSize
		{
			get { return new Size(10, 2); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (asBevel)
			{
				// Without AsBevel nothing extra is drawn, and the line is the BackColor filling
				// the 2 pixel high default size.
				ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Etched, Border3DSide.Top);
			}
		}
	}
}

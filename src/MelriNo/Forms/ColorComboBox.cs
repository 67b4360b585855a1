/*
 * Shows a fixed list of colors as owner-drawn items, each a filled swatch with its name or hex
 * value. SelectedColor matches colors by ARGB value and appends any color it does not find.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
	/// <summary>
	/// A drop-down list of colors, each shown with a swatch.
	/// </summary>
	public class ColorComboBox : ComboBox
	{
		public ColorComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			DrawMode = DrawMode.OwnerDrawFixed;
			foreach (Color color in new Color[] { Color.Black, Color.White, Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta, Color.Gray })
			{
				Items.Add(color);
			}
		}

		/// <summary>
		/// gets or sets the selected color; a color not in the list is added
		/// </summary>
		public Color SelectedColor
		{
			get { return SelectedItem is Color ? (Color)SelectedItem : Color.Empty; }
			set
			{
				foreach (Color color in Items)
				{
					// Matching by ARGB value lets Color.FromArgb(255, 0, 0) select the listed
					// Color.Red instead of adding a duplicate.
					if (color.ToArgb() == value.ToArgb())
					{
						SelectedItem = color;
						return;
					}
				}
				SelectedIndex = Items.Add(value);
			}
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			e.DrawBackground();
			if (e.Index >= 0)
			{
				Color color = (Color)Items[e.Index];
				Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 2 * e.Bounds.Height, e.Bounds.Height - 4);
				using (SolidBrush brush = new SolidBrush(color))
				{
					e.Graphics.FillRectangle(brush, swatch);
				}
				e.Graphics.DrawRectangle(SystemPens.WindowText, swatch);
				// Unnamed colors show the low 24 bits as six hex digits, dropping alpha; for
				// example, ARGB 0x80FF8000 shows FF8000.
				TextRenderer.DrawText(e.Graphics, color.IsNamedColor ? color.Name : (color.ToArgb() & 0xFFFFFF).ToString("X6"), e.Font,
					new Point(swatch.Right + 4, e.Bounds.Top), e.ForeColor);
			}
			e.DrawFocusRectangle();
		}
	}
}

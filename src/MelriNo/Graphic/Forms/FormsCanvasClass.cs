/*
 * Implements the canvas on a GDI+ Graphics by keeping the current font, brushes, pen and
 * StringFormat in fields. Each setter replaces one of them, and every later draw call uses it
 * until the next change. Colors go in and come out as 0xRRGGBB and are made opaque for GDI+. The
 * constructor starts with a white background, a black foreground and Right|Top alignment, and it
 * remembers the size of the given font for SetDefaultFontSize.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MelriNo.Graphic.Forms
{
	/// <summary>
	/// Canvas that draws with GDI+ onto a <see cref="Graphics"/>.
	/// </summary>
	public sealed class FormsCanvasClass : CanvasClass
	{
		private Graphics graphics;
		private Font font;
		private float defaultFontSize;
		private SolidBrush backgroundBrush;
		private SolidBrush foregroundBrush;
		private Pen foregroundPen;
		private AlignmentEnum textAlignment;
		private StringFormat stringFormat;

		public FormsCanvasClass(Graphics graphics, Font font, Size size)
		{
			this.graphics = graphics;
			this.font = font;
			defaultFontSize = font.Size;
			Width = size.Width;
			Height = size.Height;
			SetBackgroundColor(0xffffff);
			SetForegroundColor(0x000000);
			SetTextAlignment(AlignmentEnum.Right | AlignmentEnum.Top);
		}

		public override void SetDefaultFontSize()
		{
			SetFontSize(defaultFontSize);
		}

		public override void SetFontSize(float size)
		{
			// A new font is built only when the size differs, and it keeps the current family and
			// style.
			if (font.Size != size)
			{
				font = new Font(font.FontFamily, size, font.Style);
			}
		}

		public override void SetBoldFont()
		{
			font = new Font(font, FontStyle.Bold);
		}

		public override void SetRegularFont()
		{
			font = new Font(font, FontStyle.Regular);
		}

		protected override void SetBackgroundColor(uint value)
		{
			// OR with 0xff000000 adds full alpha, e.g. 0x336699 becomes 0xFF336699, so the brush
			// is never transparent.
			backgroundBrush = new SolidBrush(Color.FromArgb((int)(value | 0xff000000)));
		}

		protected override uint GetBackgroundColor()
		{
			// Masking with 0xffffff drops the alpha again, so the getter returns the 0xRRGGBB
			// value that was set.
			return (uint)backgroundBrush.Color.ToArgb() & 0xffffff;
		}

		protected override void SetForegroundColor(uint value)
		{
			foregroundBrush = new SolidBrush(Color.FromArgb((int)(value | 0xff000000)));
			// The pen is rebuilt from the brush color, so lines and fills share one color.
			foregroundPen = new Pen(foregroundBrush.Color, 1);
		}

		protected override uint GetForegroundColor()
		{
			return (uint)foregroundBrush.Color.ToArgb() & 0xffffff;
		}

		protected override void SetTextAlignment(AlignmentEnum value)
		{
			textAlignment = value;
			stringFormat = new StringFormat();
			// Masking with HorizontalCenter (Left|Right) keeps only the horizontal bits. Right|Top
			// gives Right, hence Far, and the vertical mask gives Top, hence Near.
			stringFormat.Alignment = ToStringAlignment(value & AlignmentEnum.HorizontalCenter, AlignmentEnum.Left, AlignmentEnum.Right);
			stringFormat.LineAlignment = ToStringAlignment(value & AlignmentEnum.VerticalCenter, AlignmentEnum.Top, AlignmentEnum.Bottom);
		}

		private static StringAlignment ToStringAlignment(AlignmentEnum value, AlignmentEnum near, AlignmentEnum far)
		{
			// Any value other than exactly near or far, with both bits or neither set, yields
			// Center.
			return value == near ? StringAlignment.Near : value == far ? StringAlignment.Far : StringAlignment.Center;
		}

		protected override AlignmentEnum GetTextAlignment()
		{
			return textAlignment;
		}

		public override float GetTextWidth(string text)
		{
			return graphics.MeasureString(text, font).Width;
		}

		public override float GetTextHeight()
		{
			// Adds one unit to the font's line height.
			return font.GetHeight(graphics) + 1;
		}

		public override float GetTextHeight(string text)
		{
			return graphics.MeasureString(text, font).Height;
		}

		public override void Clear(float left, float top, float width, float height)
		{
			graphics.FillRectangle(backgroundBrush, left, top, width, height);
		}

		public override void Fill(float left, float top, float width, float height)
		{
			graphics.FillRectangle(foregroundBrush, left, top, width, height);
		}

		public override void DrawText(float x, float y, string text)
		{
			StringFormat format = new StringFormat(stringFormat);
			// A copy with near and far swapped leaves the shared format intact for rectangles.
			// Right becomes Near, so the text starts at the point, and Left becomes Far, so the
			// text ends there.
			format.Alignment = ToStringAlignment(textAlignment & AlignmentEnum.HorizontalCenter, AlignmentEnum.Right, AlignmentEnum.Left);
			graphics.DrawString(text, font, foregroundBrush, x, y, format);
		}

		public override void DrawText(float left, float top, float width, float height, string text)
		{
			graphics.DrawString(text, font, foregroundBrush, new RectangleF(left, top, width, height), stringFormat);
		}

		public override void DrawVerticalText(float x, float y, string text)
		{
			GraphicsState state = graphics.Save();
			SizeF size = graphics.MeasureString(text, font);
			// Moving the origin down by the text's width and turning by 270 degrees makes the text
			// run upward, from y plus its width to y.
			graphics.TranslateTransform(x, y + size.Width);
			graphics.RotateTransform(270.0f);
			graphics.DrawString(text, font, foregroundBrush, new RectangleF(0, 0, size.Width, size.Height), stringFormat);
			// Restoring the saved state undoes the transform for later draws.
			graphics.Restore(state);
		}

		public override void DrawLine(float x1, float y1, float x2, float y2)
		{
			graphics.DrawLine(foregroundPen, x1, y1, x2, y2);
		}

		public override void DrawDashedLine(float x1, float y1, float x2, float y2)
		{
			// The pen is shared, so its dash style is set back to Solid afterwards; otherwise
			// every later line would also be dashed.
			foregroundPen.DashStyle = DashStyle.Dash;
			graphics.DrawLine(foregroundPen, x1, y1, x2, y2);
			foregroundPen.DashStyle = DashStyle.Solid;
		}

		public override void DrawRectangle(float left, float top, float width, float height)
		{
			graphics.DrawRectangle(foregroundPen, left, top, width, height);
		}

		public override void DrawFilledRectangle(float left, float top, float width, float height)
		{
			// Filling first and then outlining gives the filled area the pen-drawn edge.
			graphics.FillRectangle(foregroundBrush, left, top, width, height);
			graphics.DrawRectangle(foregroundPen, left, top, width, height);
		}

		public override void DrawEllipse(float left, float top, float width, float height)
		{
			graphics.DrawEllipse(foregroundPen, left, top, width, height);
		}

		public override void FillPolygon(PointStruct[] points)
		{
			PointF[] polygon = new PointF[points.Length];
			for (int i = 0; i < points.Length; i++)
			{
				polygon[i] = new PointF(points[i].X, points[i].Y);
			}
			graphics.FillPolygon(foregroundBrush, polygon);
		}
	}
}

// Stand-in for the commercial ComponentPro.Pdf library (not served by any package registry): see PdfDocument.cs.
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
	/// <summary>
	/// Draws onto a page, in points from its top left corner.
	/// </summary>
	public class PdfGraphics
	{
		private readonly PdfSharp.Pdf.PdfPage page;

		private readonly Stack<XGraphicsState> states = new Stack<XGraphicsState>();

		private XGraphics graphics;

		internal PdfGraphics(PdfSharp.Pdf.PdfPage page)
		{
			this.page = page;
		}

		private XGraphics Graphics
		{
			get { return graphics ?? (graphics = XGraphics.FromPdfPage(page)); }
		}

		internal void Close()
		{
			if (graphics != null)
			{
				graphics.Dispose();
			}
		}

		public void DrawRectangle(PdfBrush brush, float x, float y, float width, float height)
		{
			Graphics.DrawRectangle(brush.Brush, x, y, width, height);
		}

		public void DrawRectangle(PdfPen pen, float x, float y, float width, float height)
		{
			Graphics.DrawRectangle(pen.Pen, x, y, width, height);
		}

		public void DrawRectangle(PdfPen pen, PdfBrush brush, float x, float y, float width, float height)
		{
			Graphics.DrawRectangle(pen.Pen, brush.Brush, x, y, width, height);
		}

		/// <summary>
		/// Draws a text at a point: right-aligned right of it, left-aligned left of it, as the format says.
		/// </summary>
		public void DrawString(string text, PdfFont font, PdfBrush brush, float x, float y, PdfStringFormat format)
		{
			Graphics.DrawString(text, font.Font, brush.Brush, x, y, format.AtPoint);
		}

		/// <summary>
		/// Draws a text aligned in a rectangle as the format says.
		/// </summary>
		public void DrawString(string text, PdfFont font, PdfBrush brush, RectangleF rectangle, PdfStringFormat format)
		{
			Graphics.DrawString(text, font.Font, brush.Brush, new XRect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), format.Format);
		}

		public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2)
		{
			Graphics.DrawLine(pen.Pen, x1, y1, x2, y2);
		}

		public void DrawEllipse(PdfPen pen, float x, float y, float width, float height)
		{
			Graphics.DrawEllipse(pen.Pen, x, y, width, height);
		}

		public void DrawPolygon(PdfBrush brush, PointF[] points)
		{
			Graphics.DrawPolygon(brush.Brush, System.Array.ConvertAll(points, p => new XPoint(p.X, p.Y)), XFillMode.Winding);
		}

		public void DrawImage(PdfBitmap image, float x, float y, float width, float height)
		{
			Graphics.DrawImage(image.Image, x, y, width, height);
		}

		/// <summary>
		/// Keeps the transformation until the next Restore.
		/// </summary>
		public void Save()
		{
			states.Push(Graphics.Save());
		}

		public void Restore()
		{
			Graphics.Restore(states.Pop());
		}

		public void TranslateTransform(float x, float y)
		{
			Graphics.TranslateTransform(x, y);
		}

		public void RotateTransform(float angle)
		{
			Graphics.RotateTransform(angle);
		}
	}
}

// Stand-in for the commercial ComponentPro.Pdf library (not served by any package registry): see PdfDocument.cs.
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
	/// <summary>
	/// A colour, convertible to and from a GDI+ colour.
	/// </summary>
	public struct PdfColor
	{
		private readonly Color color;

		public PdfColor(Color color)
		{
			this.color = color;
		}

		internal XColor XColor
		{
			get { return XColor.FromArgb(color.A, color.R, color.G, color.B); }
		}

		public static implicit operator PdfColor(Color color)
		{
			return new PdfColor(color);
		}

		public static implicit operator Color(PdfColor color)
		{
			return color.color;
		}
	}

	/// <summary>
	/// Fills areas and texts.
	/// </summary>
	public abstract class PdfBrush
	{
		internal XBrush Brush { get; set; }
	}

	/// <summary>
	/// Fills with one colour.
	/// </summary>
	public class PdfSolidBrush : PdfBrush
	{
		public PdfSolidBrush(PdfColor color)
		{
			Brush = new XSolidBrush(color.XColor);
		}
	}

	/// <summary>
	/// Line styles of a pen.
	/// </summary>
	public enum PdfDashStyle
	{
		Solid,
		Dash
	}

	/// <summary>
	/// Draws lines and outlines.
	/// </summary>
	public class PdfPen
	{
		internal readonly XPen Pen;

		public PdfPen(PdfColor color, float width)
		{
			Pen = new XPen(color.XColor, width);
		}

		public PdfDashStyle DashStyle
		{
			get { return (PdfDashStyle)Pen.DashStyle; }
			set { Pen.DashStyle = (XDashStyle)value; }
		}

		public float[] DashPattern
		{
			get { return System.Array.ConvertAll(Pen.DashPattern, d => (float)d); }
		}
	}

	/// <summary>
	/// A GDI+ bitmap as an image of the document.
	/// </summary>
	public class PdfBitmap
	{
		internal readonly XImage Image;

		public PdfBitmap(Bitmap bitmap)
		{
			MemoryStream stream = new MemoryStream();
			bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			stream.Position = 0;
			Image = XImage.FromStream(stream);
		}
	}
}

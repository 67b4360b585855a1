// Stand-in for the commercial ComponentPro.Pdf library (not served by any package registry): see PdfDocument.cs.
using PdfSharp.Drawing;

namespace ComponentPro.Pdf.Graphics
{
	/// <summary>
	/// Horizontal alignment of a text.
	/// </summary>
	public enum PdfTextAlignment
	{
		Left,
		Center,
		Right
	}

	/// <summary>
	/// Vertical alignment of a text.
	/// </summary>
	public enum PdfVerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}

	/// <summary>
	/// How a text is aligned at its point or in its rectangle.
	/// </summary>
	public class PdfStringFormat
	{
		internal readonly XStringFormat Format = new XStringFormat { LineAlignment = XLineAlignment.Near };

		public PdfTextAlignment Alignment
		{
			set { Format.Alignment = (XStringAlignment)value; }
		}

		public PdfVerticalAlignment LineAlignment
		{
			set { Format.LineAlignment = (XLineAlignment)value; }
		}

		/// <summary>
		/// The format of a text at a point: right-aligned it starts at the point, left-aligned it ends there (Near and Far turned round).
		/// </summary>
		internal XStringFormat AtPoint
		{
			get { return new XStringFormat { Alignment = (XStringAlignment)(XStringAlignment.Far - Format.Alignment), LineAlignment = Format.LineAlignment }; }
		}
	}
}

// Stand-in for the commercial ComponentPro.Pdf library (not served by any package registry): see PdfDocument.cs.
using System.Drawing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace ComponentPro.Pdf.Graphics
{
	/// <summary>
	/// A font of the document.
	/// </summary>
	public abstract class PdfFont
	{
		/// <summary>
		/// PDFsharp finds no system fonts under Mono: every family is drawn with DejaVu Sans (Debian's fonts-dejavu-core).
		/// </summary>
		private class DejaVuFontResolver : IFontResolver
		{
			public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
			{
				return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans", false, italic);
			}

			public byte[] GetFont(string faceName)
			{
				return File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/" + faceName + ".ttf");
			}
		}

		private static readonly XGraphics measureContext;

		static PdfFont()
		{
			if (GlobalFontSettings.FontResolver == null)
			{
				GlobalFontSettings.FontResolver = new DejaVuFontResolver();
			}
			measureContext = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards, null);
		}

		internal XFont Font { get; set; }

		public SizeF MeasureString(string text)
		{
			XSize size = measureContext.MeasureString(text, Font);
			return new SizeF((float)size.Width, (float)size.Height);
		}
	}

	/// <summary>
	/// A TrueType font made after a GDI+ font, embedded in the document.
	/// </summary>
	public class PdfTrueTypeFont : PdfFont
	{
		public PdfTrueTypeFont(Font font, bool unicode)
		{
			Font = new XFont(font.Name, font.SizeInPoints, (XFontStyleEx)font.Style,
				new XPdfFontOptions(unicode ? PdfFontEncoding.Unicode : PdfFontEncoding.WinAnsi));
		}
	}
}

using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using ComponentPro.Pdf;
using MelriNo.Graphic;
using MelriNo.Pdf;
using Xunit;

namespace ZbeP1Win.Tests.Library
{
	public class PdfTests
	{
		[Fact]
		public void CanvasDrawsTextAtItsOffsetOntoALandscapePage()
		{
			// PdfDocumentClass sets the document up but hands it to no one: its page is reached through its field
			PdfDocument document = (PdfDocument)typeof(PdfDocumentClass)
				.GetField("pdfDoc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(new PdfDocumentClass());
			// The canvas adds its offset of 100, 50 to every coordinate, so x 200 lands at 300 on
			// the page.
			PdfCanvasClass canvas = new PdfCanvasClass(document.Pages.Add().Graphics, new Font("DejaVu Sans", 12), new Size(600, 400), 100, 50);
			canvas.DrawRectangle(0, 0, 200, 40);
			canvas.TextAlignment = AlignmentEnum.Right | AlignmentEnum.Top;
			canvas.DrawText(200, 0, "Pressure");
			canvas.DrawText(0, 20, 200, 20, "Max");
			canvas.TextAlignment = AlignmentEnum.Left | AlignmentEnum.Top;
			canvas.DrawText(200, 40, "Min");
			canvas.SetBoldFont();
			canvas.DrawVerticalText(0, 100, "Bar");
			canvas.FillPolygon(new[] { new PointStruct(0, 0), new PointStruct(10, 0), new PointStruct(5, 8) });
			canvas.DrawDashedLine(0, 50, 100, 50);
			// The bitmap is the page's only image.
			canvas.DrawBitmap(new RectangleStruct(0, 60, 20, 20), new Bitmap(4, 4));
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
			document.Save(path);

			try
			{
				using (UglyToad.PdfPig.PdfDocument pdf = UglyToad.PdfPig.PdfDocument.Open(path))
				{
					UglyToad.PdfPig.Content.Page page = pdf.GetPage(1);
					Assert.True(page.Width > page.Height);
					// Words come out in drawing order and join without spaces.
					Assert.Equal("PressureMaxMinBar", page.Text);
					Assert.Single(page.GetImages());
					UglyToad.PdfPig.Content.Word[] words = page.GetWords().ToArray();
					UglyToad.PdfPig.Core.PdfRectangle box = words[0].BoundingBox;
					// right-aligned at x 100 + 200 it starts there, as on screen, top at y 50 (PDF's y grows upwards)
					Assert.Equal(300, box.Left, 0);
					// Top is the top of the glyphs, which can sit a few points below the top of
					// the line.
					Assert.InRange(page.Height - box.Top, 50, 55);
					// right-aligned in its box it ends at the box's right edge; left-aligned at the point it ends there
					Assert.Equal(300, words[1].BoundingBox.Right, 0);
					Assert.Equal(300, words[2].BoundingBox.Right, 0);
					// each flate stream is whole: it inflates to the end and closes with the Adler-32 of what it holds
					UglyToad.PdfPig.Tokens.StreamToken[] streams = pdf.Structure.CrossReferenceTable.ObjectOffsets.Keys
						.Select(reference => pdf.Structure.GetObject(reference).Data).OfType<UglyToad.PdfPig.Tokens.StreamToken>()
						.Where(stream => stream.StreamDictionary.TryGet(UglyToad.PdfPig.Tokens.NameToken.Filter, out UglyToad.PdfPig.Tokens.NameToken filter) && filter.Equals(UglyToad.PdfPig.Tokens.NameToken.FlateDecode)).ToArray();
					// Without a stream the loop below would pass on nothing.
					Assert.NotEmpty(streams);
					foreach (byte[] data in streams.Select(stream => stream.Data.ToArray()))
					{
						MemoryStream inflated = new MemoryStream();
						// A flate stream is zlib: two header bytes, the deflate data, then a
						// four-byte Adler-32. DeflateStream reads only the middle part.
						using (DeflateStream deflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 6), CompressionMode.Decompress))
						{
							deflate.CopyTo(inflated);
						}
						// Adler-32 starts a at 1 and b at 0 and takes both modulo 65521. For the
						// single byte 1, a = 2 and b = 2.
						uint a = 1;
						uint b = 0;
						foreach (byte x in inflated.ToArray())
						{
							a = (a + x) % 65521;
							b = (b + a) % 65521;
						}
						// The checksum is stored big-endian with b first, giving 00 02 00 02 for
						// that example.
						Assert.Equal(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, data.Skip(data.Length - 4));
					}
				}
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}

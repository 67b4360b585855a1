// Stand-in for the commercial ComponentPro.Pdf library, which no package registry serves. It has only the members
// MelriNo.Pdf's PdfDocumentClass and PdfCanvasClass call, and what a caller needs to reach a page's graphics and
// save the document; PDFsharp (MIT) does the real work.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Filters;
using PdfSharp.Pdf.IO;

namespace ComponentPro.Pdf
{
	/// <summary>
	/// PDF version the document is written in (PDFsharp writes 1.2 at the lowest, so Pdf10 gives 1.2).
	/// </summary>
	public enum PdfDocumentConformanceLevel
	{
		Pdf10
	}

	/// <summary>
	/// Compression of the document's streams.
	/// </summary>
	public enum PdfCompressionLevel
	{
		Best
	}

	/// <summary>
	/// Orientation of the pages added from now on.
	/// </summary>
	public enum PdfPageOrientation
	{
		Portrait,
		Landscape
	}

	/// <summary>
	/// Settings of the pages added from now on.
	/// </summary>
	public class PdfPageSettings
	{
		public PdfPageOrientation Orientation { get; set; }
	}

	/// <summary>
	/// A page and its graphics.
	/// </summary>
	public class PdfPage
	{
		internal PdfPage(PdfSharp.Pdf.PdfPage page)
		{
			Graphics = new Graphics.PdfGraphics(page);
		}

		public Graphics.PdfGraphics Graphics { get; private set; }
	}

	/// <summary>
	/// The pages of a document.
	/// </summary>
	public class PdfPageCollection
	{
		private readonly PdfDocument document;

		internal readonly List<PdfPage> List = new List<PdfPage>();

		internal PdfPageCollection(PdfDocument document)
		{
			this.document = document;
		}

		/// <summary>
		/// Adds a page with the document's page settings.
		/// </summary>
		public PdfPage Add()
		{
			PdfSharp.Pdf.PdfPage page = document.Document.AddPage();
			if (document.PageSettings.Orientation == PdfPageOrientation.Landscape)
			{
				page.Orientation = PdfSharp.PageOrientation.Landscape;
			}
			PdfPage added = new PdfPage(page);
			List.Add(added);
			return added;
		}
	}

	/// <summary>
	/// A PDF document.
	/// </summary>
	public class PdfDocument
	{
		internal readonly PdfSharp.Pdf.PdfDocument Document = new PdfSharp.Pdf.PdfDocument();

		public PdfDocument(PdfDocumentConformanceLevel conformanceLevel)
		{
			Document.Version = 12 + (int)conformanceLevel;
			PageSettings = new PdfPageSettings();
			Pages = new PdfPageCollection(this);
		}

		public PdfCompressionLevel CompressionLevel
		{
			set { Document.Options.FlateEncodeMode = PdfFlateEncodeMode.BestCompression; }
		}

		public PdfPageSettings PageSettings { get; private set; }

		public PdfPageCollection Pages { get; private set; }

		/// <summary>
		/// Writes the document to a file; drawing on its pages ends. PDFsharp ends each flate stream after the deflate
		/// data, without the Adler-32 checksum a zlib stream closes with, so the written document is read back and each
		/// of its flate streams gets the checksum of the data it inflates to before it is written to the file.
		/// </summary>
		public void Save(string path)
		{
			foreach (PdfPage page in Pages.List)
			{
				page.Graphics.Close();
			}
			MemoryStream written = new MemoryStream();
			Document.Save(written, false);
			PdfSharp.Pdf.PdfDocument read = PdfReader.Open(written, PdfDocumentOpenMode.Modify);
			foreach (PdfDictionary dictionary in read.Internals.GetAllObjects().OfType<PdfDictionary>())
			{
				if (dictionary.Stream != null && dictionary.Elements.GetName("/Filter") == "/FlateDecode")
				{
					uint a = 1;
					uint b = 0;
					foreach (byte value in new FlateDecode().Decode(dictionary.Stream.Value, (FilterParms)null))
					{
						a = (a + value) % 65521;
						b = (b + a) % 65521;
					}
					dictionary.Stream.Value = dictionary.Stream.Value.Concat(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }).ToArray();
				}
			}
			read.Save(path);
		}
	}
}

// Stand-in for the commercial ComponentPro.Pdf library, which no package registry serves. It has only the members
// MelriNo.Pdf's PdfDocumentClass and PdfCanvasClass call, and what a caller needs to reach a page's graphics and
// save the document; PDFsharp (MIT) does the real work.
using System.Collections.Generic;
using PdfSharp.Pdf;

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
		/// Writes the document to a file; drawing on its pages ends.
		/// </summary>
		public void Save(string path)
		{
			foreach (PdfPage page in Pages.List)
			{
				page.Graphics.Close();
			}
			Document.Save(path);
		}
	}
}

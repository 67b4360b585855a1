using ComponentPro.Pdf;

namespace MelriNo.Pdf
{
	/// <summary>
    /// Wraps a landscape PDF document with best compression.
	/// </summary>
    public class PdfDocumentClass
	{
        /// <summary>
        /// PdfDocument
        /// </summary>
        private PdfDocument pdfDoc;

        /// <summary>
        /// Initializes a new instance of the <see cref="MelriNo.Pdf.PdfDocumentClass"/> class.
        /// </summary>
        public PdfDocumentClass()
		{
            // These three settings are fixed when the instance is created. The private document is
            // not exposed by any member, so callers cannot change them.
            this.pdfDoc = new PdfDocument(PdfDocumentConformanceLevel.Pdf10);
            this.pdfDoc.CompressionLevel = PdfCompressionLevel.Best;
            this.pdfDoc.PageSettings.Orientation = PdfPageOrientation.Landscape;
		}
	}
}

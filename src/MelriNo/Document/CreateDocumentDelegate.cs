using MelriNo.Io;

namespace MelriNo.Document
{
	/// <summary>
	/// Creates the document for a file path.
	/// </summary>
	public delegate IDocument CreateDocumentDelegate(PathClass filePath, CreateDocumentModeEnum mode);
}

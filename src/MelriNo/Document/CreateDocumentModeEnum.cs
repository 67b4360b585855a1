namespace MelriNo.Document
{
	/// <summary>
	/// Whether a document is created empty or for a file to be opened.
	/// </summary>
	public enum CreateDocumentModeEnum
	{
		/// <summary>
		/// With Open the manager calls LoadFromFile on the created document; with New it does not.
		/// </summary>
		New,
		Open
	}
}

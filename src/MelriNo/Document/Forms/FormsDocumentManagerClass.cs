using MelriNo.Forms;
using MelriNo.Io;

namespace MelriNo.Document.Forms
{
	/// <summary>
	/// New, open, save and close of one document through the standard file prompts.
	/// </summary>
	public class FormsDocumentManagerClass
	{
		private CreateDocumentDelegate createDocument;

		/// <summary>
		/// builds the manager; with createNewDocument it starts with a new document
		/// </summary>
		public FormsDocumentManagerClass(CreateDocumentDelegate createDocument, bool createNewDocument)
		{
			this.createDocument = createDocument;
			if (createNewDocument)
			{
				// No document exists yet, so Close succeeds and a new document is always created
				// here.
				New();
			}
		}

		public string DefaultExtension { get; set; }

		public string LoadFileFilter { get; set; }

		/// <summary>
		/// gets the open document, or null
		/// </summary>
		public IDocument Document { get; private set; }

		/// <summary>
		/// closes the open document and creates a new one
		/// </summary>
		public ResultClass New()
		{
			ResultClass result = Close();
			if (result)
			{
				// A new document gets an empty path, so Save later proposes the current folder.
				Document = createDocument("", CreateDocumentModeEnum.New);
			}
			return result;
		}

		/// <summary>
		/// asks for a file, closes the open document and loads the file; false when the prompt is cancelled
		/// </summary>
		public ResultClass Open()
		{
			PathClass path = StandardWindows.PromptForSingleOpen(DefaultExtension, LoadFileFilter);
			// A cancelled prompt returns an empty path. The result is then false and the open
			// document stays untouched.
			ResultClass result = !path.IsEmpty;
			if (result)
			{
				// Closing happens only after a file was chosen, so cancelling never loses the
				// current document.
				result = Close();
			}
			if (result)
			{
				IDocument document = createDocument(path, CreateDocumentModeEnum.Open);
				result = document.LoadFromFile();
				if (result)
				{
					// Document is replaced only on a successful load. If the load fails, the old
					// document has already been closed and Document stays null.
					Document = document;
				}
			}
			return result;
		}

		/// <summary>
		/// saves the document, asking for a file when it has never been saved (a new one in the current folder); false when the prompt is cancelled
		/// </summary>
		public ResultClass Save()
		{
			// Requires an open document; Document must not be null here.
			if (!Document.HasEverBeenSaved)
			{
				// "." plus the separator starts the prompt in the current folder when the document
				// has no path yet.
				PathClass path = StandardWindows.PromptForSave(Document.FilePath.IsEmpty ? (PathClass)("." + PathClass.Separator) : Document.FilePath, DefaultExtension, LoadFileFilter);
				if (path.IsEmpty)
				{
					return false;
				}
				Document.FilePath = path;
			}
			return Document.SaveToFile();
		}

		/// <summary>
		/// closes the document if it can be closed
		/// </summary>
		public ResultClass Close()
		{
			ResultClass result = true;
			if (Document != null)
			{
				result = Document.CanClose();
				if (result)
				{
					Document.Close();
					// Document is cleared only when CanClose agreed; otherwise it stays open and
					// false is returned.
					Document = null;
				}
			}
			return result;
		}
	}
}

using MelriNo.Io;

namespace MelriNo.Document
{
	/// <summary>
	/// A document kept in a file.
	/// </summary>
	public interface IDocument
	{
		PathClass FilePath { get; set; }

		/// <summary>
		/// When false, Save in the manager asks for a path before calling SaveToFile.
		/// </summary>
		bool HasEverBeenSaved { get; }

		void Close();

		ResultClass CanClose();

		ResultClass LoadFromFile();

		ResultClass SaveToFile();
	}
}

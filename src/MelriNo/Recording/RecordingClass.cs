using System;
using System.IO;
using MelriNo.Document;
using MelriNo.Io;

namespace MelriNo.Recording
{
	/// <summary>
	/// A device recording as document, kept in the binary form DranerelLogClass writes.
	/// </summary>
	public class RecordingClass : IDocument
	{
		private MemoryStream binary = new MemoryStream();

		/// <summary>Raised when an imported recording fails its check</summary>
		public event ImportedRecordingDamagedEventHandler ImportedRecordingDamaged;

		/// <summary>File of the recording</summary>
		public PathClass FilePath { get; set; }

		/// <summary>Whether the recording was loaded from or saved to its file</summary>
		public bool HasEverBeenSaved { get; private set; }

		/// <summary>
		/// Imports a recording from the start of a binary stream. If it is damaged, ImportedRecordingDamaged decides
		/// whether it is kept; if not, a UserException is thrown.
		/// </summary>
		public void ImportBinary(Stream stream)
		{
			MemoryStream imported = new MemoryStream();
			// The copy starts at position 0 wherever the caller left the stream, so the stream
			// must be seekable.
			stream.Position = 0;
			stream.CopyTo(imported);
			imported.Position = 0;

			BufferReaderClass reader = new BufferReaderClass(imported);
			try
			{
				// The element is parsed only to check it. The stored recording is the untouched
				// copy.
				reader.ReadStartElement(DranerelLogClass.ElementName);
				reader.ReadMemoryStream();
				reader.ReadEndElement(true);
			}
			catch (Exception e)
			{
				// With no subscriber, a damaged recording is always refused.
				if (ImportedRecordingDamaged == null || !ImportedRecordingDamaged(this, e.Message))
				{
					throw new UserException("Damaged recording", e);
				}
			}
			// This is reached only for a sound recording or one a handler chose to keep. On the
			// throw above, the previous binary stays.
			binary = imported;
		}

		/// <summary>
		/// Loads the recording from FilePath.
		/// </summary>
		public ResultClass LoadFromFile()
		{
			MemoryStream stream;
			ResultClass result = FileUtilities.ReadMemoryStream(FilePath, out stream);
			if (result)
			{
				try
				{
					ImportBinary(stream);
					// This is set only when the import did not throw, and that includes a damaged
					// recording a handler kept.
					HasEverBeenSaved = true;
				}
				catch (UserException e)
				{
					result = new ResultClass(e);
				}
			}
			return result;
		}

		/// <summary>
		/// Saves the recording to FilePath.
		/// </summary>
		public ResultClass SaveToFile()
		{
			ResultClass result = FileUtilities.WriteMemoryStream(FilePath, binary);
			// Once true it stays true, because a failed save does not clear it.
			HasEverBeenSaved |= result;
			return result;
		}

		/// <summary>
		/// Releases the recording.
		/// </summary>
		public void Close()
		{
			binary = new MemoryStream();
		}

		/// <summary>
		/// A recording has no changes to lose, so it can always be closed.
		/// </summary>
		public ResultClass CanClose()
		{
			return true;
		}
	}
}

/*
 * Performs whole-file reads and writes plus path helpers, turning exceptions into ResultClass
 * values. Read failures are mapped by XmlReaderClass.GetLoadFromFileExceptionResult. Write
 * failures are mapped by GetSaveToFileExceptionResult, which picks a message by exception type and
 * formats the path into it.
 */
using System;
using System.IO;
using System.Security;
using System.Text;

namespace MelriNo.Io
{
	/// <summary>
	/// File operations that report failures as ResultClass instead of exceptions.
	/// </summary>
	public static class FileUtilities
	{
		public static bool Exists(PathClass filePath)
		{
			return !PathClass.IsNullOrEmpty(filePath) && File.Exists(filePath);
		}

		/// <summary>
		/// a new, not yet existing file name in the temporary folder
		/// </summary>
		public static PathClass GetTempPath()
		{
			// The "N" format gives 32 hex digits without hyphens, so the name is those digits plus
			// ".tmp" in the temporary folder.
			return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
		}

		/// <summary>
		/// appends " (n)" to the file name until no file of that name exists
		/// </summary>
		public static PathClass RenameBecauseOfCollision(PathClass filePath)
		{
			PathClass result = filePath;
			// Each candidate is built from the original name, so suffixes do not pile up. If a.txt
			// and a (1).txt both exist, the loop returns a (2).txt.
			for (int i = 1; Exists(result); i++)
				result = filePath.ReplaceFileName(filePath.FileNameWithoutExtension + " (" + i + ")" + filePath.Extension);
			return result;
		}

		public static ResultClass GetLoadFromFileExceptionResult(Exception e, PathClass filePath)
		{
			return XmlReaderClass.GetLoadFromFileExceptionResult(e, filePath);
		}

		public static ResultClass GetSaveToFileExceptionResult(Exception e, PathClass filePath)
		{
			// A UserException is wrapped as it is, without a path-specific message.
			if (e is UserException)
				return new ResultClass(e);
			string errorString;
			// PathTooLongException and DirectoryNotFoundException are tested before IOException,
			// their base class. Subclasses of ArgumentException also get the invalid-characters
			// text.
			if (e is ArgumentException)
				errorString = Texts.FileErrorPathInvalidChars;
			else if (e is PathTooLongException)
				errorString = Texts.FileErrorPathTooLong;
			else if (e is DirectoryNotFoundException)
				errorString = Texts.FileErrorDirectoryNotFound;
			else if (e is UnauthorizedAccessException)
				errorString = Texts.FileErrorWriteUnauthorizedAcces;
			else if (e is IOException)
				errorString = Texts.FileErrorWriteGeneralIo;
			else if (e is NotSupportedException)
				errorString = Texts.FileErrorPathInvalidFormat;
			else if (e is SecurityException)
				errorString = Texts.FileErrorWriteSecurity;
			else
				errorString = Texts.FileErrorWriteNonSpecificError;
			ResultClass result = true;
			// The chosen text is a format string, and {0} receives the file path.
			result.AssignException(string.Format(errorString, filePath), e);
			return result;
		}

		public static ResultClass ReadAllLines(PathClass filePath, out string[] lines, Encoding encoding)
		{
			// On failure the out value is an empty array, not null.
			lines = new string[0];
			try
			{
				lines = File.ReadAllLines(filePath, encoding);
				return true;
			}
			catch (Exception e)
			{
				return GetLoadFromFileExceptionResult(e, filePath);
			}
		}

		public static ResultClass WriteAllLines(PathClass filePath, string[] lines)
		{
			try
			{
				File.WriteAllLines(filePath, lines);
				return true;
			}
			catch (Exception e)
			{
				return GetSaveToFileExceptionResult(e, filePath);
			}
		}

		public static ResultClass WriteAllText(PathClass filePath, string text)
		{
			try
			{
				File.WriteAllText(filePath, text);
				return true;
			}
			catch (Exception e)
			{
				return GetSaveToFileExceptionResult(e, filePath);
			}
		}

		/// <summary>
		/// reads a whole file into a memory stream positioned at its start
		/// </summary>
		public static ResultClass ReadMemoryStream(PathClass filePath, out MemoryStream stream)
		{
			stream = new MemoryStream();
			try
			{
				// The stream wraps the file's bytes and starts at position 0. On failure the empty
				// stream created above is returned.
				stream = new MemoryStream(File.ReadAllBytes(filePath));
				return true;
			}
			catch (Exception e)
			{
				return GetLoadFromFileExceptionResult(e, filePath);
			}
		}

		public static ResultClass WriteMemoryStream(PathClass filePath, MemoryStream stream)
		{
			try
			{
				// ToArray copies the whole stream content regardless of the stream's current
				// position.
				File.WriteAllBytes(filePath, stream.ToArray());
				return true;
			}
			catch (Exception e)
			{
				return GetSaveToFileExceptionResult(e, filePath);
			}
		}
	}
}

/*
 * Wraps Directory calls so that a failure comes back as a ResultClass holding a localized message
 * and the caught exception, instead of being thrown. Each method starts from a success result and
 * sets its out value to an empty one first. Callers therefore get an empty value when the call
 * fails.
 */
using System;
using System.IO;
using System.Security;

namespace MelriNo.Io
{
	/// <summary>
	/// Directory operations that report failures as ResultClass instead of exceptions.
	/// </summary>
	public static class DirectoryUtilities
	{
		public static bool Exists(PathClass directory)
		{
			// A null or empty path gives false without asking the file system.
			return !PathClass.IsNullOrEmpty(directory) && Directory.Exists(directory);
		}

		public static ResultClass GetCurrentDirectory(out PathClass directory)
		{
			directory = string.Empty;
			ResultClass result = true;
			try
			{
				directory = Directory.GetCurrentDirectory();
			}
			catch (UnauthorizedAccessException e)
			{
				result.AssignException(Texts.ErrorGetCurrentDirectoryUnauthorized, e);
			}
			catch (NotSupportedException e)
			{
				result.AssignException(Texts.ErrorGetCurrentDirectoryNotSupported, e);
			}
			catch (Exception e)
			{
				result.AssignException(Texts.ErrorGetCurrentDirectoryUnexpected, e);
			}
			return result;
		}

		public static ResultClass SetCurrentDirectory(PathClass directory)
		{
			ResultClass result = true;
			try
			{
				Directory.SetCurrentDirectory(directory);
			}
			catch (DirectoryNotFoundException e)
			{
				result.AssignException(Texts.ErrorPathNotFound, e);
			}
			catch (Exception e)
			{
				result.AssignException(Texts.ErrorSetCurrentDirectoryUnexpected, e);
			}
			return result;
		}

		public static ResultClass GetFiles(PathClass directory, out PathClass[] files)
		{
			// "*" matches every file name.
			return GetFiles(directory, "*", out files);
		}

		/// <summary>
		/// the files of a directory whose names match the search pattern
		/// </summary>
		public static ResultClass GetFiles(PathClass directory, string searchPattern, out PathClass[] files)
		{
			files = new PathClass[0];
			ResultClass result = true;
			try
			{
				// Directory.GetFiles returns names prefixed with the given directory, and each is
				// converted to PathClass.
				files = Array.ConvertAll(Directory.GetFiles(directory, searchPattern), name => (PathClass)name);
			}
			catch (DirectoryNotFoundException e)
			{
				result.AssignException(Texts.ErrorPathNotFound, e);
			}
			catch (PathTooLongException e)
			{
				result.AssignException(Texts.ErrorPathTooLong, e);
			}
			catch (ArgumentException e)
			{
				result.AssignException(Texts.ErrorIllegalCharsInPath, e);
			}
			catch (UnauthorizedAccessException e)
			{
				result.AssignException(Texts.ErrorUnauthorizedAccess, e);
			}
			catch (SecurityException e)
			{
				result.AssignException(Texts.ErrorSecurity, e);
			}
			catch (IOException e)
			{
				// This handler is reached only by IOExceptions other than PathTooLongException and
				// DirectoryNotFoundException. Those two derive from IOException and are caught
				// above, so they keep their own messages.
				result.AssignException(Texts.ErrorGetDirectoriesIo, e);
			}
			catch (Exception e)
			{
				result.AssignException(Texts.ErrorGetDirectoriesUnexpected, e);
			}
			return result;
		}
	}
}

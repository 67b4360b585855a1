/*
 * Builds the list of target paths for a set of FileEntryClass items and checks them against
 * existing files. UpdateNewFileNames derives one path per entry in DestinationFolder, applies
 * Extension and records any failure in Result. The name comes from the pattern when
 * DefineNewFileName is set, and otherwise from the entry's name and number. All settings except
 * Extension can be saved to and restored from ApplicationSettings.Ini, and restoring them does not
 * regenerate the names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Io
{
	public class SaveToFileManagerClass
	{
		// zu verwaltetende benutzdaten
		public IList<FileEntryClass> FileEntries;
		// speichert die vorgeschlagenen/generierten dateinamen
		private List<PathClass> newFileNames = new List<PathClass>();

		public SaveToFileManagerClass()
		{
			PathClass current;

			DefineNewFileName = false;
			DirectoryUtilities.GetCurrentDirectory(out current);
			DestinationFolder = current;
			Extension = "";
			NewFileNamePattern = "";
			// FileEntries is still null at this point, so this call only sets Result to true and
			// empties the list.
			UpdateNewFileNames();
		}

		public bool DefineNewFileName { get; set; }
		public string NewFileNamePattern { get; set; }
		/// <summary>
		/// pfad wo die daten gespeichert werden sollen
		/// </summary>
		public PathClass DestinationFolder { get; set; }
		public string Extension { get; set; }

		/// <summary>
		/// wie soll bereits vorhandene datei behandelt werden (siehe: enumSaveToFileResolveConflict)
		/// </summary>
		public int ResolveConflict { get; set; }
		
		/// <summary>
		/// enthält die vorgeschlagenen/generierten dateinamen
		/// </summary>
		public IList<PathClass> NewFileNames
		{
			get
			{
				// A read-only view of the internal list that reflects later UpdateNewFileNames
				// calls.
				return newFileNames.AsReadOnly();
			}
		}
		
		public void UpdateNewFileNames()
		{
			Result = true;
			newFileNames.Clear();
			if (FileEntries != null)
			{
				for (int i = 0; i < FileEntries.Count; i++)
				{
					PathClass fileName;
					fileName = new PathClass(DestinationFolder);
					if (DefineNewFileName)
					{
						string name;
						// The entry's index is the sequence number, so %sequence counts 0, 1, 2
						// and so on, plus any start value given in the pattern.
						name = FileEntries[i].GetNewFileName(i, NewFileNamePattern);
						if (PathClass.IsValidFileName(name))
							fileName = fileName.ReplaceFileName(name);
						else
						{
							// GetNewFileName method detected invalid characters or file name not allowed
							Result.ErrorMessage = Texts.SaveToFileInvalidChars;
							// Stops at the first invalid name, and the paths already generated
							// stay in the list.
							return;
						}
					}
					else
					{
						string name;
						name = FileEntries[i].Name + "-" + FileEntries[i].Number.Format(5);
						fileName = fileName.ReplaceFileName(name);
					}
					fileName = fileName.ReplaceExtension(Extension);
					// Two entries mapping to the same path, as judged by the list's Contains, stop
					// generation with an error.
					if (newFileNames.Contains(fileName))
					{
						Result.ErrorMessage = Texts.SaveToFileNameNotClearly;
						return;
					}
					else
						newFileNames.Add(fileName);
				}
			}
		}
		/// <summary>
		/// enthält das ergebnis beim generieren der dateinamen
		/// </summary>
		public ResultClass Result
		{
			get;
			private set;
		}
		public bool NewFileNameHasConflict(int index)
		{
			// True when a file with the generated path already exists. The index follows the
			// generated list, which can be shorter than FileEntries after an error.
			return FileUtilities.Exists(NewFileNames[index]);
		}
		
		public bool AnyNewFileNameHasConflict()
		{
			bool result = false;
			for (int i = 0; i < newFileNames.Count; i++)
			{
				result = NewFileNameHasConflict(i);
				if (result == true)
					break;
			}
			return result;
		}
		
		public void WriteToApplicationSettings(string sectionName, string prefix)
		{
			ApplicationSettings.Ini.SelectSection(sectionName);
			ApplicationSettings.Ini.WriteBoolean(prefix + "DefineNewFileName", DefineNewFileName);
			ApplicationSettings.Ini.WriteString(prefix + "NewFileNamePattern", NewFileNamePattern);
			ApplicationSettings.Ini.WriteString(prefix + "DestinationFolder", DestinationFolder);
			ApplicationSettings.Ini.WriteInt32(prefix + "ResolveConflict", ResolveConflict);
		}
		
		public void ReadFromApplicationSettings(string sectionName, string prefix)
		{
			PathClass current;
			
			ApplicationSettings.Ini.SelectSection(sectionName);
			DefineNewFileName = ApplicationSettings.Ini.ReadBoolean(prefix + "DefineNewFileName", false);
			NewFileNamePattern = ApplicationSettings.Ini.ReadString(prefix + "NewFileNamePattern", "");
			DirectoryUtilities.GetCurrentDirectory(out current);
			// Falls back to the current working directory when the key is absent.
			DestinationFolder = ApplicationSettings.Ini.ReadString(prefix + "DestinationFolder", current);
			ResolveConflict = ApplicationSettings.Ini.ReadInt32(prefix + "ResolveConflict", 0);
		}
	}
}

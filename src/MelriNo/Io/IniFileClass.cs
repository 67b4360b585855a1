using System;
using System.IO;
using System.Text;
using MelriNo.Document;

namespace MelriNo.Io {
	/// <summary>
    /// IniFileClass provides a standard mechanism for reading and writing INI file formatted data from a text file. (further help: see IniClass !)
	/// </summary>
	public class IniFileClass : IniClass, IDocument {
        #region Public Help methodes

        /// <summary>
        /// Loads the contents of an instance of 'IniClass' from a file, using the specified information (file path etc.).
        /// </summary>
        public ResultClass LoadFromFile() {
            // UTF-8 is used when no encoding is given.
            return LoadFromFile(Encoding.UTF8);
        }

        /// <summary>
        /// Loads the contents of an instance of 'IniClass' from a file, using the specified information (file path etc.).
        /// </summary>
        public ResultClass LoadFromFile(Encoding encoding) {
            FileStream fileStream = null;
            ResultClass res = true;
            try {
                // A relative path is resolved against the current working directory. A missing
                // file throws and ends in the catch below.
                fileStream = new FileStream(this.FilePath.ToAbsolutePath(), FileMode.Open, FileAccess.Read);

                res = LoadFromStream(fileStream, encoding);
            } catch (Exception ex) {
                // Any exception from opening or reading is returned as a failure result instead of
                // being thrown.
                res = FileUtilities.GetLoadFromFileExceptionResult(ex, this.FilePath);
            }

            // The stream is closed after the catch, so it is released on both success and failure.
            if (fileStream != null) {
                fileStream.Close();
            }

            // ResultClass is tested as a condition. A successful load also sets the flag, because
            // the contents then come from a file on disk.
            if (res) {
                this.HasEverBeenSaved = true;
            }

            return res;
        }

        /// <summary>
        /// Saves the contents of an instance of 'IniClass' into a file, using the specified information (file path etc.).
        /// </summary>
        /// <returns>An error-message, if operation failed</returns>
        public ResultClass SaveToFile() {
            FileStream fileStream = null;
            ResultClass res = true;

            try {
                // If the file does already exist then ignore this fact and just overwrite it.
                fileStream = new FileStream(this.FilePath, FileMode.Create);
                SaveToStream(fileStream);

            } catch (Exception ex) {
                res = FileUtilities.GetSaveToFileExceptionResult(ex, this.FilePath);
            }

            if (fileStream != null) {
                fileStream.Close();
            }

            if (res) {
                this.HasEverBeenSaved = true;
            }

            return res;
        }
        #endregion

        #region IDocument implementation
        public PathClass FilePath {
            get;
            set;
        }

        /// <summary>
        /// This property can be used to see whether the file has ever been saved -
        /// it does NOT reveal whether changes has been made to instance after saving.
        /// See "IDocument.FilePath" for more information.
        /// </summary>
        public bool HasEverBeenSaved {
            get;
            // This is set only after a successful load or save and is never reset to false.
            private set;
        }

        /// <summary>
        /// Empty implementation - file closing must be done in an other location
        /// </summary>
        public void Close() {
            // Can be left empty!
        }

        /// <summary>
        /// Completely unimplemented - usefull implementation must be written, before this funktion is being used!
        /// </summary>
        /// <returns></returns>
        public ResultClass CanClose() {
            // The implicit conversion from true yields a success result, so closing is never
            // blocked.
            return true;
        }
        #endregion
    }
}

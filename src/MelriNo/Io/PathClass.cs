using System;
using System.IO;
using System.Text;

namespace MelriNo.Io {
    /// <summary>
    /// Class to handle various file- and folder paths properly
    /// </summary>
    public class PathClass : IComparable, IComparable<PathClass> {
        #region Private attributes

        private string path;

        #endregion

        #region Constructors

        public PathClass(string path) {
            if (path == null) {
                throw new ArgumentNullException("path");
            }
            // Surrounding whitespace and double quotes are removed first, so path is never null
            // and ' "C:\a.txt" ' is stored as "C:\a.txt".
            string str = this.PrepareString(path);
            // Only the filename part is tested
            if (Path.GetFileName(str).IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                throw new ArgumentException("Invalid chars in filename.", "path");
            }
            this.path = str;
        }
        #endregion

        #region Instance properties

        /// <summary>
        /// Returns whether the path describes a directory or not
        /// </summary>
        public bool IsDirectory
        {
            get
            {
                // This is a pure string test. "C:\data" counts as a file path even if such a
                // folder exists, because only a trailing Separator marks a directory.
                return this.path.EndsWith(Separator.ToString());
            }
        }

        /// <summary>
        /// Returns whether the path describes a file or not
        /// </summary>
        public bool IsFileName
        {
            get
            {
                return !IsDirectory && this.FileName != String.Empty;
            }
        }

        int IComparable.CompareTo(Object obj) {
            // A non-PathClass argument throws InvalidCastException. A null argument fails in
            // CompareTo when other is dereferenced.
            return CompareTo((PathClass)obj);
        }

        public int CompareTo(PathClass other) {
            // Ordering ignores case, matching ==. ToLower uses the current culture.
            return this.ToString().ToLower().CompareTo(other.ToString().ToLower());
        }

        public bool IsEmpty
        {
            get
            {
                // path is never null after construction, so this is true only when the input
                // trimmed to an empty string.
                return String.IsNullOrEmpty(this.path);
            }
        }

        /// <summary>
        /// Gets the extension of the path
        /// </summary>
        public string Extension {
            get {
                // The result includes the dot, as in ".txt", and is empty when there is no
                // extension.
                return Path.GetExtension(this.path);
            }
        }

        /// <summary>
        /// Returns another PathClass object with the specified extension replacing the current one
        /// </summary>
        /// <param name="newExtension">The extension to replace current one with (dot is optional)</param>
        public PathClass ReplaceExtension(string newExtension) {
            if (newExtension == null) {
                throw new ArgumentNullException("newExtension");
            }
            string ext = this.PrepareString(newExtension);
            if (ext.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                throw new ArgumentException("Invalid chars in extension.", "newExtension");
            }

            // ChangeExtension adds the dot when it is missing: "a.txt" with "log" gives "a.log".
            string strResult = Path.ChangeExtension(this.path, ext);

            PathClass pathToRet = new PathClass(strResult);
            return pathToRet;
        }

        /// <summary>
        /// Returns the filename of the path without extension
        /// </summary>
        public string FileNameWithoutExtension {
            get {
                return Path.GetFileNameWithoutExtension(this.path);
            }
        }

        /// <summary>
        /// Returns the filename with extension of the path
        /// </summary>
        public string FileName {
            get {
                return Path.GetFileName(this.path);
            }
        }

        /// <summary>
        /// Returns another PathClass object with the specified filename replacing the current one
        /// </summary>
        /// <param name="newFileName">The filename to replace current one with</param>
        public PathClass ReplaceFileName(string newFileName) {
            if (newFileName == null) {
                throw new ArgumentNullException("newFileName");
            }
            string filename = this.PrepareString(newFileName);
            if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) {
                throw new ArgumentException("Invalid chars in filename.", "newFileName");
            }

            // Directory is empty or ends with a separator, so plain concatenation is enough:
            // "C:\data\a.txt" with "b.txt" gives "C:\data\b.txt".
            PathClass pathToRet = new PathClass(this.Directory + filename);
            return pathToRet;
        }

        /// <summary>
        /// Gets the directory of the path. Always ends with a separator
        /// </summary>
        public PathClass Directory {
            get {
                string directory = Path.GetDirectoryName(this.path);
                if (String.IsNullOrEmpty(directory)) {
                    // GetDirectoryName returns null for a root such as "C:\", so the root itself
                    // is used. For a bare "a.txt" both calls give an empty string.
                    directory = Path.GetPathRoot(this.path);

                    if (directory == null) {
                        return directory;
                    }
                }
                if (directory == String.Empty) {
                    // An empty directory stays empty, so ReplaceFileName on "a.txt" yields just
                    // the new name without a leading separator.
                    return directory;
                }

                return IncludeTrailingSeperator(directory);
            }
        }

        /// <summary>
        /// Returns another PathClass object with the specified directory replacing the current one
        /// </summary>
        /// <param name="newDirectory">The directory to replace current one with</param>
        public PathClass ReplaceDirectory(PathClass newDirectory) {
            if (newDirectory == null) {
                throw new ArgumentNullException("newDirectory");
            }

            // If this path is a directory, FileName is empty and the result is just the new
            // directory with a trailing separator.
            PathClass pathToRet = new PathClass(IncludeTrailingSeperator(this.PrepareString(newDirectory)) + this.FileName);
            return pathToRet;
        }

        /// <summary>
        /// Gets the separator used in the system
        /// </summary>
        public static char Separator {
            get {
                return Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Returns whether the path is absolute or not
        /// </summary>
        public bool IsAbsolute {
            get {
                return Path.IsPathRooted(this.path);
            }
        }

        /// <summary>
        /// Converts the path into absolute path and returns it
        /// </summary>
        public PathClass ToAbsolutePath() {
            string retPath = this.path;
            // GetFullPath rejects an empty string, so an empty path is returned unchanged.
            // Relative paths resolve against the current working directory.
            if (!this.IsAbsolute && this.path != String.Empty) {
                retPath = Path.GetFullPath(this.path);
            }

            return retPath;
        }
        /// <summary>
        /// Converts an relative path to absolute path
        /// </summary>
        /// <param name="directory">The directory, which the path is relative to</param>
        public PathClass ToAbsolutePath(PathClass directory) {
            PathClass retPath = this.path;
            if (this.IsAbsolute == false && this.path != String.Empty) {

                // directory is read only when a conversion is needed. For an absolute or empty
                // path it is never touched and may even be null.
                if (directory.IsAbsolute == false) {
                    throw new ArgumentException("Directory is not absolute", "directory");
                }

                string path = Path.Combine(directory, this.path);
                // GetFullPath collapses ".." segments: "C:\base\" with "..\x.txt" gives
                // "C:\x.txt".
                retPath = Path.GetFullPath(path);
            }
            return retPath;
        }

        public PathClass ToRelativePath(PathClass directory) {
            // Both separator characters are split on and segments are compared case-sensitively,
            // but the result is always built with backslashes.
            string[] parentFolders = directory.ToString().Split('\\', '/');
            string[] pathFolders = this.path.ToString().Split('\\', '/');
            int vergleichLaenge = (parentFolders.Length < pathFolders.Length) ? parentFolders.Length : pathFolders.Length;
            int pos = -1;

            for (int i = 0; i < vergleichLaenge; i++) {
                if (parentFolders[i] != pathFolders[i]) {
                    break;
                }
                pos = i;   
            }
            if (pos == -1) {
                // No common base!
                throw new ArgumentException("Paths do not have a common base");
            }
            StringBuilder strbld = new StringBuilder();

            // Build string for parent folders
            for (int i = pos + 1; i < parentFolders.Length; i++) {
                // Empty segments are skipped, so a trailing separator on the directory adds no
                // "..". Example: directory "C:\a\b\" and path "C:\a\c\x.txt" share "C:" and "a"
                // (pos 1) and give "..\c\x.txt".
                if (parentFolders[i].Length > 0) {
                    strbld.Append("..\\");
                }
            }
            // Now add represent our path
            for (int i = pos + 1; i < pathFolders.Length - 1; i++) {
                strbld.Append(pathFolders[i] + "\\");
            }
            // The last segment gets no separator. For a path ending in a separator it is empty, so
            // the trailing separator from the loop above is kept.
            strbld.Append(pathFolders[pathFolders.Length - 1]);

            return strbld.ToString();
        }
        #endregion

        public bool CompareAbsolutePath(PathClass obj) {
            // Try to convert to absolute paths and then compare...
            if (obj == null) {
                return false;
            }
            
            // Let operator==() handle the rest
            return (obj.ToAbsolutePath() == this.ToAbsolutePath());
        }

        #region System.Object overrides

        public override string ToString() {
            // This is not hidden since "string" is public
            return this.path;
        }

        public override int GetHashCode() {
            return this.path.GetHashCode();
        }

        public override bool Equals(object obj) {
            PathClass objAsThis = obj as PathClass;
            if (objAsThis == null) {
                return false;
            }
            // This comparison is case-sensitive, unlike == and CompareTo, so "A.txt" and "a.txt"
            // are == but not Equal. GetHashCode follows the same case-sensitive rule.
            return (objAsThis.path == this.path);
        }
        
        #endregion
        
        #region Instance operator overloads

        #endregion
        
        #region Static operator overloads

        public static bool operator ==(PathClass left, PathClass right) {
            // The object casts make these null checks compare references instead of calling this
            // operator again.
            if (left == (object)null && right == (object)null) {
                return true;
            }
            if (left == (object)null || right == (object)null) {
                return false;
            }
            bool result = left.path.ToLower() == right.path.ToLower();
            return result;
        }

        public static bool operator !=(PathClass left, PathClass right) {
            return !(left == right);
        }

        public static implicit operator string(PathClass value) {
            // Instead of hiding the private field, this "casting" is made
            return value.path;
        }

        public static implicit operator PathClass(string value) {
            // Automatically cast string to PathClass - makes life simpler
            PathClass path = new PathClass(value);
            return path;
        }
        #endregion
        
        #region Private static help methods

        private static string IncludeTrailingSeperator(string directory) {
            if (directory == null) {
                throw new ArgumentNullException(directory);
            }
            string str = directory;
            if (!str.EndsWith(PathClass.Separator.ToString())) {
                str += PathClass.Separator.ToString();
            }
            return str;
        }


        #endregion;

        #region Private instance help methods

        /// <summary>
        /// Trims and removes beginning and ending double quotes from the string
        /// </summary>
        private string PrepareString(string value) {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            // Whitespace is trimmed before quotes, so spaces inside the quotes remain: ' " a.txt"
            // ' becomes ' a.txt'.
            return value.Trim().Trim('"');
        }
        #endregion

        #region Append methodes
        public PathClass Append(PathClass aPath) {
            if (aPath == null) {
                throw new ArgumentNullException("aPath");
            }
            if (aPath.IsAbsolute) {
                throw new ArgumentException("aPath is absolute", "aPath");
            }
            // Only a path ending in Separator counts as a folder here, as with IsDirectory.
            if (!this.IsDirectory) {
                throw new System.InvalidOperationException("The path is not a folder");
            }

            string str = Path.Combine(this.path, aPath);
            return str;
        }
        #endregion

        /// <summary>
        /// This is the null-safe counterpart of IsEmpty, for references that may be null.
        /// </summary>
        public static bool IsNullOrEmpty(PathClass path) {
            if (path == null) {
                return true;
            }
            return path.IsEmpty;
        }

        /// <summary>
        /// Used as secure call to check if file name is supported by this OS version 
        /// (NTFS or fat32/fat16, etc)
        /// </summary>
        /// <param name="fileName">Name of file (only file name, w/o path!)</param>
        /// <returns>True if file name is valid, no invalid chars</returns>
        public static bool IsValidFileName(string fileName) {
            bool IsValid = true;
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

            // fileName must not be null, because IndexOfAny on a null reference throws
            // NullReferenceException.
            if (fileName.IndexOfAny(invalidFileNameChars) >= 0) {
                IsValid = false;
            }
            return IsValid;
        }

        /// <summary>
        /// Used as secure call to check if directory is supported by this OS version 
        /// (NTFS or fat32/fat16, etc)
        /// </summary>
        /// <param name="directory">Directory name to be checked</param>
        /// <returns>True if it is valid</returns>
        public static bool IsValidDirectory(string directory) {
            bool IsValid = true;
            // Path can contain both, \ and / as directory separators.
            char[] invalidChars = Path.GetInvalidPathChars();
            
            if (directory.IndexOfAny(invalidChars) >= 0) {
                IsValid = false;
            }
            return IsValid;
        }

    }
}

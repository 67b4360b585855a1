/*
 * Holds INI data in memory as named sections of name/value strings, loads it from a text stream
 * and saves it back, and offers typed reads and writes on top of the string values. Loading clears
 * all sections and parses the stream line by line, and each header it accepts also becomes the
 * selected section. Reads, writes and entry checks all act on that selected section, so
 * SelectSection or a load must come first, or EntryExists throws. Typed reads go through
 * ReadString and fall back to the caller's default on a missing or unparseable value, noting the
 * failure in an error list while logging is on. Typed writes format the value as a string and go
 * through WriteString, which marks the data modified until the next save or load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace MelriNo.Io {
	/// <summary>
	/// IniClass provides a standard mechanism for reading and writing INI file formatted data from a stream.
	/// </summary>
    public class IniClass {
        #region Public methodes
        /// <summary>
        /// True after any successful write; LoadFromStream and SaveToStream reset it to false.
        /// </summary>
        public bool IsModified() {
            return this.isModified;
        }

        /// <summary>
        /// ReadDateTime and WriteDateTime without a format string both pass this flag to their
        /// helpers, so a date is parsed with the same setting it was formatted with.
        /// </summary>
        public bool IsoFormat {
            get; set;
        }

        public IList<string> Errors
        {
            get
            {
                // A read-only wrapper over the live list, so messages logged later show through a
                // list obtained earlier.
                return this.errors.AsReadOnly();
            }
        }

        /// <summary>
        /// Starts a fresh log: earlier messages are dropped, and until EndErrorLog every failed
        /// read adds one message.
        /// </summary>
        public void BeginErrorLog() {
            this.errors.Clear();
            this.logErrors = true;
        }

        public bool EndErrorLog() {
            this.logErrors = false;
            // True when no read failed since BeginErrorLog; the messages stay readable through
            // Errors until the next BeginErrorLog.
            return this.errors.Count == 0;
        }
        #endregion

        private void LogError(string key, Type type) {
            if (this.logErrors) {
                // A message looks like 'Main.Port (System.Int32)', built from the selected
                // section, the entry name and the type passed in.
                this.errors.Add(string.Format("{0}.{1} ({2})", selectedSection, key, type));
            }
        }

        #region Public methodes

        /// <summary>
        /// Returns a list with the names of the sections that contains iniClass.
        /// </summary>
        public IList<string> GetSectionNames()
        {
            // Copies the keys, so the returned list doesn't change when sections are added or
            // removed later.
            return new List<string>(this.sections.Keys).AsReadOnly();
        }

        /// <summary>
        /// Returns a list with the names of the entries of the section sectionName
        /// </summary>
        public IList<string> GetSectionEntryNames(string sectionName)
        {
            // The indexer throws KeyNotFoundException for an unknown section, and unlike
            // SelectSection the name isn't trimmed first.
            return new List<string>(this.sections[sectionName].Keys).AsReadOnly();
        }

        /// <summary>
        /// Returns the string value for the entry specified by 'entryName' in the section specified.
        /// </summary>
        public string ReadString(string entryName, String defaultValue)
        {
            // Validation comes first, so EntryExists, which throws when no section is selected or
            // the name is blank, is only reached for names that pass it.
            ResultClass res = ValidateEntryName(entryName);
            string value = defaultValue;

            // Check plausibility of entryName
            if (res) {
                if (EntryExists(entryName)) {
                    value = this.sections[this.selectedSection][entryName];
                } else {
                    LogError(entryName, typeof(string));
                }
            } else {
                LogError(entryName, res.GetType());
            }
            return value;
        }

        /// <summary>
        /// Returns the enumeration value for the entry specified by 'entryName' in the section specified.
        /// </summary>
        public T ReadEnum<T>(string entryName, T defaultValue)
        {
            ResultClass res = ValidateEntryName(entryName);
            T value = defaultValue;

            // Check plausibility of entryName
            if (res && EntryExists(entryName)) {
                string valueStr = this.sections[this.selectedSection][entryName];

                // Any exception from Enum.Parse falls back to the default.
                try {
                    // Matching is case-sensitive because ignoreCase is false; Enum.Parse also
                    // accepts a numeric string such as '2', even one with no defined member.
                    value = (T)Enum.Parse(typeof(T), valueStr, false);
                } catch {
                    value = defaultValue;
                    LogError(entryName, value.GetType());
                }
            } else {
                // A missing entry and a rejected name are both logged here under the enum type.
                LogError(entryName, value.GetType());
            }
            return value;
        }

        /// <summary>
        /// Returns the Boolean value for the entry specified by 'entryName' in the section specified.
        /// </summary>
        public Boolean ReadBoolean(string entryName, Boolean defaultValue)
        {
            Boolean value = defaultValue;

            // A missing entry reaches the parser as an empty string; ReadString has then already
            // logged it as a string failure, so if parsing fails too the same entry is logged a
            // second time with the target type.
            if (!ReadString(entryName, "").TryParseBoolean(out value)) {
                // A failed parse may have overwritten the out value, so the default is put back.
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        /// <summary>
        /// Same pattern as ReadBoolean: read as text, parse, and on failure restore and log the
        /// default; the integer readers below differ only in the parse helper.
        /// </summary>
        public Byte ReadByte(string entryName, Byte defaultValue)
        {
            Byte value = defaultValue;

            if (!ReadString(entryName, "").TryParseByte(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public SByte ReadSByte(string entryName, SByte defaultValue)
        {
            SByte value = defaultValue;

            if (!ReadString(entryName, "").TryParseSByte(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Int16 ReadInt16(string entryName, Int16 defaultValue)
        {
            Int16 value = defaultValue;

            if (!ReadString(entryName, "").TryParseInt16(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public UInt16 ReadUInt16(string entryName, UInt16 defaultValue)
        {
            UInt16 value = defaultValue;

            if (!ReadString(entryName, "").TryParseUInt16(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Int32 ReadInt32(string entryName, Int32 defaultValue)
        {
            Int32 value = defaultValue;

            if (!ReadString(entryName, "").TryParseInt32(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public UInt32 ReadUInt32(string entryName, UInt32 defaultValue)
        {
            UInt32 value = defaultValue;

            if (!ReadString(entryName, "").TryParseUInt32(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Int64 ReadInt64(string entryName, Int64 defaultValue)
        {
            Int64 value = defaultValue;

            if (!ReadString(entryName, "").TryParseInt64(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public UInt64 ReadUInt64(string entryName, UInt64 defaultValue)
        {
            UInt64 value = defaultValue;

            if (!ReadString(entryName, "").TryParseUInt64(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public DateTime ReadDateTime(string entryName, DateTime defaultValue)
        {
            DateTime value = defaultValue;
            
            if (!ReadString(entryName, "").TryParseDateTime(out value, IsoFormat)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        /// <summary>
        /// Pairs with WriteDateTime(name, format, value) when both are given the same format
        /// string.
        /// </summary>
        public DateTime ReadDateTime(string entryName, string format, DateTime defaultValue)
        {
            DateTime value = defaultValue;
                        
            if (!ReadString(entryName, "").TryParseDateTime(out value, format)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        /// <summary>
        /// The helper receives the whole array of formats in one call.
        /// </summary>
        public DateTime ReadDateTime(string entryName, string[] format, DateTime defaultValue)
        {
            DateTime value = defaultValue;
            
            if (!ReadString(entryName, "").TryParseDateTime(out value, format)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Single ReadSingle(string entryName, Single defaultValue)
        {
            Single value = defaultValue;
                        
            if (!ReadString(entryName, "").TryParseSingle(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Double ReadDouble(string entryName, Double defaultValue)
        {
            Double value = defaultValue;
            
            if (!ReadString(entryName, "").TryParseDouble(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        public Decimal ReadDecimal(string entryName, Decimal defaultValue)
        {
            Decimal value = defaultValue;
                        
            if (!ReadString(entryName, "").TryParseDecimal(out value)) {
                value = defaultValue;
                LogError(entryName, value.GetType());
            }
            return value;
        }

        /// <summary>
		/// Returns null if the entry is empty (or can't be interpreted)
		/// </summary>
		/// <param name="entryName"></param>
		/// <returns></returns>
		public MemoryStream ReadMemoryStream(string entryName) {			
			MemoryStream memoryStream = null;
			string data = this.ReadString(entryName, "");

			// An empty string covers both a missing entry and an empty value; both give null
			// without any decoding.
			if (data != "") {
				try {
					// The decoded bytes back a non-writable stream at position 0; text that isn't
					// valid Base64 makes FromBase64String throw, which is turned into null.
					memoryStream = new MemoryStream(Convert.FromBase64String(data), false);
				} catch {
					memoryStream = null;
				}
			}

			return memoryStream;
		}

        /// <summary>
        /// Returns if a section or entry exists. (Access to the ini database
        /// with a non existing section or entry causes in a to many accessing 
        /// with the may exection from 400ms to 4 minuts )
        /// </summary>
        /// <param name="sectionName">Name of the section as of the entry</param>
        /// <param name="entryName">Name of the entry name or "" when only the section returns.</param>
        /// <returns></returns>
        public bool Exists(string sectionName, string entryName) {
            // Unlike SectionExists and EntryExists, blank names don't throw here: a blank section
            // name gives false, and a blank entry name limits the check to the section. No
            // selected section is needed, but a null name still throws NullReferenceException from
            // Trim.
            bool returnValue = false;

            if (sectionName.Trim() != String.Empty) {
                returnValue = sections.ContainsKey(sectionName.Trim());

                if (returnValue) {
                    // Only check entry if specified section exists
                    if (entryName.Trim() != String.Empty) {
                        returnValue = sections[sectionName.Trim()].ContainsKey(entryName.Trim());
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Loads data from a stream containing UTF-8 data in INI format.
        /// </summary>
        public ResultClass LoadFromStream(Stream stream) {
            return LoadFromStream(stream, Encoding.UTF8);
        }

        /// <summary>
        /// Loads data from a stream containing text data in INI format.
        /// </summary>
        public ResultClass LoadFromStream(Stream stream, Encoding encoding) {
            ResultClass res = true;
            StringBuilder errorHistory = new StringBuilder();
            StreamReader reader = null;
            // Lines before the first valid header are skipped without error, because no section is
            // active yet.
            ignoreSection = true;
            // Old content is dropped before reading, so afterwards only this stream's valid lines
            // are held, even when errors are reported.
            this.sections.Clear();

            // The reader is never closed, so the stream stays open and remains the caller's to
            // dispose.
            reader = new StreamReader(stream, encoding);
            string line = "";
            int lineCount = 0;
            int errorCount = 0;
            while ((line = reader.ReadLine()) != null) {
                lineCount++;
                ResultClass lineRes = LoadLineString(line, lineCount);
                // A bad line doesn't stop the load; the result keeps that line's message as
                // ErrorMessage and, in Details, the messages of all bad lines so far, one per
                // line.
                if (!lineRes) {
                    res = lineRes;
                    errorHistory.AppendLine(res.ErrorMessage);
                    res.Details = errorHistory.ToString();
                    errorCount++;
                    // After 20 bad lines the stream is taken as not INI at all: the message is
                    // replaced by a generic one and reading stops, leaving later lines unread.
                    if (errorCount >= IniClass.MaxErrorCount) {
                        res.ErrorMessage = Texts.IniReaderErrorNoValidIniFormat;
                        res.Details = errorHistory.ToString();
                        break;
                    }
                }
            }
            // A stream without errors but without any section, such as one holding only comments
            // or only entries before any header, is reported with a no-entries message.
            if (res && this.sections.Count == 0) {
                res.ErrorMessage = Texts.IniReaderErrorNoEntrysInFile;
            }

            // Freshly loaded data counts as unchanged.
            this.isModified = false;
            return res;
        }
        /// <summary>
        /// Parses one line and updates sections, selectedSection and ignoreSection; ignoreSection
        /// carries state from one line to the next, so lines must arrive in file order.
        /// </summary>
        private ResultClass LoadLineString(string str, int rowNumber) {
            ResultClass res = true;

            String entryName = "";
            String entryValue = "";
            String line = "";
            String newSectionName = "";

            /**********************************/
            // Read section name
            line = str.Trim();
            // Comment lines are ignored
            if (line != String.Empty && line[0] != '#' && line[0] != ';') {
                if (line[0] == '[') {
                    // A '[' line without a closing ']' is an error but leaves ignoreSection as it
                    // was, so the entries that follow still go into the previous section.
                    if (line[line.Length - 1] != ']') {
                        res.ErrorMessage = String.Format(Texts.IniReaderErrorClosedBracket, rowNumber);
                    } else {
                        newSectionName = line.Substring(1, line.Length - 2).Trim();
                        // Set before the checks, so after an empty or repeated header every entry
                        // up to the next valid header is skipped instead of landing in the
                        // previous section.
                        ignoreSection = true;
                        if (newSectionName == String.Empty) {
                            res.ErrorMessage = String.Format(Texts.IniReaderErrorNoSectionName, rowNumber);
                        } else if (SectionExists(newSectionName)) {
                            res.ErrorMessage = String.Format(Texts.IniReaderErrorDuplicatedSectionName, rowNumber);
                        } else {
                            // SelectSection also makes this the selected section, and a name its
                            // validator rejects leaves ignoreSection true.
                            res = SelectSection(newSectionName);
                            ignoreSection = !res;
                        }
                    }
                } else {

                    /**********************************/
                    // Read entry name and its value
                    if (!ignoreSection) {

                        // Splits at the first '=', so values may contain '='; for example 'url =
                        // a=b' gives the name 'url' and the value 'a=b'.
                        int indexEq = line.IndexOf('=');
                        if (indexEq == -1) {
                            res.ErrorMessage = String.Format(Texts.IniReaderErrorMissingEqualSign, rowNumber);
                        } else if (indexEq == 0) {
                            res.ErrorMessage = String.Format(Texts.IniReaderErrorMissingEntryName, rowNumber);
                        } else {
                            entryName = line.Substring(0, indexEq).Trim();
                            entryValue = line.Substring(indexEq + 1, line.Length - indexEq - 1).Trim();
                            if (entryName == String.Empty) {
                                res.ErrorMessage = String.Format(Texts.IniReaderErrorMissingEntryName, rowNumber);
                            } else if (EntryExists(entryName)) {
                                res.ErrorMessage = String.Format(Texts.IniReaderErrorDuplicatedEntryName, rowNumber);
                            } else {
                                // '¶' in the file stands for a line break, the reverse of what
                                // SaveToStream writes.
                                this.sections[this.selectedSection].Add(entryName, entryValue.Replace("¶", "\r\n"));
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Ensures the entry exists in the selected section, adding it with an empty value but
        /// never touching an existing value; the callers then set the value.
        /// </summary>
        private ResultClass CreateEntry(string name) {
            ResultClass res = ValidateEntryName(name);
            if (res == true) {
                if (!EntryExists(name)) {
                    // The selected section may have been deleted, or dropped by a save while empty
                    SelectSection(this.selectedSection);
                    this.sections[this.selectedSection].Add(name, "");
                }
            }
            return res;
        }

        public ResultClass WriteString(string name, string value)
        {
            ResultClass res = CreateEntry(name);
            if (res) {
                // Assigns through the indexer, replacing any earlier value.
                this.sections[this.selectedSection][name] = value;
                this.isModified = true;
            }
            return res;
        }

        public ResultClass WriteEnum<T>(string name, T value)
        {
            ResultClass res = CreateEntry(name);
            if (res) {
                // ToString gives the member name, or a number for a value with no name; Enum.Parse
                // in ReadEnum accepts both.
                this.sections[this.selectedSection][name] = value.ToString();
                this.isModified = true;
            }
            return res;
        }

        public ResultClass WriteBoolean(string name, Boolean value)
        {
            // Each typed write formats the value with an extension helper and stores the resulting
            // text through WriteString.
            return WriteString(name, value.Format());
        }

        public ResultClass WriteByte(string name, Byte value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteSByte(string name, SByte value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteInt16(string name, Int16 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteUInt16(string name, UInt16 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteInt32(string name, Int32 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteUInt32(string name, UInt32 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteInt64(string name, Int64 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteUInt64(string name, UInt64 value)
        {
            return WriteString(name, value.Format());
        }

        public ResultClass WriteDateTime(string name, DateTime value)
        {
            return WriteString(name, value.Format(IsoFormat));
        }

        public ResultClass WriteDateTime(string name, string format, DateTime value)
        {
            return WriteString(name, value.Format(format));
        }

        public ResultClass WriteSingle(string name, Single value)
        {
            return WriteString(name, value.Format(IsoFormat));
        }

        public ResultClass WriteDouble(string name, Double value)
        {
            return WriteString(name, value.Format(IsoFormat));
        }

        public ResultClass WriteDecimal(string name, Decimal value)
        {
            return WriteString(name, value.Format(IsoFormat));
        } 

        /// <summary>
        /// Writes data from a provided MemoryStream.
        /// </summary>
        /// <param name="name">Name of the entry.</param>
        /// <param name="stream">MemoryStream containing data to be written</param>
        /// <returns>Returns the result of the function</returns>
        public ResultClass WriteMemoryStream(string name, MemoryStream stream) {
			if (stream == null) {
				throw new ArgumentNullException("stream");
			}
			// ToArray copies the whole content regardless of Position; Base64 without line breaks
			// keeps the value on one INI line, and ReadMemoryStream decodes it back.
			string data = Convert.ToBase64String(stream.ToArray(), Base64FormattingOptions.None);
            return WriteString(name, data); 
		}
        #endregion

        #region shared functions
        public void SaveToStream(Stream stream) {
            SaveToStream(stream, Encoding.UTF8);
        }

        public void SaveToStream(Stream stream, Encoding encoding) {
            // The writer is flushed but not disposed, so the stream stays open for the caller.
            StreamWriter writer = new StreamWriter(stream, encoding);

            List<string> section2DeleteList = new List<string>();

            // Empty sections, such as one that was only selected or was emptied by DeleteEntry,
            // are not written; they are collected instead, because removing them inside this loop
            // would break the enumeration.
            foreach (string sectionKey in this.sections.Keys) {
                if (this.sections[sectionKey].Count == 0) {
                    section2DeleteList.Add(sectionKey);
                } else {
                    writer.WriteLine("[" + sectionKey + "]");

                    foreach (string entryKey in this.sections[sectionKey].Keys) {
                        // Each line reads 'name = value' with CRLF turned into '¶' to keep the
                        // value on one line; a value that already holds '¶' reads back with CRLF
                        // in its place.
                        writer.WriteLine(entryKey + " = " + this.sections[sectionKey][entryKey].Replace("\r\n", "¶"));
                    }
                }
            }
            // Let changes go out to the file
            writer.Flush();
            // Dropped only after writing; a later write to such a section goes through
            // CreateEntry, which adds it again.
            foreach (string sectionKeyEmpty in section2DeleteList) {
                this.sections.Remove(sectionKeyEmpty);
            }
            this.isModified = false;
        }

        public void DeleteSection(string name) {
            // SectionExists throws for a null or blank name. The selected section isn't cleared,
            // so a write after deleting it creates it again, empty.
            if (SectionExists(name)) {
                this.sections.Remove(name);
            }
        }

        public void DeleteEntry(string name)
        {
            // Removes only from the selected section; a missing name is ignored, but having no
            // selected section or passing a blank name makes EntryExists throw.
            if (EntryExists(name))
            {
                this.sections[this.selectedSection].Remove(name);
            }
        }

        public ResultClass SelectSection(string name) {
            // Section names are trimmed and checked by the same validator as entry names; a
            // rejected name leaves the previous selection in place.
            name = name.Trim();
            ResultClass res = ValidateEntryName(name);
            if (res) { 
                if (!SectionExists(name)) {
                    // Selecting alone creates an empty section, which SaveToStream then leaves out
                    // and removes.
                    this.sections.Add(name, new Dictionary<string, string>());
                }
                this.selectedSection = name;
            }
            return res;
        }

        public bool SectionExists(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            string strName = name.Trim();
            
            if (strName == String.Empty)
            {
                throw new ArgumentException("The parameter name can't be empty!", "name");
            }

            // The keys compare ordinally, so the match is case-sensitive.
            return this.sections.ContainsKey(strName);
        }

        public bool EntryExists(string name)
        {
            // An empty selectedSection means nothing has been selected since construction; loading
            // and deleting never reset it to empty.
            if (this.selectedSection == String.Empty)
            {
                throw new InvalidOperationException("Before calling, it must be selected an section!");
            }
            
            if (name.Trim() == String.Empty)
            {
                throw new ArgumentException("The parameter name can't be empty!", "name");
            }

            // The selected section can be missing from the dictionary after DeleteSection,
            // DeleteAll, a load or a save that dropped it; the lookup then throws and the answer
            // is false.
            try {
                return this.sections[this.selectedSection].ContainsKey(name.Trim());
            } catch {
                return false;
            }
        }

        public void DeleteAll() {
            // Leaves selectedSection and IsModified as they are; a later write adds the selected
            // section again through CreateEntry.
            this.sections.Clear();
        }
        #endregion
        #region Private attributes

        /// <summary>
        /// Messages about failed reads, added only while logErrors is set.
        /// </summary>
        private List<String> errors = new List<String>();
        /// <summary>
        /// Number of bad lines after which LoadFromStream gives up.
        /// </summary>
        private const int MaxErrorCount = 20;
        private bool logErrors;
        private bool isModified;
        /// <summary>
        /// Used only while loading: true while lines must be skipped because no valid header is
        /// active.
        /// </summary>
        private bool ignoreSection;
        /// <summary>
        /// Section that every entry operation works on; empty until SelectSection or a load selects
        /// one.
        /// </summary>
        private string selectedSection = "";

        // Default 'Dictionary' uses 'EqualityCompaired<string>.Default'
        // ...which actually uses 'ordinal'.
        private Dictionary<string, Dictionary<string, string>> sections =
                            new Dictionary<String, Dictionary<string, string>>();
        #endregion

        #region protected Functions
        /// <summary>
        /// SelectSection uses it for section names and the reads and writes use it for entry names,
        /// but LoadLineString adds parsed entries without it; overriding it changes which names are
        /// accepted.
        /// </summary>
        protected virtual ResultClass ValidateEntryName(string name) {
            return Validator.ValidateName(name);
        }
        #endregion
    }
}

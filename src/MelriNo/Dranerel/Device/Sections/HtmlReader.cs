using System;
using System.IO;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// read config file in html format
	/// </summary>
	public class HtmlReader {
		private SectionManagerClass manager;
		private GroupClass group;
		private string content; // as text, used for text parsing
		private byte[] byteContent; // as bytes, used for crc computation

		/// <summary>
		/// group may be null. ParseGroupData then takes the group from the manager by the id found
		/// in the file.
		/// </summary>
		private HtmlReader(SectionManagerClass manager, GroupClass group) {
			this.manager = manager;
			this.group = group;
		}

		/// <summary>
		/// event that is raised in case crc check failed
		/// </summary>
		public event EventHandler CrcFailed;
		

		/// <summary>
		/// raise crc failed event
		/// </summary>
		protected virtual void OnCrcFailed() {
			EventHandler handler = CrcFailed;
			if (handler != null) {
				handler(this, new EventArgs());
			}
		}
		/// <summary>
		/// These exception types exist so Parse can map each failure to its own error text.
		/// </summary>
		private class UnexpectedGroupException : Exception {
			public UnexpectedGroupException(string message) : base(message) { }
		}
		private class GroupNotSupportedException : Exception {
			public GroupNotSupportedException(string message) : base(message) { }
		}
		private class SectionsDoNotMatchException : Exception {
			public SectionsDoNotMatchException(string message) : base(message) { }
		}

		/// <summary>
		/// parse the group data
		/// 190000:8B: (group id):(number of sections):(checksum)
		/// </summary>
		/// <param name="value">string that contains the group data</param>
		private void ParseGroupData(string value) {
			if (value == null) {
				throw new FormatException("Group data missing");
			}

			StringParserClass parser = new StringParserClass(value);
			
			int groupId = (int) parser.GetNextHexPart(4);
			
			if (parser.GetNextChar() != ':') {
				throw new FormatException("Invalid group data format, missing first :");
			}
			
			int sectionCount = (int) parser.GetNextHexPart(2);
			
			if (parser.GetNextChar() != ':') {
				throw new FormatException("Invalid group data, missing second :");
			}
			
			// verify checksum : byte1 + byte2 + bytesCount
			int sum = ((groupId      ) & 0xFF) + 
					  ((groupId >> 8 ) & 0xFF) + 
					  ((sectionCount       ));
			
			// Only the low byte of the sum is stored, e.g. id 0x1234 with 3 sections: 0x34 + 0x12
			// + 0x03 = 0x49.
			if (parser.GetNextHexPart(2) != (sum & 0xFF)) {
				throw new FormatException("Invalid group data checksum");
			}
			
			// A group given by the caller is checked against the file. Otherwise the id in the
			// file decides which group is loaded.
			if (group != null) {
				// group has been set externally: verify if it matches html data
				if (group.Id != groupId) {
					throw new UnexpectedGroupException(string.Format("Group id not matches, expected {0}, found {1}", group.Id, groupId));
				}
			} else {
				// get group data from section manager
				group = manager.GetGroupById(groupId);
				if (group == null) {
					throw new GroupNotSupportedException(string.Format("Group id {0} not supported", groupId));
				}
			}
			
			if (group.Length != sectionCount) {
				throw new UnexpectedGroupException(string.Format("Group length not matches, expected {0}, found {1}", group.Length, sectionCount));
			}
		}

		/// <summary>
		/// parse the section data
		/// 43:02:A7B7:C8 : (section id):(data length):(data):(checksum)
		/// </summary>
		/// <param name="value">line that contains section data</param>
		private void ParseSectionData(string value, int sectionId) {
			if (value == null) {
				throw new FormatException("Section data missing");
			}

			StringParserClass parser = new StringParserClass(value);
			
			int readedSectionId = (int) parser.GetNextHexPart(2);
			if (readedSectionId != sectionId) {
				throw new SectionsDoNotMatchException(string.Format("Section id not matches, expected {0}, found {1}", sectionId, readedSectionId));
			}
			
			if (parser.GetNextChar() != ':') {
				throw new FormatException("Invalid section data, missing :");
			}
			
			int sectionLength = (int) parser.GetNextHexPart(2);
			int expectedSectionLength = manager.GetSectionById(readedSectionId).GetDataSize();
			// The length must equal the size the section expects before any byte is read, so
			// ReadDataFromBuffer gets exactly that many bytes.
			if (sectionLength != expectedSectionLength) {
				throw new SectionsDoNotMatchException(string.Format("Section data size not matches, expected {0}, found {1}", expectedSectionLength, sectionLength));
			}

			if (parser.GetNextChar() != ':') {
				throw new FormatException("Invalid section data, missing :");
			}
			
			BufferClass buffer = new BufferClass();
			
			// The checksum covers id, length and every data byte, e.g. id 0x10, length 2, bytes 01
			// FF: 0x10 + 0x02 + 0x01 + 0xFF = 0x112, stored as 12.
			int sum = (readedSectionId + sectionLength);
			for (int i = 0; i < sectionLength; i ++) {
				byte value2 = (byte) parser.GetNextHexPart(2);
				buffer.Writer.WriteByte(value2);
				sum += value2;
			}
			
			if (parser.GetNextChar() != ':') {
				throw new FormatException("Invalid section data, missing :");
			}
			if (parser.GetNextHexPart(2) != (sum & 0xFF)) {
				throw new FormatException("Invalid section checksum");
			}
			// Rewind so the section reads from the first byte just written.
			buffer.ResetPosition();
			// Data is handed over only after its checksum passed, but sections applied before a
			// later failing line keep their new values.
			manager.GetSectionById(readedSectionId).ReadDataFromBuffer(buffer.Reader);
		}

		/// <summary>
		/// parse the actual data
		/// </summary>
		private void ParseData() {
			// Markers are matched ignoring case, but they must include the CRLF the writer puts
			// after them.
			string dataStart = "<HeConfigData>\r\n";
			string dataEnd = "</HeConfigData>\r\n";

			int pos = content.IndexOf(dataStart, StringComparison.OrdinalIgnoreCase) + dataStart.Length;
			int endPos = content.IndexOf(dataEnd, StringComparison.OrdinalIgnoreCase);
			if (pos < 0 || endPos < pos) {
				throw new FormatException("Data missing");
			}
			StringParserClass parser = new StringParserClass(content.Substring(pos, endPos - pos));
			
			// parse group data line
			ParseGroupData(parser.GetNextLineContent());

			// parse each section line
			for (int i = 0; i < group.Length; i++) {
				// Section lines must follow in the order of the group's section ids. A line with
				// another id throws SectionsDoNotMatchException.
				ParseSectionData(parser.GetNextLineContent(), group.GetSectionId(i));
			}
		}

		private void ParseComment() {
			string commentStart = "<!-- Comment -->";
			string commentEnd = "<!-- /Comment -->";
			int pos = content.IndexOf(commentStart, StringComparison.OrdinalIgnoreCase) + commentStart.Length;
			int endPos = content.IndexOf(commentEnd, StringComparison.OrdinalIgnoreCase);
			if (pos > 0 && endPos > pos) {
				group.Comment = content.Substring(pos, endPos - pos);
			} else {
				group.Comment = "";
			}
		}

		/// <summary>
		/// compute the checksum of the current loaded text
		/// </summary>
		/// <returns>checksum as uint32</returns>
		private uint ComputeCrc() {
			string bodyStart = "<body>";
			string bodyEnd = "</body>";
			int pos = content.IndexOf(bodyStart, StringComparison.OrdinalIgnoreCase) + bodyStart.Length;
			int endPos = content.IndexOf(bodyEnd, StringComparison.OrdinalIgnoreCase);
			if (pos < 0 || endPos < pos) {
				throw new FormatException("No body for crc");
			}
			Crc32Class crc = new Crc32Class();
			for (int i = pos; i < endPos; i ++) {
				// CR and LF are skipped here as in the writer, so the CRC ignores line endings,
				// including the CRLF right after the body tag.
				byte @byte = byteContent[i];
				if (@byte != 0x0D && @byte != 0x0A) {
					// exclude CR LF
					crc.UpdateByte(@byte);
				}
			}
			return crc.Value;
		}

		private enum CrcStateEnum { Missing, Valid, Invalid }
		
		/// <summary>
		/// verify checksum of loaded html text
		/// </summary>
		/// <returns></returns>
		private CrcStateEnum VerifyCrc() {
			string crcStr = GetCrc();
			if (string.IsNullOrEmpty(crcStr)) {
				return CrcStateEnum.Missing;
			}
			try {
				uint foundCrc = crcStr.ParseUInt32(true);
				uint expectedCrc = ComputeCrc();
				if (foundCrc == expectedCrc) {
					return CrcStateEnum.Valid;
				} else {
					return CrcStateEnum.Invalid;
				}
			} catch {
				return CrcStateEnum.Invalid;
			}
		}
		
		private ResultClass HandleCrc() {
			ResultClass result = true;
			CrcStateEnum crcState = VerifyCrc();
			// When the manager does not require a CRC, a missing or wrong CRC is ignored and
			// CrcFailed is never raised.
			if (manager.CrcInHtmlRequired) {
				if (crcState == CrcStateEnum.Missing && manager.CrcInHtmlRequired) {
					result.ErrorMessage = Texts.HtmlErrorMissingCrc;
				} else if (crcState == CrcStateEnum.Invalid) {
					if (manager.TreatInvalidCrcInHtmlAsError) {
						result.ErrorMessage = Texts.HtmlErrorInvalidCrc;
					} else {
						// Here the mismatch is only reported: the result stays successful and
						// parsing goes on.
						OnCrcFailed();
					}
				}
			}
			if (!result) {
				// append info about which function threw error
				result.AddStackTraceToDetails();
			}
			return result;
		}
		
		/// <summary>
		/// parse loaded html text.
		/// </summary>
		private ResultClass Parse() {
			ResultClass result = true;
			try {
				ParseData();
				// The comment is read after the data because group may only be known once
				// ParseData has run.
				ParseComment();
			} catch (UnexpectedGroupException e) {
				result.AssignException(Texts.HtmlErrorUnexpectedGroup, e);
			} catch (GroupNotSupportedException e) {
				result.AssignException(Texts.HtmlErrorUnsupportedGroup, e);
			} catch (SectionsDoNotMatchException e) {
				result.AssignException(Texts.HtmlErrorSectionMismatch, e);
			} catch (Exception e) {
				result.AssignException(Texts.HtmlErrorInternalRead, e);
			}
			return result;
		}

		/// <summary>
		/// get crc from html header
		/// </summary>
		/// <returns></returns>
		private string GetCrc() {
			string crcStart = "<crc32>";
			string crcEnd = "</crc32>";
			int pos = content.IndexOf(crcStart, StringComparison.OrdinalIgnoreCase) + crcStart.Length;
			int endPos = content.IndexOf(crcEnd, StringComparison.OrdinalIgnoreCase);
			string value = "";
			if (pos > 0 && endPos > pos) {
				value = content.Substring(pos, endPos - pos);
			}
			// Trim drops the CRLF the writer puts around the value.
			return value.Trim();
		}
		
		/// <summary>
		/// Read config data from HTML file.
		/// </summary>
		/// <returns>result of the operation</returns>
		private ResultClass LoadAndParse(PathClass filePath) {
			MemoryStream stream;
			ResultClass result = FileUtilities.ReadMemoryStream(filePath, out stream);
			if ((bool) result) {
				byteContent = stream.ToArray();
				int length = byteContent.Length;
				char[] charContent = new char[length];
				for (int i = 0; i < length; i++) {
					// Each byte becomes the char with the same code (0 to 255), so string indices
					// equal byte indices. ComputeCrc relies on this when it uses positions found
					// in content to read byteContent.
					charContent[i] = (char) byteContent[i];
				}
				content = new string(charContent);
				// The CRC is checked before parsing, so when it counts as an error no section data
				// is read into the manager.
				result = HandleCrc();
				if (result) {
					result = Parse();
				}
			}
			return result;
		}
		
		/// <summary>
		/// read config data from HTML file with defined group 
		/// </summary>
		/// <param name="filePath">file path of HTM/HTML file with config data</param>
		/// <param name="manager">section manager</param>
		/// <param name="group">to load (should be null if not used)</param>
		/// <returns>result of the operation</returns>
		public static ResultClass LoadFromFile(PathClass filePath, SectionManagerClass manager, GroupClass group) {
			string crc = "";
			return LoadFromFile(filePath, manager, group, out crc);
		}
		
		/// <summary>
		/// read config data from HTML file with defined group 
		/// </summary>
		/// <param name="filePath">file path of HTM/HTML file with config data</param>
		/// <param name="manager">section manager</param>
		/// <param name="group">to load (should be null if not used)</param>
		/// <param name="crc">read crc from html</param>
		/// <returns>result of the operation</returns>
		public static ResultClass LoadFromFile(PathClass filePath, SectionManagerClass manager, GroupClass group, out string crc) {
			HtmlReader htmlReader = new HtmlReader(manager, group);
			ResultClass result = htmlReader.LoadAndParse(filePath);
			crc = htmlReader.GetCrc();
			return result;
		}
		
		/// <summary>
		/// read config data from HTML file with no group defined.
		/// </summary>
		/// <param name="filePath">file path of HTM/HTML file with config data</param>
		/// <param name="manager">section manager</param>
		/// <returns>result of the operation</returns>
		public static ResultClass LoadFromFile(PathClass filePath, SectionManagerClass manager) {
			return LoadFromFile(filePath, manager, null);
		}
		
		/// <summary>
		/// read config data from HTML file with no group defined.
		/// </summary>
		/// <param name="filePath">file path of HTM/HTML file with config data</param>
		/// <param name="manager">section manager</param>
		/// <param name="crc">read crc from html</param>
		/// <returns>result of the operation</returns>
		public static ResultClass LoadFromFile(PathClass filePath, SectionManagerClass manager, out string crc) {
			return LoadFromFile(filePath, manager, null, out crc);
		}
		
	}
}

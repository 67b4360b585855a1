using System;
using System.Collections.Generic;
using System.Xml;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// contains group data
	/// </summary>
	public sealed class GroupClass {
		private List<int> sectionIdList = new List<int>();

		/// <summary>
		/// Number of sections of this group
		/// </summary>
		public int Length { get { return sectionIdList.Count; } }
		
		/// <summary>
		/// get section id at index
		/// </summary>
		/// <param name="index">index</param>
		/// <returns></returns>
		public int GetSectionId(int index)
		{
			// Valid indexes are 0 to Length - 1.
			return sectionIdList[index];
		}

		/// <summary>
		/// get a readonly list of the section ids.
		/// </summary>
		/// <returns></returns>
		public IList<int> GetSectionIds()
		{
			// Callers get a read-only view of the live list, so later additions show through but
			// callers cannot change it.
			return sectionIdList.AsReadOnly();
		}

		/// <summary>
		/// get the index of a certain section id.
		/// </summary>
		/// <param name="sectionId"></param>
		/// <returns></returns>
		public int IndexOfSectionId(int sectionId)
		{
			// Returns -1 when the id is not part of this group.
			return sectionIdList.IndexOf(sectionId);
		}
		
		/// <summary>
		/// id of text for this group
		/// </summary>
		public ushort TextId { get; set; }

		/// <summary>
		/// text for this group
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// name for this group
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// id for this group
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// comment
		/// </summary>
		public string Comment { get; set; }

		public static GroupClass CreateFromBuffer(BufferReaderClass reader)
		{
			// 2 bytes id, 2 bytes text id and at least one section id; e.g. 7 bytes give 3 section
			// ids.
			if (reader.UnreadBytes < 5) {
				throw new FormatException("Invalid group buffer length");
			}
			GroupClass result = new GroupClass();
			result.Id = reader.ReadUInt16();
			result.TextId = reader.ReadUInt16();
			
			// Every remaining byte is one section id, so ids range from 0 to 255; the count is
			// taken before the loop starts reading.
			int length = reader.UnreadBytes;
			for (int i = 0; i < length; i++) {
				int sectionId = reader.ReadByte();
				result.sectionIdList.Add(sectionId);
			}
			return result;
		}

		public static GroupClass CreateFromXml(CommonXmlReaderClass reader)
		{
			char[] delimiters = { ',', ';' };
			GroupClass result = new GroupClass();
			
			int textId = reader.ReadIntAttribute("TextId", -1);
			if (textId < 0) {
				throw new System.FormatException("Invalid or missing text id for group");
			}
			// The check rejects only negatives; values above 65535 wrap in the cast, e.g. 65536
			// becomes 0.
			result.TextId = (ushort) textId;
			
			result.Id = reader.ReadIntAttribute("Id", -1) ;
			if (result.Id < 0) {
				throw new System.FormatException("Invalid or missing group id");
			}

			result.Name = reader.ReadStringAttribute("Name", "missing name");
			
			// A count of 0 gives an empty section list.
			int sectionCount = reader.ReadIntAttribute("SectionCount", -1) ;
			if (sectionCount < 0) {
				throw new System.FormatException("Invalid or missing group id");
			}
			
			StringParserClass parser = new StringParserClass(reader.ReadStringContent());
			
			// Exactly SectionCount ids are read from the element text, separated by ',' or ';';
			// e.g. "1,2;3" with count 3 gives 1, 2, 3. A non-integer entry throws a
			// FormatException.
			for (int i = 0; i < sectionCount; i++) {
				int sectionId = XmlConvert.ToInt32(parser.GetNextSubstring(delimiters));
				result.sectionIdList.Add(sectionId);
			}
			return result;
		}
	}
}

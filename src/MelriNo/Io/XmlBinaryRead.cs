/*
 * Reads a binary-encoded document from a stream by implementing the element and attribute read
 * methods of XmlReaderClass on top of a BufferReaderClass. InternalLoadFromStream creates the
 * buffer reader and checks a 32-bit header. It then passes this reader to the caller's delegate,
 * which pulls values one after another. The data carries no names or markers for individual
 * values, so the delegate must read them in exactly the order and types they were stored. Only
 * start tags carry a check value derived from the name, and end tags carry either a zero or a
 * checked section close. Failures are returned as a ResultClass instead of escaping to the caller.
 */
using System;
using System.IO;
using MelriNo.Graphic;

namespace MelriNo.Io {

	#region ---------- XmlBinaryReaderClass ----------

	/// <summary>
	/// Low level class for reading XML-documents.
	/// </summary>
	internal sealed class XmlBinaryReaderClass : XmlReaderClass {

		/// <summary>
		/// Created per load in InternalLoadFromStream and shared by every read method. It is null
		/// before the first load, so a read call made before then fails with a null reference.
		/// </summary>
		BufferReaderClass bufferReader;

		internal XmlBinaryReaderClass() { }

		#region ---------- Elements ----------

		/// <summary>
		/// Unlike the value reads, a start tag uses its name. The next UInt32 must equal the value
		/// Crc32Class.CalculateString16 computes for the name, so a mismatched or misordered tag
		/// throws here. With beginCrc true, BeginCrc is called before the tag value is consumed;
		/// this pairs with ReadEndElement(true), which fails unless EndCrc returns true.
		/// </summary>
		public override void ReadStartElement(string name, bool beginCrc) {
			if (name == null)
				throw new ArgumentNullException("name");
			if (beginCrc)
				this.bufferReader.BeginCrc();
			UInt32 crc = Crc32Class.CalculateString16(name);
			if (this.bufferReader.ReadUInt32() != crc)
				throw new InvalidDataException("Invalid Starttag: " + name);
		}

		/// <summary>
		/// There are two end-tag forms. With endCrc, the check is left to EndCrc and nothing is
		/// read here directly. Without it, the next UInt32 must be zero. The flag has to match how
		/// the element was opened and stored.
		/// </summary>
		public override void ReadEndElement(bool endCrc) {
			if (endCrc) {
				if (this.bufferReader.EndCrc() == false) {
					throw new InvalidDataException("Invalid End-Crc");
				}
			}
			else if (this.bufferReader.ReadUInt32() != 0)
				throw new InvalidDataException("Invalid Zero End-Tag");
		}

		/// <summary>
		/// The name parameter is unused by every value read in this class, since the binary data
		/// carries no names for values; position in the stream alone decides what is read.
		/// </summary>
		public override bool ReadBooleanElement(string name) {
			return this.bufferReader.ReadBoolean();
		}

		public override bool ReadBoolean32Element(string name) {
			return this.bufferReader.ReadBoolean32();
		}

		public override SByte ReadSByteElement(string name) {
			return this.bufferReader.ReadSByte();
		}

		public override Byte ReadByteElement(string name) {
			return this.bufferReader.ReadByte();
		}

		public override Int16 ReadInt16Element(string name) {
			return this.bufferReader.ReadInt16();
		}

		public override UInt16 ReadUInt16Element(string name) {
			return this.bufferReader.ReadUInt16();
		}

		public override Int32 ReadInt32Element(string name) {
			return this.bufferReader.ReadInt32();
		}

		public override UInt32 ReadUInt32Element(string name) {
			return this.bufferReader.ReadUInt32();
		}

		public override Int64 ReadInt64Element(string name) {
			return this.bufferReader.ReadInt64();
		}

		public override UInt64 ReadUInt64Element(string name) {
			return this.bufferReader.ReadUInt64();
		}

		public override Single ReadSingleElement(string name) {
			return this.bufferReader.ReadSingle();
		}

		public override Double ReadDoubleElement(string name) {
			return this.bufferReader.ReadDouble();
		}

		/// <summary>
		/// Unsized strings use the Flex16 form, and the sized overload uses Fix16 with the given
		/// length. A value has to be read with the same form it was stored in.
		/// </summary>
		public override string ReadStringElement(string name) {
			return this.bufferReader.ReadString(StringStreamingEnum.Flex16);
		}

		public override string ReadStringElement(string name, Int32 length) {
			return this.bufferReader.ReadString(StringStreamingEnum.Fix16, length);
		}

		/// <summary>
		/// The type check runs before anything is consumed, so a non-enum T leaves the stream
		/// position unchanged. The 8, 16, 32 and 64-bit variants read a Byte, UInt16, UInt32 or
		/// UInt64. Enum.ToObject accepts values matching no declared member, so a stored byte of 7
		/// becomes (T)7 even if T only defines 0 to 3.
		/// </summary>
		public override T ReadEnum8Element<T>(string name) {
			if (typeof(T).IsEnum == false) throw new ArgumentException("T must be an enumerated type");

			return (T)Enum.ToObject(typeof(T), this.bufferReader.ReadByte());
		}

		public override T ReadEnum16Element<T>(string name) {
			if (typeof(T).IsEnum == false) throw new ArgumentException("T must be an enumerated type");

			return (T)Enum.ToObject(typeof(T), this.bufferReader.ReadUInt16());
		}

		public override T ReadEnum32Element<T>(string name) {
			if (typeof(T).IsEnum == false) throw new ArgumentException("T must be an enumerated type");

			return (T)Enum.ToObject(typeof(T), this.bufferReader.ReadUInt32());
		}

		public override T ReadEnum64Element<T>(string name) {
			if (typeof(T).IsEnum == false) throw new ArgumentException("T must be an enumerated type");

			return (T)Enum.ToObject(typeof(T), this.bufferReader.ReadUInt64());
		}

		/// <summary>
		/// The date is stored as a single UInt32 and converted by the ToDateTime extension;
		/// ReadDateTimeAttribute uses the same form.
		/// </summary>
		public override DateTime ReadDateTimeElement(string name) {
			return this.bufferReader.ReadUInt32().ToDateTime();
		}

		/// <summary>
		/// Colors come back as the raw UInt32 with no conversion.
		/// </summary>
		public override UInt32 ReadColorElement(string name) {
			return this.bufferReader.ReadUInt32();
		}

		/// <summary>
		/// Min is read before max, and no ordering between them is checked, so a stored range of
		/// (5, 2) is returned as is.
		/// </summary>
		public override RangeStruct ReadRangeElement(string name) {
			double min = this.bufferReader.ReadDouble();
			double max = this.bufferReader.ReadDouble();
			return new RangeStruct(min, max);
		}

		public override PointStruct ReadPointElement(string name) {
			PointStruct point;
			// Two Singles, X first, then Y.
			point.X = this.bufferReader.ReadSingle();
			point.Y = this.bufferReader.ReadSingle();
			return point;
		}

		public override LineStruct ReadLineElement(string name) {
			// Reads four Singles in the order P1.X, P1.Y, P2.X, P2.Y.
			LineStruct line = new LineStruct();
			line.P1.X = this.bufferReader.ReadSingle();
			line.P1.Y = this.bufferReader.ReadSingle();
			line.P2.X = this.bufferReader.ReadSingle();
			line.P2.Y = this.bufferReader.ReadSingle();
			return line;
		}

		public override RectangleStruct ReadRectangleElement(string name) {
			RectangleStruct rectangle;
			// Stored as Left, Top, Width, Height rather than two corners, so a rectangle from
			// (1,2) to (4,6) is read as 1, 2, 3, 4.
			rectangle.Left = this.bufferReader.ReadSingle();
			rectangle.Top = this.bufferReader.ReadSingle();
			rectangle.Width = this.bufferReader.ReadSingle();
			rectangle.Height = this.bufferReader.ReadSingle();
			return rectangle;
		}

		public override MemoryStream ReadMemoryStreamElement(string name) {
			return this.bufferReader.ReadMemoryStream();
		}

		/// <summary>
		/// Array reads fill the caller's array in place. Its Length decides how many values are
		/// read, so the count must be known beforehand. A null array throws before anything is
		/// read, and an empty one reads nothing.
		/// </summary>
		public override void ReadSingleArrayElement(string name, Single[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadSingle();
			}
		}

		public override void ReadDoubleArrayElement(string name, Double[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadDouble();
			}
		}

		public override void ReadSByteArrayElement(string name, SByte[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadSByte();
			}
		}

		public override void ReadByteArrayElement(string name, Byte[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadByte();
			}
		}

		public override void ReadInt16ArrayElement(string name, Int16[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadInt16();
			}
		}

		public override void ReadUInt16ArrayElement(string name, UInt16[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadUInt16();
			}
		}

		public override void ReadInt32ArrayElement(string name, Int32[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadInt32();
			}
		}

		public override void ReadUInt32ArrayElement(string name, UInt32[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadUInt32();
			}
		}

		public override void ReadInt64ArrayElement(string name, Int64[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadInt64();
			}
		}

		public override void ReadUInt64ArrayElement(string name, UInt64[] values) {
			if (values == null) throw new ArgumentNullException("values");
			for (int i = 0; i < values.Length; i++) {
				values[i] = this.bufferReader.ReadUInt64();
			}
		}

		#endregion // Elements

		#region ---------- Attributes ----------

		/// <summary>
		/// Attribute reads consume the stream exactly like the matching element reads. The binary
		/// form keeps no distinction between the two, so only the order of calls matters.
		/// </summary>
		public override bool ReadBooleanAttribute(string name) {
			return this.bufferReader.ReadBoolean();
		}

		public override bool ReadBoolean32Attribute(string name) {
			return this.bufferReader.ReadBoolean32();
		}

		public override SByte ReadSByteAttribute(string name) {
			return this.bufferReader.ReadSByte();
		}

		public override Byte ReadByteAttribute(string name) {
			return this.bufferReader.ReadByte();
		}

		public override Int16 ReadInt16Attribute(string name) {
			return this.bufferReader.ReadInt16();
		}

		public override UInt16 ReadUInt16Attribute(string name) {
			return this.bufferReader.ReadUInt16();
		}

		public override Int64 ReadInt64Attribute(string name) {
			return this.bufferReader.ReadInt64();
		}

		public override UInt64 ReadUInt64Attribute(string name) {
			return this.bufferReader.ReadUInt64();
		}

		public override Int32 ReadInt32Attribute(string name) {
			return this.bufferReader.ReadInt32();
		}

		public override UInt32 ReadUInt32Attribute(string name) {
			return this.bufferReader.ReadUInt32();
		}

		public override Single ReadSingleAttribute(string name) {
			return this.bufferReader.ReadSingle();
		}

		public override Double ReadDoubleAttribute(string name) {
			return this.bufferReader.ReadDouble();
		}

		public override String ReadStringAttribute(string name) {
			return this.bufferReader.ReadString(StringStreamingEnum.Flex16);
		}

		public override String ReadStringAttribute(string name, Int32 length) {
			return this.bufferReader.ReadString(StringStreamingEnum.Fix16, length);
		}

		public override DateTime ReadDateTimeAttribute(string name) {
			return this.bufferReader.ReadUInt32().ToDateTime();
		}

		public override UInt32 ReadColorAttribute(string name) {
			return this.bufferReader.ReadUInt32();
		}

		/// <summary>
		/// Delegates to the element version, so the enum type check also applies to attributes.
		/// </summary>
		public override T ReadEnum8Attribute<T>(string name) {
			return this.ReadEnum8Element<T>(name);
		}

		public override T ReadEnum16Attribute<T>(string name) {
			return this.ReadEnum16Element<T>(name);
		}

		public override T ReadEnum32Attribute<T>(string name) {
			return this.ReadEnum32Element<T>(name);
		}

		public override T ReadEnum64Attribute<T>(string name) {
			return this.ReadEnum64Element<T>(name);
		}


		#endregion // Attributes

		/// <summary>
		/// Each call creates a new buffer reader, replacing any earlier one. UserException messages
		/// are passed through to the result. Any other exception, including the
		/// InvalidDataException thrown by the tag checks, is reported with the generic error text
		/// and the exception attached.
		/// </summary>
		protected override ResultClass InternalLoadFromStream(Stream stream, XmlReadDelegate readMethod) {
			try {
				this.bufferReader = new BufferReaderClass(stream);
				// The stream must start with this fixed 32-bit value. It is consumed here, so
				// readMethod starts at the first stored value; on a mismatch, readMethod is never
				// called.
				if (this.bufferReader.ReadUInt32() != 0xBAFCCBBB)
					return new ResultClass(Texts.ErrorXmlBinaryReadNoValidFormat);
				readMethod(this);
			}
			catch (UserException ex) { return new ResultClass(ex.Message, ex); }
			catch (Exception ex) { return new ResultClass(Texts.ErrorNonSpecific, ex); }
			// Reached only after the header matched and readMethod returned without throwing.
			return new ResultClass(true);
		}
	}

	#endregion // XmlBinaryReaderClass
}

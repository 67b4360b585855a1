using System;
using System.Text;
using System.IO;
using System.Xml;
using MelriNo.Graphic;

namespace MelriNo.Io {
	#region class XmlTextWriterClass

	/// <summary>
	/// Class to write XML text values to a stream.
	/// </summary>
	internal sealed class XmlTextWriterClass : XmlWriterClass {

		#region private data

		// The encoding used for string elements
		private Encoding encoding;

		// The base writer used internally
		private XmlWriter baseWriter = null;

		// Are we currently writing an empty value?
		private bool isEmpty = false;

		// The indentation level we are at
		private int paddingLevel = 0;

		#endregion

		#region public methods

		/// <summary>
		/// The public constructor for this class.
		/// </summary>
		/// <param name="encoding">The encoding to use when converting
		/// between strings and byte arrays</param>
		internal XmlTextWriterClass(Encoding encoding) : base() {
			// baseWriter stays null until InternalSaveToStream creates it, so the Write methods
			// can only be used from within the delegate passed there.
			this.encoding = encoding;
		}

		/// <summary>
		/// Write a beginning of an element.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="beginCrc">CRC is started</param>
		public override void WriteStartElement(string name, bool beginCrc) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartElement(name);
			// This is one flag, not one per level. It is set on every start and cleared by any
			// value, nested element or text written inside, so it only tells whether the innermost
			// open element has content yet.
			isEmpty = true;
			// paddingLevel counts the elements opened through this method and only feeds the
			// indentation of array lists. It stays correct only while every start is matched by a
			// WriteEndElement.
			paddingLevel ++;

		}

		/// <summary>
		/// Write an end of an element.
		/// </summary>
		/// <param name="endCrc">CRC is finished</param>
		public override void WriteEndElement(bool endCrc) {
			// Writing an empty string gives the open element text content, so the base writer
			// closes it with a full end tag instead of the short self-closing form. An element
			// started here with nothing in it still comes out as a start and end tag pair.
			if (isEmpty) {
				baseWriter.WriteString("");
			}
			baseWriter.WriteEndElement();
			// Clearing here matters for the parent, which now contains this child, so its own end
			// must not add the empty string.
			isEmpty = false;
			paddingLevel --;
		}

		/// <summary>
		/// Write an element with type bool.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteBooleanElement(string name, bool value) {
			// The enclosing element now has content, so its end tag must not add the empty string.
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type boolean (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteBoolean32Element(string name, bool value) {
			this.WriteBooleanElement(name, value);
		}

		/// <summary>
		/// Write an element with type int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt32Element(string name, int value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type unsigned int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt32Element(string name, uint value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			// XmlWriter.WriteValue has no uint overload. A long holds every uint exactly, e.g.
			// 4294967295 is written as 4294967295.
			baseWriter.WriteValue((long) value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type signed byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteSByteElement(string name, sbyte value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			// Widened to int to use the integer overload. All sbyte, byte, short and ushort values
			// fit.
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndElement();
		}
		
		/// <summary>
		/// Write an element with type unsigned byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteByteElement(string name, byte value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type signed short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt16Element(string name, short value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type unsigned short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt16Element(string name, ushort value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type signed long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt64Element(string name, long value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type unsigned long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt64Element(string name, ulong value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			// XmlWriter.WriteValue has no ulong overload, and long tops out at
			// 9223372036854775807. A decimal holds the full range, so 18446744073709551615 is
			// written exactly.
			baseWriter.WriteValue((decimal) value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type float.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteSingleElement(string name, float value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();	
		}

		/// <summary>
		/// Write an element with type double.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteDoubleElement(string name, double value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();	
		}

		/// <summary>
		/// Write an element with type string.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteStringElement(string name, string value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			// Null is rejected, and an empty string writes an element with no text.
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			// CRLF pairs become a single carriage return before writing, e.g. "a\r\nb" is written
			// as "a\rb". A lone "\n", such as the breaks in array lists, is left as it is.
			value = value.Replace("\r\n", "\r");
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();	
		}

		/// <summary>
		/// Write an element with type string with specific length.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		/// <param name="length">The length of value to write</param>
		public override void WriteStringElement(string name, string value, int length) {
			// The whole value is written whatever the length, since text output has no fixed field
			// width.
			this.WriteStringElement(name, value);
		}

		/// <summary>
		/// Write a simple string
		/// </summary>
		/// <param name="value">The value to write</param>
		public override void WriteString(string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			baseWriter.WriteString(value);
			// Text written directly also counts as content of the open element.
			isEmpty = false;
		}

		/// <summary>
		/// Write an element with type date and time.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteDateTimeElement(string name, DateTime value) {
			isEmpty = false;
			baseWriter.WriteStartElement(name);
			// XmlWriter writes the value in the XML Schema dateTime form rather than a
			// culture-specific one.
			baseWriter.WriteValue(value);
			baseWriter.WriteEndElement();
		}

		/// <summary>
		/// Write an element with type color identifier.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteColorElement(string name, uint value) {
			isEmpty = false;
			string xmlValue = FormatExtensions.FormatColor(value);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type enumerated 8 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum8Element<T>(string name, T value) {
			// The enum requirement is checked at run time, and a non-enum T throws before anything
			// is written.
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}
			isEmpty = false;
			// Enum.ToString gives the member name, a number for an undefined value, and
			// comma-separated names for combined flags.
			this.WriteStringElement(name, value.ToString());
		}

		/// <summary>
		/// Write an element with type enumerated 16 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum16Element<T>(string name, T value) {
			// In text form the width does not show, so every enum size writes the same name as the
			// 8-bit version.
			this.WriteEnum8Element<T>(name, value);
		}

		/// <summary>
		/// Write an element with type enumerated 32 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum32Element<T>(string name, T value) {
			this.WriteEnum8Element<T>(name, value);
		}

		/// <summary>
		/// Write an element with type enumerated 64 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum64Element<T>(string name, T value) {
			this.WriteEnum8Element<T>(name, value);
		}

		/// <summary>
		/// Write an element with type range.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteRangeElement(string name, RangeStruct value) {
			isEmpty = false;
			// Bounds are written lower then upper, separated by one space, in XmlConvert's
			// culture-independent format, e.g. 3 and 7 give "3 7".
			string xmlValue = XmlConvert.ToString(value.LowerValue) + " " +
				XmlConvert.ToString(value.UpperValue);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type line.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteLineElement(string name, LineStruct value) {
			isEmpty = false;
			// Start point first, then end point, giving "x1 y1 x2 y2", e.g. (0,0) to (5,2) gives
			// "0 0 5 2".
			string xmlValue = XmlConvert.ToString(value.P1.X) + " " +
				XmlConvert.ToString(value.P1.Y) + " " + 
				XmlConvert.ToString(value.P2.X) + " " +
				XmlConvert.ToString(value.P2.Y);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type rectangle.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteRectangleElement(string name, RectangleStruct value) {
			isEmpty = false;
			// The order is left, top, width, height, not two corners, e.g. left 1, top 2, width
			// 10, height 5 gives "1 2 10 5".
			string xmlValue = XmlConvert.ToString(value.Left) + " " +
				XmlConvert.ToString(value.Top) + " " +
				XmlConvert.ToString(value.Width) + " " +
				XmlConvert.ToString(value.Height);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type point.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WritePointElement(string name, PointStruct value) {
			isEmpty = false;
			// X then Y, one space apart, e.g. 3 and 4 give "3 4".
			string xmlValue = XmlConvert.ToString(value.X) + " " +
				XmlConvert.ToString(value.Y);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type memory stream.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="stream">The stream value to write.</param>
		public override void WriteMemoryStreamElement(string name, MemoryStream stream) {
			if (stream == null) {
				throw new ArgumentNullException("stream");
			}
			// ToArray copies the whole content regardless of the stream's current position.
			// InsertLineBreaks separates lines with "\r\n", which WriteStringElement then reduces
			// to "\r". An empty stream gives an empty string.
			string xmlValue = Convert.ToBase64String(
				stream.ToArray(), Base64FormattingOptions.InsertLineBreaks);
			this.WriteStringElement(name, xmlValue);
		}

		/// <summary>
		/// Write a list padding to the string builder
		/// </summary>
		/// <param name="sb">The string builder to write to</param>
		/// <param name="i">The index of the element as part of list</param>
		/// <param name="paddingLevel">The padding level to write with</param>
		private void DoListPadding(StringBuilder sb, int i, int paddingLevel) {
			if (sb == null) {
				throw new ArgumentNullException("sb");
			}
			// The value at index 0 and every 20th value after it start a new line, indented by two
			// spaces per level. The rest are separated by one space. For example, at paddingLevel
			// 1 with 25 values, items 0 and 20 are preceded by a newline and 2 spaces and the
			// others by a single space.
			if ((i%20) == 0) {
				sb.Append("\n");
				sb.Append(' ', paddingLevel * 2);
			} else {
				sb.Append(' ');
			}
		}

		/// <summary>
		/// Write an element with an array of unsigned integers.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteUInt32ArrayElement(string name, uint[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			// Cleared up front so the enclosing element counts as having content.
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				// Values sit one level deeper than the element that holds them, e.g. with one
				// element open they are indented by 4 spaces.
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			// Passing index 0 forces a newline, so the closing tag goes on its own line, indented
			// one level less than the values. With an empty array this newline and indentation is
			// the whole element text.
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of integers.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteInt32ArrayElement(string name, int[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of unsigned bytes.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteByteArrayElement(string name, byte[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of signed bytes.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteSByteArrayElement(string name, sbyte[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of unsigned shorts.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteUInt16ArrayElement(string name, ushort[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of signed shorts.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteInt16ArrayElement(string name, short[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());

		}

		/// <summary>
		/// Write an element with an array of signed longs.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteInt64ArrayElement(string name, long[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of unsigned longs.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteUInt64ArrayElement(string name, ulong[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of floats.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteSingleArrayElement(string name, float[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an element with an array of doubles.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public override void WriteDoubleArrayElement(string name, double[] values) {
			if (values == null) {
				throw new ArgumentNullException("values");
			}
			isEmpty = false;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < values.Length; i ++) {
				this.DoListPadding(sb, i, paddingLevel + 1);
				sb.Append(XmlConvert.ToString(values[i]));
			}
			this.DoListPadding(sb, 0, paddingLevel);
			this.WriteStringElement(name, sb.ToString());
		}

		/// <summary>
		/// Write an attribute with type bool.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteBooleanAttribute(string name, bool value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an element with type boolean (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteBoolean32Attribute(string name, bool value) {
			this.WriteBooleanAttribute(name, value);
		}

		/// <summary>
		/// Write an element with type color identifier.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteColorAttribute(string name, uint value) {
			isEmpty = false;
			string xmlValue = FormatExtensions.FormatColor(value);
			this.WriteStringAttribute(name, xmlValue);
		}

		/// <summary>
		/// Write an element with type enumerated (8 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum8Attribute<T>(string name, T value) {
			if (!typeof(T).IsEnum) {
				throw new ArgumentException("T must be an enumerated type");
			}
			isEmpty = false;
			this.WriteStringAttribute(name, value.ToString());
		}

		/// <summary>
		/// Write an element with type enumerated (16 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum16Attribute<T>(string name, T value) {
			// As with elements, every enum width is written as its name.
			this.WriteEnum8Attribute<T>(name, value);
		}

		/// <summary>
		/// Write an element with type enumerated (32 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum32Attribute<T>(string name, T value) {
			this.WriteEnum8Attribute<T>(name, value);
		}

		/// <summary>
		/// Write an element with type enumerated (64 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteEnum64Attribute<T>(string name, T value) {
			this.WriteEnum8Attribute<T>(name, value);
		}

		/// <summary>
		/// Write an attribute with type int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt32Attribute(string name, int value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type unsigned int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt32Attribute(string name, uint value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			// Same widening as for elements, so values above int.MaxValue keep their exact digits.
			baseWriter.WriteValue((long) value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type float.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteSingleAttribute(string name, float value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();			
		}

		/// <summary>
		/// Write an attribute with type double.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteDoubleAttribute(string name, double value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();			
		}

		/// <summary>
		/// Write an attribute with type string.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteStringAttribute(string name, string value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type string with specific length
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		/// <param name="length">The length of value to write</param>
		public override void WriteStringAttribute(string name, string value, int length) {
			this.WriteStringAttribute(name, value);
		}

		/// <summary>
		/// Write an attribute with type date and time.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteDateTimeAttribute(string name, DateTime value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type signed byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteSByteAttribute(string name, sbyte value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue((int)value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type unsigned byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteByteAttribute(string name, byte value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type signed short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt16Attribute(string name, short value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type unsigned short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt16Attribute(string name, ushort value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue((int) value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type signed long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteInt64Attribute(string name, long value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			baseWriter.WriteValue(value);
			baseWriter.WriteEndAttribute();
		}

		/// <summary>
		/// Write an attribute with type unsigned long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public override void WriteUInt64Attribute(string name, ulong value) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			baseWriter.WriteStartAttribute(name);
			// Same as for elements: decimal keeps the full ulong range exact.
			baseWriter.WriteValue((decimal) value);
			baseWriter.WriteEndAttribute();
		}

		#endregion

		#region internal result methods

		/// <summary>
		/// Gets the exception result for a SaveToStream-Method.
		/// </summary>
		/// <param name="e">Exception to wrap</param>
		/// <returns>Result for exception</returns>
		private static ResultClass GetSaveToStreamExceptionResult(Exception e) {
			ResultClass r = (ResultClass) true;
			string errorString;
			// ArgumentNullException and InvalidOperationException each get their own text.
			// ObjectDisposedException derives from InvalidOperationException and so also takes the
			// second text, and everything else falls to the non-specific one.
			if (e is ArgumentNullException) {
				errorString = Texts.XmlTextSaveToStreamArgumentNullException;
			} else if (e is InvalidOperationException) {
				errorString = Texts.XmlTextSaveToStreamInvalidOperationException;
			} else {
				errorString = Texts.XmlTextSaveToStreamNonSpecificError;
			}
			r.AssignException(errorString, e);
			return r;
		}

		#endregion

		#region protected methods

		/// <summary>
		/// Method to deploy an XML tree to a stream.
		/// </summary>
		/// <param name="stream">The stream where to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		protected override ResultClass InternalSaveToStream(Stream stream,
			XmlWriteDelegate writeMethod) {

			ResultClass r = (ResultClass) true;
			try {
				// Create XmlWriterSettings object
				XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.Indent = true;
				// Two spaces per level, the same unit DoListPadding uses for list lines.
				xmlWriterSettings.IndentChars = "  ";
				// The encoding given to the constructor decides how the output is encoded into
				// bytes.
				xmlWriterSettings.Encoding = this.encoding;
				// Entitize writes line-break characters as character references where needed, so a
				// normalizing reader gets back the same line breaks the value held.
				xmlWriterSettings.NewLineHandling = NewLineHandling.Entitize;

				// The inner finally closes the writer even when writeMethod throws, and the outer
				// catch then turns the exception into a result.
				try {
					// Create XmlWriter object
					baseWriter = System.Xml.XmlWriter.Create(stream, xmlWriterSettings);			
					
					// invoke passed write method
					writeMethod(this);

					// Flush XmlWriter object
					baseWriter.Flush();
				} finally {
					if (baseWriter != null) {
						// With default settings CloseOutput is false, so closing the writer
						// flushes and releases it but leaves the caller's stream open.
						baseWriter.Close();
					}
				}
			} catch (Exception e) {
				// Any failure is returned as a result instead of reaching the caller. This
				// includes the ArgumentNullException thrown by the write methods.
				r = XmlTextWriterClass.GetSaveToStreamExceptionResult(e);
			}
			return r;
		}

		#endregion

	}
	
	#endregion

}

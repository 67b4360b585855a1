using System;
using System.IO;
using System.Text;
using MelriNo.Graphic;

namespace MelriNo.Io {
	
	#region class XmlWriterClass

	/// <summary>
	/// Abstract base class to write XML values to a stream.
	/// </summary>
	public abstract class XmlWriterClass {

		#region public write element methods

		/// <summary>
		/// Write a begin of an element.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="beginCrc">CRC is started</param>
		public abstract void WriteStartElement(string name, bool beginCrc);


		/// <summary>
		/// Write an end of an element.
		/// </summary>
		/// <param name="endCrc">CRC is finished</param>
		public abstract void WriteEndElement(bool endCrc);

		/// <summary>
		/// Write an beginning of an element without CRC.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		public void WriteStartElement(string name) {
			// This is the short form for elements without CRC. Derived writers only implement the
			// two-argument overload, and both short forms funnel into it with false.
			this.WriteStartElement(name, false);
		}

		/// <summary>
		/// Write an end of an element without CRC.
		/// </summary>
		public void WriteEndElement() {
			// This matches the short start form above and passes false to the two-argument
			// overload that derived writers implement.
			this.WriteEndElement(false);
		}


		/// <summary>
		/// Write an element with type bool.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteBooleanElement(string name, bool value);


		/// <summary>
		/// Write an element with type boolean (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteBoolean32Element(string name, bool value);

		/// <summary>
		/// Write an element with type color identifier.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteColorElement(string name, uint value);

		/// <summary>
		/// Write an element with type signed byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteSByteElement(string name, sbyte value);

		/// <summary>
		/// Write an element with type unsigned byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteByteElement(string name, byte value);

		/// <summary>
		/// Write an element with type signed short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt16Element(string name, short value);

		/// <summary>
		/// Write an element with type unsigned short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt16Element(string name, ushort value);

		/// <summary>
		/// Write an element with type signed int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt32Element(string name, int value);

		/// <summary>
		/// Write an element with type unsigned int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt32Element(string name, uint value);

		/// <summary>
		/// Write an element with type signed long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt64Element(string name, long value);

		/// <summary>
		/// Write an element with type unsigned long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt64Element(string name, ulong value);

		/// <summary>
		/// Write an element with type float.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteSingleElement(string name, float value);	

		/// <summary>
		/// Write an element with type double.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteDoubleElement(string name, double value);	

		/// <summary>
		/// Write an element with type string.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteStringElement(string name, string value);

		/// <summary>
		/// Write an element with type string with specific length.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		/// <param name="length">The length of value to write</param>
		public abstract void WriteStringElement(string name, string value, int length);

		/// <summary>
		/// Write a simple string
		/// </summary>
		/// <param name="value">The value to write</param>
		public abstract void WriteString(string value);

		/// <summary>
		/// Write an element with type date and time.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteDateTimeElement(string name, DateTime value);

		/// <summary>
		/// Write an element with type enumerated 8 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum8Element<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 16 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum16Element<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 32 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum32Element<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 64 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum64Element<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type range.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteRangeElement(string name, RangeStruct value);

		/// <summary>
		/// Write an element with type rectangle.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteRectangleElement(string name, RectangleStruct value);

		/// <summary>
		/// Write an element with type line.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteLineElement(string name, LineStruct value);

		/// <summary>
		/// Write an element with type point.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WritePointElement(string name, PointStruct value);

		/// <summary>
		/// Write an element with type memory stream.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="stream">The stream value to write.</param>
		public abstract void WriteMemoryStreamElement(string name, MemoryStream stream);

		/// <summary>
		/// Write an element with an array of signed bytes.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteSByteArrayElement(string name, sbyte[] values);

		/// <summary>
		/// Write an element with an array of unsigned bytes.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteByteArrayElement(string name, byte[] values);

		/// <summary>
		/// Write an element with an array of signed shorts.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteInt16ArrayElement(string name, short[] values);

		/// <summary>
		/// Write an element with an array of unsigned shorts.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteUInt16ArrayElement(string name, ushort[] values);

		/// <summary>
		/// Write an element with an array of unsigned 32bit integers.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteUInt32ArrayElement(string name, uint[] values);

		/// <summary>
		/// Write an element with an array of 32bit integers.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteInt32ArrayElement(string name, int[] values);

		/// <summary>
		/// Write an element with an array of signed longs.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteInt64ArrayElement(string name, long[] values);

		/// <summary>
		/// Write an element with an array of unsigned longs.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteUInt64ArrayElement(string name, ulong[] values);

		/// <summary>
		/// Write an element with an array of floats.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteSingleArrayElement(string name, float[] values);

		/// <summary>
		/// Write an element with an array of doubles.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="values">The array value to write.</param>
		public abstract void WriteDoubleArrayElement(string name, double[] values);

		#endregion

		#region public write attribute methods

		/// <summary>
		/// Write an attribute with type bool.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteBooleanAttribute(string name, bool value);


		/// <summary>
		/// Write an element with type boolean (32 Bit).
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteBoolean32Attribute(string name, bool value);

		/// <summary>
		/// Write an element with type color identifier.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteColorAttribute(string name, uint value);

		/// <summary>
		/// Write an element with type enumerated 8 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum8Attribute<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 16 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum16Attribute<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 32 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum32Attribute<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an element with type enumerated 64 bit.
		/// </summary>
		/// <param name="name">The name of the element to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteEnum64Attribute<T>(string name, T value)
			where T : struct, IConvertible;

		/// <summary>
		/// Write an attribute with type signed byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteSByteAttribute(string name, sbyte value);

		/// <summary>
		/// Write an attribute with type unsigned byte (8 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteByteAttribute(string name, byte value);

		/// <summary>
		/// Write an attribute with type signed short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt16Attribute(string name, short value);

		/// <summary>
		/// Write an attribute with type unsigned short (16 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt16Attribute(string name, ushort value);

		/// <summary>
		/// Write an attribute with type int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt32Attribute(string name, int value);

		/// <summary>
		/// Write an attribute with type unsigned int (32 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt32Attribute(string name, uint value);

		/// <summary>
		/// Write an attribute with type signed long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteInt64Attribute(string name, long value);

		/// <summary>
		/// Write an attribute with type unsigned long (64 Bit).
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteUInt64Attribute(string name, ulong value);

		/// <summary>
		/// Write an attribute with type float.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteSingleAttribute(string name, float value);	

		/// <summary>
		/// Write an attribute with type double.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteDoubleAttribute(string name, double value);	

		/// <summary>
		/// Write an attribute with type string.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteStringAttribute(string name, string value);

		/// <summary>
		/// Write an attribute with type string with specific length
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		/// <param name="length">The length of value to write</param>
		public abstract void WriteStringAttribute(string name, string value, int length);

		/// <summary>
		/// Write an attribute with type date and time.
		/// </summary>
		/// <param name="name">The name of the attribute to write.</param>
		/// <param name="value">The value to write.</param>
		public abstract void WriteDateTimeAttribute(string name, DateTime value);

		#endregion

		#region protected methods

		/// <summary>
		/// Method to deploy an XML tree to a stream.
		/// </summary>
		/// <param name="stream">The stream where to store XML to.</param>
		/// <param name="writeMethod">Method to write XML tree.</param>
		/// <returns>Result if task was successfully executed.</returns>
		protected abstract ResultClass InternalSaveToStream(
			Stream stream, XmlWriteDelegate writeMethod);

		/// <summary>
		/// Method to deploy an XML tree to a file.
		/// </summary>
		/// <param name="filePath">The path were to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		protected ResultClass InternalSaveToFile(PathClass filePath,
			XmlWriteDelegate writeMethod) {

			// The stream is declared outside the try block so it can still be closed after the
			// catch has run. It stays null when the FileStream constructor throws, and the null
			// check below then skips the close.
			FileStream stream = null;
			// The result comes from whichever branch runs. A successful write passes on the
			// derived writer's own result unchanged. A failure gets the result built from the
			// exception.
			ResultClass r = (ResultClass) true;

			try {
				// FileMode.Create makes a new file, or cuts an existing file at that path down to
				// zero length before writing. So an existing file has already lost its contents if
				// the write later fails.
				stream = new FileStream((string) filePath, FileMode.Create);
				// This call runs the caller's delegate, so an exception thrown from inside
				// writeMethod is also caught below. It becomes a result and does not reach the
				// caller.
				r = this.InternalSaveToStream(stream, writeMethod);
			} catch (Exception e) {
				// Every exception type is turned into a result here, whether it comes from opening
				// the file, from the path conversion or from writing. Callers of the file save
				// methods therefore check the returned result rather than catching exceptions.
				r = FileUtilities.GetSaveToFileExceptionResult(e, filePath);
			}

			// Closing happens after the try/catch, so it runs on both success and handled failure.
			// Closing a FileStream also flushes its buffer. Any bytes still buffered reach the
			// file only at this point, after the result has already been decided.
			if (stream != null) {
				stream.Close();
			}

			// A failure shows up in the returned result rather than as an exception for the cases
			// caught above. Callers must not assume the file exists or is complete unless the
			// result reports success.
			return r;
		}

		#endregion

		#region public static save methods

		/// <summary>
		/// Method to deploy an XML text tree to a stream with UTF-8 encoding.
		/// </summary>
		/// <param name="stream">The stream where to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToTextStream(Stream stream,
			XmlWriteDelegate writeMethod) {
			// UTF-8 is the default for text output written to a stream. The file overload picks
			// its default separately, so changing the default in one place does not change the
			// other.
			return XmlWriterClass.SaveToTextStream(stream, writeMethod, Encoding.UTF8);
		}

		/// <summary>
		/// Method to deploy an XML text tree to a stream with specific encoding.
		/// </summary>
		/// <param name="stream">The stream where to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <param name="encoding">The encoding used to store strings</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToTextStream(Stream stream,
			XmlWriteDelegate writeMethod, Encoding encoding) {
			// A new text writer is built for every call, so no writer state carries over from one
			// save to the next. The protected InternalSaveToStream is reached only through these
			// static entry points. This method does not close the passed stream itself.
			return (new XmlTextWriterClass(encoding)).InternalSaveToStream(
				stream, writeMethod);
		}

		/// <summary>
		/// Method to deploy an XML text tree to a file with UTF-8 encoding.
		/// </summary>
		/// <param name="filePath">The path were to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToTextFile(PathClass filePath,
			XmlWriteDelegate writeMethod) {
			// UTF-8 is the default for text output written to a file. It is kept in step with the
			// stream overload only by hand.
			return XmlWriterClass.SaveToTextFile(
				filePath, writeMethod, Encoding.UTF8);
		}

		/// <summary>
		/// Method to deploy an XML text tree to a file with specific encoding.
		/// </summary>
		/// <param name="filePath">The path were to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <param name="encoding">The encoding used to store strings</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToTextFile(PathClass filePath,
			XmlWriteDelegate writeMethod, Encoding encoding) {

			// The file path goes through InternalSaveToFile, which opens and closes the file and
			// turns exceptions into results. The stream overloads have no such catch at this
			// level.
			XmlTextWriterClass xmlWriter = new XmlTextWriterClass(encoding);
			// The file is opened with the writer's own encoding setting already in place. The
			// encoding is fixed when the writer is constructed and is not passed per call.
			return xmlWriter.InternalSaveToFile(filePath, writeMethod);
		}

		/// <summary>
		/// Method to deploy an XML binary tree to a stream.
		/// </summary>
		/// <param name="stream">The stream where to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToBinaryStream(Stream stream,
			XmlWriteDelegate writeMethod) {
			// The binary writer takes no encoding, so there is only one stream overload for binary
			// output. This method does not close the passed stream itself.
			return (new XmlBinaryWriterClass()).InternalSaveToStream(stream, writeMethod);
		}

		/// <summary>
		/// Method to deploy an XML binary tree to a file.
		/// </summary>
		/// <param name="filePath">The path were to store XML to</param>
		/// <param name="writeMethod">Method to write XML tree</param>
		/// <returns>Result if task was successfully executed</returns>
		public static ResultClass SaveToBinaryFile(PathClass filePath,
			XmlWriteDelegate writeMethod) {

			// A new binary writer is created for each save, so consecutive saves share no writer
			// state.
			XmlBinaryWriterClass xmlWriter = new XmlBinaryWriterClass();
			// This shares the same file handling as the text file save: create or truncate, write
			// through the delegate, close, and turn exceptions into a result.
			return xmlWriter.InternalSaveToFile(filePath, writeMethod);
		}
		#endregion
	}
	
	#endregion

}

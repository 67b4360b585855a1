/*
 * Encodes a document as a binary stream. InternalSaveToStream writes a fixed 32-bit leading value,
 * runs the caller's write delegate, and then flushes the stream. The delegate calls the Write
 * methods on this object in the order the document is laid out. Every Write method ignores its
 * name argument except WriteStartElement, which writes a 32-bit hash of the name, so the output
 * holds only values and their order alone identifies them. Attribute methods encode exactly like
 * the matching element methods. Any exception raised while saving, including one from the
 * delegate, is returned as a ResultClass instead of being thrown.
 */
using System;
using System.IO;

namespace MelriNo.Io
{
  internal sealed class XmlBinaryWriterClass : XmlWriterClass
  {
    #region Fields

    /// <summary>
    /// Created anew by each InternalSaveToStream call over the target stream. Every Write method
    /// goes through it, so they work only while that call's delegate is running, and it is null
    /// before the first save.
    /// </summary>
    BufferWriterClass bufferWriter;

    #endregion

    #region Public Methods

    /// <summary>
    /// Opening an element writes the hash of its name rather than the name itself. With beginCrc
    /// set, the checksum region begins before the hash is written, so the hash is covered by it. A
    /// null name throws before anything is written.
    /// </summary>
    public override void WriteStartElement(string name, bool beginCrc)
    {
      if (name == null) throw new ArgumentNullException("name");

      if (beginCrc) bufferWriter.BeginCrc();

      uint crc32 = Crc32Class.CalculateString16(name);
      bufferWriter.WriteUInt32(crc32);
    }

    /// <summary>
    /// Closing writes exactly one of two things. With endCrc set, the buffer writer's EndCrc is
    /// called, passing true. Otherwise a 32-bit zero is written in its place.
    /// </summary>
    public override void WriteEndElement(bool endCrc)
    {
      if(endCrc)
        bufferWriter.EndCrc(endCrc);
      else
        bufferWriter.WriteUInt32(0);
    }

    /// <summary>
    /// Scalar element writers pass the value straight to the buffer writer with no tag or name.
    /// Boolean and Boolean32 differ only in which buffer-writer method encodes the bool.
    /// </summary>
    public override void WriteBooleanElement(string name, bool value)
    {
      bufferWriter.WriteBoolean(value);
    }

    public override void WriteBoolean32Element(string name, bool value)
    {
      bufferWriter.WriteBoolean32(value);
    }

    public override void WriteSByteElement(string name, sbyte value)
    {
      bufferWriter.WriteSByte(value);
    }

    public override void WriteByteElement(string name, byte value)
    {
      bufferWriter.WriteByte(value);
    }

    /// <summary>
    /// Bare string content has no binary encoding here. When called from a save delegate, this
    /// exception reaches InternalSaveToStream's catch and becomes a NotSupportedException result.
    /// </summary>
    public override void WriteString(string value)
    {
      throw new NotSupportedException();
    }

    public override void WriteInt16Element(string name, short value)
    {
      bufferWriter.WriteInt16(value);
    }

    public override void WriteUInt16Element(string name, ushort value)
    {
      bufferWriter.WriteUInt16(value);
    }

    public override void WriteInt32Element(string name, int value)
    {
      bufferWriter.WriteInt32(value);
    }

    public override void WriteUInt32Element(string name, uint value)
    {
      bufferWriter.WriteUInt32(value);
    }

    public override void WriteInt64Element(string name, long value)
    {
      bufferWriter.WriteInt64(value);
    }

    public override void WriteUInt64Element(string name, ulong value)
    {
      bufferWriter.WriteUInt64(value);
    }

    public override void WriteSingleElement(string name, float value)
    {
      bufferWriter.WriteSingle(value);
    }

    public override void WriteDoubleElement(string name, double value)
    {
      bufferWriter.WriteDouble(value);
    }

    /// <summary>
    /// Enum writers reject a non-enum T with ArgumentException, then convert through Convert, which
    /// throws OverflowException when the value does not fit the target width. For example, an enum
    /// value of 300 or -1 overflows here. The 16-, 32- and 64-bit variants follow the same pattern
    /// with unsigned targets, so a negative enum value overflows in each of them.
    /// </summary>
    public override void WriteEnum8Element<T>(string name, T value)
    {
      if (!typeof(T).IsEnum)
        throw new ArgumentException("T must be an enumerated type");

      bufferWriter.WriteByte(Convert.ToByte(value));
    }

    public override void WriteEnum16Element<T>(string name, T value)
    {
      if (!typeof(T).IsEnum)
        throw new ArgumentException("T must be an enumerated type");

      bufferWriter.WriteUInt16(Convert.ToUInt16(value));
    }

    public override void WriteEnum32Element<T>(string name, T value)
    {
      if (!typeof(T).IsEnum)
        throw new ArgumentException("T must be an enumerated type");

      bufferWriter.WriteUInt32(Convert.ToUInt32(value));
    }

    public override void WriteEnum64Element<T>(string name, T value)
    {
      if (!typeof(T).IsEnum)
        throw new ArgumentException("T must be an enumerated type");

      bufferWriter.WriteUInt64(Convert.ToUInt64(value));
    }

    /// <summary>
    /// Variable-length strings use the Flex16 mode. The overload below with a length uses Fix16 and
    /// passes that length on.
    /// </summary>
    public override void WriteStringElement(string name, string value)
    {
      bufferWriter.WriteString(value, StringStreamingEnum.Flex16);
    }

    public override void WriteStringElement(string name, string value, int length)
    {
      bufferWriter.WriteString(value, StringStreamingEnum.Fix16, length);
    }

    /// <summary>
    /// A DateTime is stored as the 32-bit value returned by its ToUInt32 extension, so each date
    /// takes four bytes.
    /// </summary>
    public override void WriteDateTimeElement(string name, DateTime value)
    {
      bufferWriter.WriteUInt32(value.ToUInt32());
    }

    public override void WriteColorElement(string name, uint value)
    {
      bufferWriter.WriteUInt32(value);
    }

    /// <summary>
    /// Composite values are written field by field in a fixed order; here the lower bound then the
    /// upper bound, as two doubles (16 bytes).
    /// </summary>
    public override void WriteRangeElement(string name, RangeStruct value)
    {
      bufferWriter.WriteDouble(value.LowerValue);
      bufferWriter.WriteDouble(value.UpperValue);
    }

    /// <summary>
    /// Left, Top, Width, Height as four singles, 16 bytes in all.
    /// </summary>
    public override void WriteRectangleElement(string name, Graphic.RectangleStruct value)
    {
      bufferWriter.WriteSingle(value.Left);
      bufferWriter.WriteSingle(value.Top);
      bufferWriter.WriteSingle(value.Width);
      bufferWriter.WriteSingle(value.Height);
    }

    /// <summary>
    /// First point X and Y, then second point X and Y.
    /// </summary>
    public override void WriteLineElement(string name, Graphic.LineStruct value)
    {
      bufferWriter.WriteSingle(value.P1.X);
      bufferWriter.WriteSingle(value.P1.Y);
      bufferWriter.WriteSingle(value.P2.X);
      bufferWriter.WriteSingle(value.P2.Y);      
    }

    public override void WritePointElement(string name, Graphic.PointStruct value)
    {
      bufferWriter.WriteSingle(value.X);
      bufferWriter.WriteSingle(value.Y);
    }

    /// <summary>
    /// The null check runs before the buffer writer is touched, so a null stream writes nothing at
    /// all.
    /// </summary>
    public override void WriteMemoryStreamElement(string name, MemoryStream stream)
    {
      if (stream == null) throw new ArgumentNullException("stream");

      bufferWriter.WriteMemoryStream(stream);
    }

    /// <summary>
    /// Array writers emit the elements one by one with no count in front. An empty array adds no
    /// bytes, and nothing in the output records how many elements were written.
    /// </summary>
    public override void WriteByteArrayElement(string name, byte[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteByte(values[i]);
    }

    public override void WriteSByteArrayElement(string name, sbyte[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteSByte(values[i]);
    }

    public override void WriteUInt16ArrayElement(string name, ushort[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteUInt16(values[i]);
    }

    public override void WriteInt16ArrayElement(string name, short[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteInt16(values[i]);
    }

    public override void WriteUInt32ArrayElement(string name, uint[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteUInt32(values[i]);
    }

    public override void WriteInt32ArrayElement(string name, int[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteInt32(values[i]);
    }

    public override void WriteInt64ArrayElement(string name, long[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteInt64(values[i]);
    }

    public override void WriteUInt64ArrayElement(string name, ulong[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteUInt64(values[i]);
    }

    public override void WriteSingleArrayElement(string name, float[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteSingle(values[i]);
    }

    public override void WriteDoubleArrayElement(string name, double[] values)
    {
      if (values == null) throw new ArgumentNullException("values");

      for (int i = 0; i < values.Length; i++)
        bufferWriter.WriteDouble(values[i]);
    }

    /// <summary>
    /// Attribute writers use the same encodings as the element writers, so in the binary form an
    /// attribute and an element of the same type look alike.
    /// </summary>
    public override void WriteBooleanAttribute(string name, bool value)
    {
      bufferWriter.WriteBoolean(value);
    }

    public override void WriteBoolean32Attribute(string name, bool value)
    {
      bufferWriter.WriteBoolean32(value);
    }

    public override void WriteColorAttribute(string name, uint value)
    {
      bufferWriter.WriteUInt32(value);
    }

    public override void WriteSByteAttribute(string name, sbyte value)
    {
      bufferWriter.WriteSByte(value);
    }

    public override void WriteByteAttribute(string name, byte value)
    {
      bufferWriter.WriteByte(value);
    }

    public override void WriteInt16Attribute(string name, short value)
    {
      bufferWriter.WriteInt16(value);
    }

    public override void WriteUInt16Attribute(string name, ushort value)
    {
      bufferWriter.WriteUInt16(value);
    }

    public override void WriteInt32Attribute(string name, int value)
    {
      bufferWriter.WriteInt32(value);
    }

    public override void WriteUInt32Attribute(string name, uint value)
    {
      bufferWriter.WriteUInt32(value);
    }

    public override void WriteInt64Attribute(string name, long value)
    {
      bufferWriter.WriteInt64(value);
    }

    public override void WriteUInt64Attribute(string name, ulong value)
    {
      bufferWriter.WriteUInt64(value);
    }

    public override void WriteSingleAttribute(string name, float value)
    {
      bufferWriter.WriteSingle(value);
    }

    public override void WriteDoubleAttribute(string name, double value)
    {
      bufferWriter.WriteDouble(value);
    }

    /// <summary>
    /// Delegating to the element version keeps the enum type check and range conversion in one
    /// place.
    /// </summary>
    public override void WriteEnum8Attribute<T>(string name, T value)
    {
      WriteEnum8Element<T>(name, value);
    }

    public override void WriteEnum16Attribute<T>(string name, T value)
    {
      WriteEnum16Element<T>(name, value);
    }

    public override void WriteEnum32Attribute<T>(string name, T value)
    {
      WriteEnum32Element<T>(name, value);
    }

    public override void WriteEnum64Attribute<T>(string name, T value)
    {
      WriteEnum64Element<T>(name, value);
    }

    public override void WriteStringAttribute(string name, string value)
    {
      bufferWriter.WriteString(value, StringStreamingEnum.Flex16);
    }

    public override void WriteStringAttribute(string name, string value, int length)
    {
      bufferWriter.WriteString(value, StringStreamingEnum.Fix16, length);
    }

    public override void WriteDateTimeAttribute(string name, DateTime value)
    {
      bufferWriter.WriteUInt32(value.ToUInt32());
    }

    #endregion

    #region Methods

    /// <summary>
    /// Maps a save exception to a message text and attaches the exception to the result. The type
    /// checks run in order and the first match wins. For example, an ArgumentNullException, being
    /// an ArgumentException, gets the argument text, while any type not listed falls through to the
    /// non-specific text.
    /// </summary>
    static ResultClass GetSaveToStreamExceptionResult(Exception e)
    {
      ResultClass result = true;

      string errorString;

      if (e is NotSupportedException)
        errorString = Texts.XmlBinarySaveToStreamNotSupportedException;
      else if (e is ObjectDisposedException)
        errorString = Texts.XmlBinarySaveToStreamObjectDisposedException;
      else if (e is ArgumentException)
        errorString = Texts.XmlBinarySaveToStreamArgumentException;
      else if (e is IOException)
        errorString = Texts.XmlBinarySaveToStreamIOException;
      else
        errorString = Texts.XmlBinarySaveToStreamNonSpecificError;

      result.AssignException(errorString, e);

      return result;
    }

    protected override ResultClass InternalSaveToStream(Stream stream, XmlWriteDelegate writeMethod)
    {
      // Starts from true and is replaced only if the try block throws.
      ResultClass result = true;

      try {
        // A fresh buffer writer per save binds all later Write calls, including those from the
        // delegate, to this stream.
        bufferWriter = new BufferWriterClass(stream);

        // This fixed value is the first thing in every saved stream, written before the document
        // body.
        bufferWriter.WriteUInt32(3137129403u);

        //       xml document body
        writeMethod(this);

        //       flush stream
        stream.Flush();
      }
      catch (Exception e) {
        // Every exception, including one from the caller's delegate, becomes a result here. The
        // stream is neither closed nor rewound, so bytes already written remain in it.
        result = GetSaveToStreamExceptionResult(e);
      }

      return result;
    }

    #endregion
  }
}

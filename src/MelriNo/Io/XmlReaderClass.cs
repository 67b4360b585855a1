/*
 * Defines the read side of the document format as an abstract reader, with static entry points
 * that pick a text or binary reader and run a caller's read delegate against a stream or a file.
 * Each concrete reader supplies the per-type Read methods and InternalLoadFromStream. This class
 * adds file handling: it opens the file read-only, hands the stream to InternalLoadFromStream,
 * closes it afterwards, and turns any exception into a ResultClass whose message names the path.
 * The parameterless start and end overloads read without checksum handling.
 */
using System;
using System.IO;
using System.Security;


namespace MelriNo.Io 
{
  public abstract class XmlReaderClass
  {
    #region Public Methods
    
    /// <summary>
    /// Same as passing false for beginCrc.
    /// </summary>
    public void ReadStartElement(string name) 
    {
      ReadStartElement(name, false);
    }

    public void ReadEndElement()
    {
      ReadEndElement(false);
    }

    /// <summary>
    /// The boolean mirrors the beginCrc and endCrc arguments of the writer's WriteStartElement and
    /// WriteEndElement.
    /// </summary>
    public abstract void ReadStartElement(string name, bool beginCrc);

    public abstract void ReadEndElement(bool endCrc);

    #region Reading of XmlElements

    public abstract bool ReadBooleanElement(string name);

    public abstract bool ReadBoolean32Element(string name);

    public abstract uint ReadColorElement(string name);

    public abstract sbyte ReadSByteElement(string name);

    public abstract byte ReadByteElement(string name);

    public abstract short ReadInt16Element(string name);

    public abstract ushort ReadUInt16Element(string name);

    public abstract int ReadInt32Element(string name);

    public abstract uint ReadUInt32Element(string name);

    public abstract long ReadInt64Element(string name);

    public abstract ulong ReadUInt64Element(string name);

    public abstract float ReadSingleElement(string name);

    public abstract double ReadDoubleElement(string name);

    public abstract string ReadStringElement(string name);

    /// <summary>
    /// The length overload matches the writer's fixed-length string form, which the binary writer
    /// encodes with Fix16.
    /// </summary>
    public abstract string ReadStringElement(string name, int length);
    
    public abstract DateTime ReadDateTimeElement(string name);

    /// <summary>
    /// Enum readers are constrained to struct and IConvertible, not to enum types, so the compiler
    /// does not reject a non-enum T.
    /// </summary>
    public abstract T ReadEnum8Element<T>(string name) where T: struct, IConvertible;

    public abstract T ReadEnum16Element<T>(string name) where T: struct, IConvertible;

    public abstract T ReadEnum32Element<T>(string name) where T: struct, IConvertible;
    
    public abstract T ReadEnum64Element<T>(string name) where T: struct, IConvertible;

    public abstract RangeStruct ReadRangeElement(string name);

    public abstract Graphic.PointStruct ReadPointElement(string name);

    public abstract Graphic.LineStruct ReadLineElement(string name);

    public abstract Graphic.RectangleStruct ReadRectangleElement(string name);

    public abstract MemoryStream ReadMemoryStreamElement(string name);

    /// <summary>
    /// Array readers take a caller-supplied array rather than returning one, and the binary writer
    /// records no element count alongside the values.
    /// </summary>
    public abstract void ReadSingleArrayElement(string name, float[] values);

    public abstract void ReadDoubleArrayElement(string name, double[] values);

    public abstract void ReadSByteArrayElement(string name, sbyte[] values);

    public abstract void ReadByteArrayElement(string name, byte[] values);

    public abstract void ReadInt16ArrayElement(string name, short[] values);

    public abstract void ReadUInt16ArrayElement(string name, ushort[] values);

    public abstract void ReadInt32ArrayElement(string name, int[] values);

    public abstract void ReadUInt32ArrayElement(string name, uint[] values);

    public abstract void ReadInt64ArrayElement(string name, long[] values);

    public abstract void ReadUInt64ArrayElement(string name, ulong[] values);

    #endregion

    #region Reading of xml attributes

    public abstract bool ReadBooleanAttribute(string name);

    public abstract bool ReadBoolean32Attribute(string name);

    public abstract uint ReadColorAttribute(string name);

    public abstract sbyte ReadSByteAttribute(string name);

    public abstract byte ReadByteAttribute(string name);

    public abstract short ReadInt16Attribute(string name);

    public abstract ushort ReadUInt16Attribute(string name);

    public abstract int ReadInt32Attribute(string name);

    public abstract uint ReadUInt32Attribute(string name);

    public abstract long ReadInt64Attribute(string name);

    public abstract ulong ReadUInt64Attribute(string name);

    public abstract float ReadSingleAttribute(string name);

    public abstract double ReadDoubleAttribute(string name);

    public abstract string ReadStringAttribute(string name);

    public abstract string ReadStringAttribute(string name, int length);

    public abstract DateTime ReadDateTimeAttribute(string name);

    public abstract T ReadEnum8Attribute<T>(string name) where T: struct, IConvertible;

    public abstract T ReadEnum16Attribute<T>(string name) where T: struct, IConvertible;

    public abstract T ReadEnum32Attribute<T>(string name) where T: struct, IConvertible;

    public abstract T ReadEnum64Attribute<T>(string name) where T: struct, IConvertible;

    #endregion

    #endregion

    #region Protected Methods

    /// <summary>
    /// Implemented by each concrete reader. The static stream methods call it directly, and
    /// InternalLoadFromFile calls it with the opened file stream.
    /// </summary>
    protected abstract ResultClass InternalLoadFromStream(Stream stream, XmlReadDelegate readMethod);

    #region Methods

    /// <summary>
    /// A UserException is wrapped unchanged in a new ResultClass. Any other exception gets a file
    /// error text with the path formatted in as argument {0}. Order matters here:
    /// PathTooLongException, DirectoryNotFoundException and FileNotFoundException all derive from
    /// IOException. They must be tested before the IOException branch, or they would all get the
    /// general I/O text.
    /// </summary>
    internal static ResultClass GetLoadFromFileExceptionResult(Exception e, PathClass filePath)
    {
      ResultClass result = true;

      if (e is UserException)
        result = new ResultClass(e);
      else {
        string errorString;

        if (e is ArgumentException)
          errorString = Texts.FileErrorPathInvalidChars;
        else if (e is PathTooLongException)
          errorString = Texts.FileErrorPathTooLong;
        else if (e is DirectoryNotFoundException)
          errorString = Texts.FileErrorDirectoryNotFound;
        else if (e is UnauthorizedAccessException)
          errorString = Texts.FileErrorReadUnauthorizedAcces;
        else if (e is FileNotFoundException)
          errorString = Texts.FileErrorFileNotFound;
        else if (e is IOException)
          errorString = Texts.FileErrorReadGeneralIo;
        else if (e is NotSupportedException)
          errorString = Texts.FileErrorPathInvalidFormat;
        else if (e is SecurityException)
          errorString = Texts.FileErrorReadSecurity;
        else
          errorString = Texts.FileErrorReadNonSpecificError;

        result.AssignException(string.Format(errorString, filePath), e);
      }

      return result;
    }

    /// <summary>
    /// If opening fails, stream stays null and the inner block is skipped, so control goes straight
    /// to the outer catch. Once the file is open, the inner finally closes it whether loading
    /// succeeds or throws. The outer catch then maps a load exception the same way as an open
    /// failure.
    /// </summary>
    protected ResultClass InternalLoadFromFile(PathClass filePath, XmlReadDelegate readMethod)
    {
      FileStream stream = null;
      ResultClass result = true;
      
      try {
        stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

        try {
          result = InternalLoadFromStream(stream, readMethod);
        }  
        finally {
          stream.Close();
        }
      }
      catch (Exception e) {
        result = GetLoadFromFileExceptionResult(e, filePath);
      }

      return result;
    }

    #region Static

    /// <summary>
    /// Stream variants leave the stream open for the caller, while file variants open and close the
    /// file themselves. Each call creates a new reader, so no state carries over between loads.
    /// </summary>
    static public ResultClass LoadFromTextStream(Stream stream, XmlReadDelegate readMethod)
    {
      XmlTextReaderClass reader = new XmlTextReaderClass();
      return reader.InternalLoadFromStream(stream, readMethod);
    }

    static public ResultClass LoadFromTextFile(PathClass filePath, XmlReadDelegate readMethod) 
    {
      XmlTextReaderClass reader = new XmlTextReaderClass();
      return reader.InternalLoadFromFile(filePath, readMethod);
    }

    static public ResultClass LoadFromBinaryStream(Stream stream, XmlReadDelegate readMethod)
    {
      XmlBinaryReaderClass reader = new XmlBinaryReaderClass();
      return reader.InternalLoadFromStream(stream, readMethod);
    }

    static public ResultClass LoadFromBinaryFile(PathClass filePath, XmlReadDelegate readMethod)
    {
      XmlBinaryReaderClass reader = new XmlBinaryReaderClass();
      return reader.InternalLoadFromFile(filePath, readMethod);
    }

    #endregion

    #endregion

    #endregion
  }
}

/*
 * Wraps an XmlReader with a forward-only API for reading a known XML layout: it matches start and
 * end tags while skipping unrelated elements, reads typed element content, and reads typed
 * attributes with defaults. LoadFromStream or LoadFromFile creates the reader and then calls a
 * caller-supplied delegate. That delegate drives the Read* methods of this same instance, and any
 * exception it lets escape becomes a ResultClass. As reading proceeds, element and attribute names
 * are pushed onto and popped from a stack. On failure the stack is written into Exception.Source,
 * so the error carries the path. The hasAlreadyRead flag links the content readers to the next
 * Read call.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;

namespace MelriNo.Io
{
	
	
	public class CommonXmlReaderClass
	{
		
		
		public CommonXmlReaderClass()
		{
		}
		
		/// <summary>
		/// Builds a backslash-separated path from the name stack, outermost name first. Stack
		/// enumerates from the top and each name is prepended, so after pushing "doc" and then
		/// "item" the loop yields "item\" and then "doc\item\".
		/// </summary>
		private string GetCurrentStack()
		{
			string	name = "";

			//read the path
			foreach(object n in stack)
				name = String.Format("{0}\\",n) + name;
			
			return name;
		}
		
		#region private Push, Pop
		private void Push(string name)
		{
			stack.Push(name);
		}

		/// <summary>
		/// An empty stack is ignored, so calling ReadEndElement or ReadElement more often than
		/// names were pushed does not throw here.
		/// </summary>
		private void Pop()
		{
			if(stack.Count > 0)
			stack.Pop();
		}
		#endregion private Push, Pop

		#region public Read
		/// <summary>
		/// Advances the underlying reader unless a content reader has already moved past the
		/// element, then clears the flag so the next call advances normally. Reaching the end of
		/// input throws InvalidOperationException.
		/// </summary>
		public void Read()
		{
			if(!hasAlreadyRead)
				// read the next token from the XMLReader
				// if End of file reached -> Exception
				if(!baseReader.Read())
					throw new InvalidOperationException("End of XML reached.");
			
			hasAlreadyRead = false;
			
			return;
		}
		#endregion public Read

		#region public Element

		#region public ReadStartElement
		/// <summary>
		/// Reads the start element with a specified name.
		/// Skips unknown tokens. Exception if the End of XML is reached.
		/// </summary>
		/// 
		/// <param name="name">The name of the start element.</param>
		/// 
		/// <returns>True if the element is an empty element.</returns>
		/// 
		/// <exception cref="ArgumentNullException">Is thrown when the name argument is null.</exception>
		 
		public bool ReadStartElement(string name)
		{
			bool	result = false;

			if(name == null)
				throw new ArgumentNullException("name");

			try
			{
				// The name is pushed before searching, so an exception raised while skipping
				// reports the element being looked for in its Source path.
				Push(name);
		
				// read the next token from the XmlReader 
				// if End of file reached -> Exception
				Read();

				// Loops until the reader is on a start element with exactly this name. Other start
				// elements are skipped together with their subtree by XmlReader.Skip, which
				// already leaves the reader on the following node, so no Read follows it. Text,
				// end tags and other nodes are stepped over with Read, which throws at the end of
				// input.
				while( (baseReader.NodeType != XmlNodeType.Element) ||
					( (baseReader.NodeType == XmlNodeType.Element) && (baseReader.Name != name) ) )
				{
					// skip element, if element is unknown
					if(baseReader.NodeType == XmlNodeType.Element)
						baseReader.Skip();
					else				
						Read();
				}

				// Reports whether the matched element is self-closing, such as <item/>, which has
				// no separate end element node.
				result = baseReader.IsEmptyElement;
			}
			catch (Exception exc)
			{
				// Tags the exception with the name path, e.g. "doc\item\", and rethrows the same
				// object.
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			return result;
		}
		#endregion public ReadStartElement
 
		#region public ReadEndElement
		/// <summary>
		/// Reads the end element.
		/// Skips unknown tokens. Exception if the End of XML is reached.
		/// </summary>
		public void ReadEndElement()
		{
			// Pops the name first. It then steps over any further nodes, skipping whole child
			// elements, until it reaches the next end tag of any name, and leaves the reader
			// there.
			Pop();
		
			// read the next token from the XMLReader
			// if End of file reached -> Exception
			Read();

			// search for the end element
			while(baseReader.NodeType != XmlNodeType.EndElement)
			{
				// skip element, if element is unknown
				if(baseReader.NodeType == XmlNodeType.Element)
					baseReader.Skip();
				else				
					Read();
			}
		}
		#endregion public ReadEndElement
 
		#region public ReadBooleanContent
		public bool ReadBooleanContent()
		{
   			// The content readers consume the element's end tag and leave the reader on the
   			// following node. The flag makes the next Read call keep that node instead of stepping
   			// past it.
   			hasAlreadyRead = true;

			// After an attribute reader the reader sits on an attribute node, and it must move
			// back to the owning element before ReadElementContentAs* can be used.
			baseReader.MoveToElement();

			bool result = false;

			try
			{
				result = baseReader.ReadElementContentAsBoolean();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}
			
			return result;
		}
		#endregion public ReadBooleanContent
 
		#region public ReadIntContent
		public int ReadIntContent()
		{
			hasAlreadyRead = true;

			baseReader.MoveToElement();

			try
			{
				// The content is read as text so that StringToInt can accept the hexadecimal
				// prefixes.
				return StringToInt(baseReader.ReadElementContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}
		}
		#endregion public ReadIntContent

		#region public ReadUIntContent
		public UInt32 ReadUIntContent()
		{
			hasAlreadyRead = true;

			baseReader.MoveToElement();

			try
			{
				return StringToUInt(baseReader.ReadElementContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}
		}
		#endregion public ReadUIntContent

		#region public ReadStringContent

		public string ReadStringContent()
		{
			hasAlreadyRead = true;

			baseReader.MoveToElement();
	
			string result;
			try
			{
				result = baseReader.ReadElementContentAsString();
				// Line breaks are turned into CR LF. Every LF becomes CR LF, and only when the
				// text had no LF are lone CRs converted, so "a\nb" and "a\rb" both become
				// "a\r\nb".
				result = result.Replace("\n", "\r\n");
				if(!result.Contains("\r\n"))
					result = result.Replace("\r", "\r\n");	// falls \r im string ist (source code size)
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			return result;
		}
		#endregion public ReadStringContent

		#region public ReadDateTimeContent
		public DateTime ReadDateTimeContent()
		{
			hasAlreadyRead = true;

			baseReader.MoveToElement();

			try
			{
				return baseReader.ReadElementContentAsDateTime();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}
		}
		#endregion public ReadDateTimeContent
 
		#region public ReadBooleanElement
		public bool ReadBooleanElement(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			// ReadStartElement pushes the name. The content reader also consumes the end tag, so
			// the name is popped directly at the end instead of through ReadEndElement.
			ReadStartElement(name);

			hasAlreadyRead = true;

			bool result = false;

			try
			{
				result = baseReader.ReadElementContentAsBoolean();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}
			
			stack.Pop();
			
			return result;
		}
		#endregion public ReadBooleanElement
 
		#region public ReadIntElement

		public int ReadIntElement(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			ReadStartElement(name);

			hasAlreadyRead = true;

			int result;
			try
			{
				// Same sequence as ReadBooleanElement, with the text parsed by StringToInt so that
				// "0x" and "$" hex prefixes are accepted.
				result = StringToInt(baseReader.ReadElementContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadIntElement
 
		#region public ReadUIntElement

		public UInt32 ReadUIntElement(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			ReadStartElement(name);

			hasAlreadyRead = true;

			UInt32 result;
			try
			{
				result = StringToUInt(baseReader.ReadElementContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadUIntElement
 
		#region public ReadStringElement
		public string ReadStringElement(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			ReadStartElement(name);

			hasAlreadyRead = true;

			string result;
			try
			{
				result = baseReader.ReadElementContentAsString();
				// Same CR LF normalisation as ReadStringContent.
				result = result.Replace("\n", "\r\n");
				if(!result.Contains("\r\n"))
					result = result.Replace("\r", "\r\n");	// falls \r im string ist (source code size)
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadStringElement
 
		#region public ReadDateTimeElement
		public DateTime ReadDateTimeElement(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			ReadStartElement(name);

			hasAlreadyRead = true;

			DateTime result;
			try
			{
				result = baseReader.ReadElementContentAsDateTime();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadDateTimeElement

		#endregion public Element

		#region public Attribut

		#region public ReadBooleanAttribut
		public bool ReadBooleanAttribute(string name, bool defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			// The attribute name stays pushed only while it is read, so a parse error shows it as
			// the last path segment, e.g. "doc\item\size\".
			stack.Push(name);

			bool result = defaultValue;

			try
			{
				// If the attribute is missing, the default is returned and the reader is not
				// moved. If it is present, the reader is left on the attribute node, which the
				// content readers undo with MoveToElement.
				if(baseReader.MoveToAttribute(name))
					result = baseReader.ReadContentAsBoolean();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadBooleanAttribut

		#region GetFloat
		public float ReadSingleAttribute(string name, float defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			float result = defaultValue;

			try
			{
				if(baseReader.MoveToAttribute(name))
					result = baseReader.ReadContentAsFloat();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion GetFloat
 
		#region GetDouble
		public double ReadDoubleAttribute(string name, double defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			double result = defaultValue;

			try
			{
				if(baseReader.MoveToAttribute(name))
					result = baseReader.ReadContentAsDouble();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion GetDouble
		 
		#region public ReadStringAttribute
		public string ReadStringAttribute(string name, string defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			string result = defaultValue;

			try
			{
				if(baseReader.MoveToAttribute(name))
				{
					string str;
					str = baseReader.ReadContentAsString();
					str = str.Replace("\n", "\r\n");
					if(!str.Contains("\r\n"))
						str = str.Replace("\r", "\r\n");	// falls \r im string ist (source code size)

					result = str;
				}
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadStringAttribute

		#region public ReadDateAttribut
		public DateTime ReadDateTimeAttribute(string name, DateTime defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			DateTime result = defaultValue;

			try
			{
				if(baseReader.MoveToAttribute(name))
					result = baseReader.ReadContentAsDateTime();
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadDateAttribut

		#region public ReadIntAttribut
		public int ReadIntAttribute(string name)
		{
			// A missing attribute yields 0.
			return ReadIntAttribute(name, 0);
		}

		public int ReadIntAttribute(string name, int defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			int result = defaultValue;

			try
			{
				// The value is read as text so that hex prefixes are accepted.
				if(baseReader.MoveToAttribute(name))
					result = StringToInt(baseReader.ReadContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadIntAttribut

		#region public ReadUIntAttribut
		public uint ReadUIntAttribute(string name, uint defaultValue)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			stack.Push(name);

			uint result = defaultValue;

			try
			{
				if(baseReader.MoveToAttribute(name))
					result = StringToUInt(baseReader.ReadContentAsString());
			}
			catch (Exception exc)
			{
				exc.Source = GetCurrentStack();
				throw(exc);
			}

			stack.Pop();

			return result;
		}
		#endregion public ReadUIntAttribut
		
		#endregion public Attribut
		
		#region public Skip
		public void Skip()
		{
			baseReader.Skip();
		}
		#endregion public Skip

		#region public MoveToElement
		public void MoveToElement()
		{
			baseReader.MoveToElement();
		}
		#endregion public MoveToElement

		#region public Get
		public System.Xml.XmlNodeType CurrentNodeType
		{
			get
			{
				return baseReader.NodeType;
			}
		}
		public string CurrentNodeName
		{
			get
			{
				return baseReader.Name;
			}
		}
		public string CurrentNodeValue
		{
			get
			{
				string result;

				// Reading this property has a side effect: ReadContentAsString concatenates the
				// text at the current position and moves the reader past it, so reading it again
				// returns different content.
				result = baseReader.ReadContentAsString();

				return result;
			}
		}
		#endregion public Get

		#region public ReadElement
		/// <summary>
		/// A generic walker for callers that do not know the layout. It advances to the next start
		/// or end tag; for a start tag it pushes and returns the name, and for an end tag it pops
		/// and returns the name prefixed with a backslash. So &lt;item&gt; gives "item" and
		/// &lt;/item&gt; gives "\item".
		/// </summary>
		public string ReadElement()
		{
			// search fore the next start element
			do 
			{
				Read();
			} while((CurrentNodeType != XmlNodeType.Element)&&(CurrentNodeType != XmlNodeType.EndElement));

			if(CurrentNodeType == XmlNodeType.EndElement)
			{
				Pop();
				return "\\" + CurrentNodeName;
			}
			else
			{
				Push(CurrentNodeName);
				return CurrentNodeName;
			}
		}
		#endregion public ReadElement

		#region private
		#region private StringToInt
		/// <summary>
		/// A case-sensitive "0x" prefix or a "$" prefix selects hexadecimal parsing of the rest:
		/// "0x1F" gives 31, "$FF" gives 255 and "42" gives 42. With HexNumber the digits are read
		/// as a 32-bit pattern, so "$FFFFFFFF" gives -1. Malformed or out-of-range text throws
		/// FormatException or OverflowException.
		/// </summary>
		private static int StringToInt(string value)
		{
			if(value == null)
				throw new ArgumentNullException("value");

			bool hex;
			// check if value is hex
			if(value.StartsWith("0x"))
			{
				hex = true;
				value = value.Substring(2);
			}
			else if(value.StartsWith("$"))
			{
				hex = true;
				value = value.Substring(1);
			}
			else
				hex = false;

			int result;

			// hex Int
			if(hex)
				result = Int32.Parse(value, NumberStyles.HexNumber);
			else	// int
				result = Int32.Parse(value);

			return result;
		}
		#endregion private StringToInt

		#region private StringToUInt
		/// <summary>
		/// Same prefix rules as StringToInt, but the result is unsigned, so "$FFFFFFFF" gives
		/// 4294967295.
		/// </summary>
		private static uint StringToUInt(string value)
		{
			if(value == null)
				throw new ArgumentNullException("value");

			bool hex;
			
			// check if value is hex
			if(value.StartsWith("0x"))
			{
				hex = true;
				value = value.Substring(2);
			}
			else if(value.StartsWith("$"))
			{
				hex = true;
				value = value.Substring(1);
			}
			else
				hex = false;

			uint result;

			// hex Int
			if(hex)
				result = UInt32.Parse(value, NumberStyles.HexNumber);
			else	// int
				result = UInt32.Parse(value);

			return result;
		}
		#endregion private StringToUInt
		#endregion private
	
		#region Load / Save

		#region LoadFromStream
		public ResultClass LoadFromStream(Stream stream, CommonXmlReadDelegate readMethod)
		{
			return LoadFromStream(stream, readMethod, Encoding.UTF8);
		}

		public ResultClass LoadFromStream(Stream stream, CommonXmlReadDelegate readMethod, Encoding encoding)
		{
			ResultClass result = true;

			try
			{
				// Comments and whitespace-only nodes are dropped so the read methods see only
				// significant nodes. Fragment conformance accepts input with more than one
				// top-level element.
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreWhitespace = true;
				settings.ConformanceLevel = ConformanceLevel.Fragment;
				
				this.baseReader = XmlReader.Create(new StreamReader(stream, encoding), settings);
				
				// Any exception the delegate lets escape, including those tagged with a path in
				// Source, is turned into the returned result instead of propagating.
				readMethod(this);
			}
			catch (Exception e)
			{
				result = GetLoadFromStreamExceptionResult(e);
			}

			return result;
		}

		/// <summary>
		/// A UserException's message is passed on unchanged, while any other exception gets the
		/// generic Texts.ErrorNonSpecific message. In both cases the exception itself is attached.
		/// </summary>
		private ResultClass GetLoadFromStreamExceptionResult(Exception e)
		{
			ResultClass result = true;

			if (e is UserException)
			{
				result.AssignException(e.Message, e);
			}
			else
			{
				result.AssignException(Texts.ErrorNonSpecific, e);
			}

			return result;
		}

		#endregion LoadFromStream

		#region LoadFromFile
		public ResultClass LoadFromFile(PathClass filePath, CommonXmlReadDelegate readMethod)
		{
			return LoadFromFile(filePath, readMethod, Encoding.UTF8);
		}

		/// <summary>
		/// The file is opened read-only and closed in the finally block even when reading fails.
		/// LoadFromStream already turns read errors into a result, so the outer catch mostly
		/// receives errors from opening or closing the file, which FileUtilities maps using the
		/// path.
		/// </summary>
		public ResultClass LoadFromFile(PathClass filePath, CommonXmlReadDelegate readMethod, Encoding encoding)
		{
			FileStream stream = null;
			ResultClass result = true;

			try
			{
				stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

				try
				{
					result = LoadFromStream(stream, readMethod, encoding);
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception e)
			{
				result = FileUtilities.GetLoadFromFileExceptionResult(e, filePath);
			}

			return result;
		}
		#endregion LoadFromFile

		#endregion Load / Save

		#region Member
		/// <summary>
		/// Null until LoadFromStream assigns it, and replaced on each load.
		/// </summary>
		private System.Xml.XmlReader baseReader;
		/// <summary>
		/// Holds the names of the open elements and of the attribute being read, innermost on top.
		/// It is used only to build error paths.
		/// </summary>
		private System.Collections.Stack stack = new Stack();
		/// <summary>
		/// Set when a content reader has already advanced past the element, and consumed and
		/// cleared by the next Read.
		/// </summary>
		private bool hasAlreadyRead;
		#endregion Member
	}
}

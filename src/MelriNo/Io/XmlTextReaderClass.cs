/*
 * Reads typed values out of an XML stream, one element or attribute at a time, in the order that a
 * caller-supplied read delegate asks for them. InternalLoadFromStream builds the underlying
 * XmlReader and runs that delegate. The delegate brackets nested content with ReadStartElement and
 * ReadEndElement and pulls leaf values with the Read*Element and Read*Attribute methods; any
 * exception from the run becomes a ResultClass. Elements with other names met while searching for
 * a requested one are skipped along with their children, so the caller sees only the nodes it asks
 * for. All methods share the reader position, the hasAlreadyRead flag that stops Read from
 * advancing after a value read has already moved past an element, and a stack of names whose
 * joined path is written into the Source of exceptions caught in the read methods.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using MelriNo.Graphic;

namespace MelriNo.Io
{
    /// <summary>
    ///		Class for reading xml documents.
    ///		
    ///	Every node of the document has to begin with a ReadStartElement function and end with a ReadEndElement function.
    /// </summary>
	internal sealed class XmlTextReaderClass : Io.XmlReaderClass
	{	
        /// <summary>
        /// Created anew for each load by InternalLoadFromStream; every read method works on its
        /// current position.
        /// </summary>
        XmlReader baseReader;
        /// <summary>
        /// Set when the reader already sits on the node that the next Read would otherwise move to.
        /// This happens after a ReadElementContentAs* call or after stepping past an empty element.
        /// Read consumes the flag and clears it.
        /// </summary>
        bool hasAlreadyRead = false;

        /// <summary>
        /// Names of the elements and attributes being read, innermost on top; used only to build
        /// the path reported in exception Source.
        /// </summary>
        Stack stack = new Stack();

        internal XmlTextReaderClass()
        {
            stack = new Stack();
        }

        /// <summary>
        /// Stack enumerates from the top down, so prepending each name yields outermost first. For
        /// example, pushes of "doc", "item", "x" give "doc\item\x\". An empty stack gives "".
        /// </summary>
        private string GetCurrentStack()
        {
            string str = "";
            foreach (object elem in stack)
            {
                str = String.Format("{0}\\", elem) + str;
            }
            return str;
        }

        private void Read()
        {
            // With the flag set, the short-circuit skips baseReader.Read because the reader
            // already sits on the following node. Otherwise the reader advances once, and a false
            // return, meaning no nodes are left, is turned into an InvalidOperationException.
            if ((!hasAlreadyRead) && (!baseReader.Read()))              
            {
                throw new System.InvalidOperationException("End of XML reached.");
                
            }
            // Clearing the flag makes the skipped advance apply to exactly one Read call.
            hasAlreadyRead = false;
        }

		#region XmlReaderClass interface functions

		/// <inheritdoc />
		public override void ReadStartElement(string name, bool beginCrc)
		{
			if (name == null)
            {
				throw new ArgumentNullException("name");
            }
			
            try
            {
                // Pushed before any reading so that failures during the search carry this name in
                // their path. A value read pops it after consuming the element; a container opened
                // by the caller is popped by ReadEndElement.
                stack.Push(name);
                // If a value read just left the reader on the next node, this does not advance, so
                // that node is the first candidate.
                Read();
    			
                // Stops on a start tag whose Name, the qualified name including any prefix, equals
                // name. For example, positioned on cfg in <cfg><old/><size>3</size></cfg>, asking
                // for size first lands on old, skips it, then stops on size. End tags are stepped
                // over like any other non-element node, so the search is not limited to the
                // enclosing element. If the stream runs out, Read throws.
                while (!(baseReader.NodeType == XmlNodeType.Element && baseReader.Name == name))
                {
                    if(baseReader.NodeType == XmlNodeType.Element)
                    {
                        // Skip moves past the whole element and its children, so nested elements
                        // that share the searched name are never matched.
                        baseReader.Skip();
                    } else {
                        Read();
                    }
                }
            } catch (Exception e)
            {        
                // Records the path of pushed names, such as "cfg\size\", in Source before
                // rethrowing, so the caller can tell where in the document reading failed.
                e.Source = this.GetCurrentStack();
                throw e;

            }
		}

        /// <summary>
        /// Closes the element opened by the caller's ReadStartElement. It pops that name and then
        /// moves past any unread content, so the next read starts after this element.
        /// </summary>
        public override void ReadEndElement(bool endCrc)
        {
            // The guard keeps an extra call on an empty stack from failing in Pop.
            if (stack.Count > 0)
            {
                stack.Pop();
            }
            // Returns the reader from an attribute, where the Read*Attribute methods leave it, to
            // the owning element, so the element tests below see the element itself.
            baseReader.MoveToElement();
            // An element written as <a/> has no end-tag node. When ReadStartElement left the
            // reader on it, which is the case when the flag is clear, one Read steps past it. With
            // the flag set, the current node already belongs to later content and must not be
            // treated as this element.
            if (!hasAlreadyRead && baseReader.NodeType == XmlNodeType.Element && baseReader.IsEmptyElement)
            {
                baseReader.Read();
                // The reader now sits on the node after <a/>, so the next Read must not advance
                // again.
                hasAlreadyRead = true;
                return;
            }
            // Moves off the start tag or, when the flag is set, keeps the node a value read left
            // the reader on.
            Read();
            // Unread child elements are skipped whole, so the first end tag reached closes this
            // element. For example, after reading b from <a><b>1</b><c>2</c></a>, the reader is on
            // c, which is skipped, and the loop stops on </a>; the following Read steps past it.
            while (!(baseReader.NodeType == XmlNodeType.EndElement))
            {
                if (baseReader.NodeType == XmlNodeType.Element)
                {
                    baseReader.Skip();
                }
                else
                {
                    Read();
                }
            }
        }

        /// <inheritdoc />
        public override bool ReadBooleanElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			// ReadStartElement leaves the reader on the start tag of name and pushes name.
			ReadStartElement(name, false);
			// ReadElementContentAs* consumes the whole element and leaves the reader on the
			// following node, so the flag keeps the next Read from skipping that node.
			hasAlreadyRead = true;
			bool theValue = false;

            try
            {
                // Accepts XML Schema boolean text: "true", "false", "1" or "0".
                theValue = baseReader.ReadElementContentAsBoolean();
            } catch (Exception e)
            {  
                e.Source = this.GetCurrentStack();
                throw e;

            }
            // Pops the name pushed by ReadStartElement. A value element is fully closed here and
            // gets no ReadEndElement call.
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override bool ReadBoolean32Element(String name)
        {
            // Same XML form as ReadBooleanElement; the 32 in the name changes nothing in the text.
            return ReadBooleanElement(name);
        }
    	
        /// <inheritdoc />
        public override sbyte ReadSByteElement(string name)
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            sbyte theValue;

            try
            {
                // The content is parsed as an int and then cast down to sbyte.
                theValue = (sbyte)baseReader.ReadElementContentAsInt(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

            return theValue;
        }

        /// <inheritdoc />
        public override byte ReadByteElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            byte theValue;

            try
            {
                // The content is parsed as an int and then cast down to byte.
                theValue = (byte)baseReader.ReadElementContentAsInt(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override short ReadInt16Element(string name)
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            short theValue;

            try
            {
                // The content is parsed as an int and then cast down to short.
                theValue = (short)baseReader.ReadElementContentAsInt(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override ushort ReadUInt16Element(string name)
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            ushort theValue;

            try
            {
                // The content is parsed as an int and then cast down to ushort.
                theValue = (ushort)baseReader.ReadElementContentAsInt(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override int ReadInt32Element(string name)
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            int theValue;

            try
            {
                theValue = baseReader.ReadElementContentAsInt(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override uint ReadUInt32Element(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            uint theValue;

            try
            {
                // Parsed as long because int cannot hold uint values above 2147483647. For
                // example, "4000000000" parses as a long and then casts to uint.
                theValue = (uint)baseReader.ReadElementContentAsLong(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override long ReadInt64Element(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            long theValue;

            try
            {
                theValue = baseReader.ReadElementContentAsLong(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override ulong ReadUInt64Element(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            ulong theValue;

            try
            {
                // Parsed through long, so the text must first be accepted as a signed 64-bit value
                // before the cast to ulong.
                theValue = (ulong)baseReader.ReadElementContentAsLong(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override T ReadEnum8Element<T>(string name)
        {			
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			// Both the name and the type checks run before anything is read, so a failure here
			// leaves the reader position unchanged.
			if (!typeof(T).IsEnum)
            {
				throw new ArgumentException("T must be an enumerated type");
            }

            // ReadStringElement consumes the element and pops its own push of name.
            string tmpValue = this.ReadStringElement(name);

            T theValue;

            try
            {
                // Pushed again only so that a parse failure reports the path ending in this name.
                stack.Push(name);
                // Case-sensitive because ignoreCase is false. With a member Red, the text "Red"
                // works but "red" throws. Enum.Parse also accepts numeric text and comma-separated
                // member names.
                theValue = (T) Enum.Parse(typeof(T), tmpValue, false);
                stack.Pop();
            }
            catch (Exception e)
            {
                e.Source = this.GetCurrentStack();                
                throw e;
            }
                                  
			return theValue;
        }

        /// <inheritdoc />
        public override T ReadEnum16Element<T>(string name)
        {
			// Every enum width reads the same text and parses it by member name or number, so the
			// width does not affect the XML form.
			return ReadEnum8Element<T>(name);
        }

        /// <inheritdoc />
        public override T ReadEnum32Element<T>(string name)
        {
			return ReadEnum8Element<T>(name);
        }

        /// <inheritdoc />
        public override T ReadEnum64Element<T>(string name)
        {
			return ReadEnum8Element<T>(name);
        }

        /// <inheritdoc />
        public override System.Single ReadSingleElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            System.Single theValue;

            try
            {
                // XML Schema float text is culture-invariant, so a decimal point is always "."
                // whatever the machine culture.
                theValue = baseReader.ReadElementContentAsFloat(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override System.Double ReadDoubleElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            System.Double theValue;

            try
            {
                // Uses XML Schema double text, independent of the current culture.
                theValue = baseReader.ReadElementContentAsDouble(); 
            } catch (Exception e)
            {    
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override System.String ReadStringElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            System.String theValue;

            try
            {
                // Element content is returned as text, and any child markup is an error from the
                // reader.
                theValue = baseReader.ReadElementContentAsString();
                // XML parsing normalises literal line breaks to "\n", and this turns each one into
                // "\r\n"; for example, "a\nb" becomes "a\r\nb".
                theValue = theValue.Replace("\n", "\r\n");
                // Runs only when the text still has no "\r\n", which requires it to contain no
                // "\n". Each remaining lone "\r", for instance one written as a character
                // reference, then becomes "\r\n".
                if (!theValue.Contains("\r\n")) { theValue = theValue.Replace("\r", "\r\n"); }
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override System.String ReadStringElement(string name, int length) 
        {
			// length is not used; the whole content is returned, exactly as in the one-argument
			// overload.
			return ReadStringElement(name);
        }

        /// <inheritdoc />
        public override System.DateTime ReadDateTimeElement(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			ReadStartElement(name, false);
			hasAlreadyRead = true;

            System.DateTime theValue;

            try
            {
                // Expects XML Schema dateTime text.
                theValue = baseReader.ReadElementContentAsDateTime(); 
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

            return theValue;
        }

        /// <inheritdoc />
        public override uint ReadColorElement(string name) 
        {
			// ReadStringElement does the null check on name and consumes and closes the element,
			// popping its own push.
			string colorString= ReadStringElement(name);

            // Pushed again only so that a ParseColor failure reports the path; it is popped after
            // parsing succeeds.
            stack.Push(name);
            uint theValue;

            try
            {
			    theValue = ParseExtensions.ParseColor(colorString);
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();
			
            return theValue;
        }

        /// <inheritdoc />
        public override RangeStruct ReadRangeElement(string name) 
        {   
			// The element text holds two values in order: minimum, then maximum.
			string rangeString= ReadStringElement(name);
			stack.Push(name);
            RangeStruct theValue;

            try
            {
			    // StringParserClass hands out successive substrings of the text. XmlConvert parses
			    // each culture-invariantly.
			    StringParserClass parser = new StringParserClass(rangeString);
                Double tmpMin = (System.Xml.XmlConvert.ToDouble(parser.GetNextSubstring()));
                Double tmpMax = (System.Xml.XmlConvert.ToDouble(parser.GetNextSubstring()));
                // The two parsed doubles go to RangeStruct in minimum-then-maximum order.
                theValue = new RangeStruct(tmpMin, tmpMax);
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;
            }
            stack.Pop();

			return theValue;
        }
        
        public override RectangleStruct ReadRectangleElement(string name) 
        {
            RectangleStruct theValue ;
            // The text holds four floats in the order Left, Top, Width, Height.
            string rectString = ReadStringElement(name);
            stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(rectString);
                theValue.Left = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                theValue.Top = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                theValue.Width = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                theValue.Height = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
            }
            catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;
            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override LineStruct ReadLineElement(string name)
        {
			// Starts from a default LineStruct so that only the point coordinates need assigning
			// below.
			LineStruct theValue = new LineStruct();
			string lineString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                    StringParserClass parser = new StringParserClass(lineString);
                    // The four floats are read in the order P1.X, P1.Y, P2.X, P2.Y.
                    theValue.P1.X = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                    theValue.P1.Y = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                    theValue.P2.X = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
                    theValue.P2.Y = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override PointStruct ReadPointElement(string name) 
        {
			// The text holds two floats, X and then Y.
			string pointString= ReadStringElement(name);
			stack.Push(name);
            PointStruct theValue;

            try
            {
			    StringParserClass parser = new StringParserClass(pointString);
			    theValue.X = (System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring()));
			    theValue.Y = (System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override MemoryStream ReadMemoryStreamElement(string name) 
        {
			// The element text is base64. Convert.FromBase64String ignores white-space characters,
			// so the "\r\n" conversion in ReadStringElement does not disturb decoding. The stream
			// is created read-only over the decoded bytes.
			return new MemoryStream(Convert.FromBase64String(ReadStringElement(name)), false);
        }

        /// <inheritdoc />
        public override void ReadSingleArrayElement(string name, System.Single[] values) 
        {
			// values is checked before anything is read, so a null array consumes no input.
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			// ReadStringElement checks name for null and consumes the element.
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);
			
			    // Fills exactly values.Length entries in order, so the caller sizes the array.
			    // Substrings beyond that count are never read. An empty array still consumes the
			    // element but parses nothing.
			    for (int i= 0; i < values.Length; i++)
				    values[i] = System.Xml.XmlConvert.ToSingle(parser.GetNextSubstring());
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadDoubleArrayElement(string name, System.Double[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);
      			
			    // Same filling rule as the float array reader: the array length decides how many
			    // doubles are parsed.
			    for (int i= 0; i < values.Length; i++)
				    values[i] = System.Xml.XmlConvert.ToDouble(parser.GetNextSubstring());
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadInt32ArrayElement(string name, System.Int32[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // Each substring must be a valid XML Schema int; the array length sets the count.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (System.Xml.XmlConvert.ToInt32(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadUInt32ArrayElement(string name, System.UInt32[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // XmlConvert.ToUInt32 parses each substring directly, so no cast is involved,
                // unlike in the single-value reader.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (System.Xml.XmlConvert.ToUInt32(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadInt16ArrayElement(string name, System.Int16[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
			    StringParserClass parser = new StringParserClass(tmpString);
      			
			    // XmlConvert.ToInt16 checks the range of each substring itself.
			    for (int i= 0; i < values.Length; i++)
				    values[i] = (System.Xml.XmlConvert.ToInt16(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadUInt16ArrayElement(string name, System.UInt16[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // Each substring is parsed as an unsigned 16-bit value, one per array slot.
                for (int i = 0; i < values.Length; i++)
				    values[i] = (System.Xml.XmlConvert.ToUInt16(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadSByteArrayElement(string name, System.SByte[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);


            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // XmlConvert.ToSByte parses each substring with its own range check.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (System.Xml.XmlConvert.ToSByte(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadByteArrayElement(string name, System.Byte[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // Parses one decimal byte value per substring; this differs from
                // ReadMemoryStreamElement, which decodes base64.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (System.Xml.XmlConvert.ToByte(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadInt64ArrayElement(string name, System.Int64[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // One 64-bit value is parsed per substring, up to the array length.
                for (int i = 0; i < values.Length; i++)
                    values[i] = (System.Xml.XmlConvert.ToInt64(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override void ReadUInt64ArrayElement(string name, System.UInt64[] values) 
        {
			if (values == null) 
            {
				throw new ArgumentNullException("values");
            }
			
			string tmpString= ReadStringElement(name);
			stack.Push(name);

            try
            {
                StringParserClass parser = new StringParserClass(tmpString);

                // XmlConvert.ToUInt64 parses the full unsigned range directly, unlike the
                // single-value reader, which goes through long.
                for (int i = 0; i < values.Length; i++)
				    values[i] = (System.Xml.XmlConvert.ToUInt64(parser.GetNextSubstring()));
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

        }

        /// <inheritdoc />
        public override bool ReadBooleanAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			// Pushed before the lookup. A missing attribute throws an XmlException outside the
			// try, so that exception carries no path in Source.
			stack.Push(name);
			// MoveToAttribute looks on the element the reader currently sits on. Attributes must
			// therefore be read right after ReadStartElement for that element, before any child
			// read moves the reader on. It also leaves the reader on the attribute, which
			// ReadEndElement undoes with MoveToElement.
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            bool theValue;

            try
            {
                // Parses the attribute value as XML Schema boolean text: "true", "false", "1" or
                // "0".
                theValue= baseReader.ReadContentAsBoolean();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override bool ReadBoolean32Attribute(string name) 
        {
			// Same text form as ReadBooleanAttribute.
			return ReadBooleanAttribute(name);
        }

        /// <inheritdoc />
        public override float ReadSingleAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            float theValue;

            try
            {
                // Culture-invariant XML Schema float text.
                theValue = baseReader.ReadContentAsFloat();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override double ReadDoubleAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            double theValue;

            try
            {
                // Culture-invariant XML Schema double text.
                theValue = baseReader.ReadContentAsDouble();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override string ReadStringAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            string theValue;

            try
            {
                // Attribute values cannot contain markup, so the string is the attribute value
                // itself.
                theValue = baseReader.ReadContentAsString();

                // Same line-break conversion as ReadStringElement. Each "\n" becomes "\r\n", and a
                // lone "\r" is converted only when no "\n" was present.
                theValue = theValue.Replace("\n", "\r\n");
                if (!theValue.Contains("\r\n")) { theValue = theValue.Replace("\r", "\r\n"); }
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override string ReadStringAttribute(string name, int length) 
        {
			// length is not used; this gives the same result as the one-argument overload.
			return ReadStringAttribute(name);
        }

        /// <inheritdoc />
        public override DateTime ReadDateTimeAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }
			
            DateTime theValue;

            try
            {
                // Expects XML Schema dateTime text.
                theValue = baseReader.ReadContentAsDateTime();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override uint ReadColorAttribute(string name) 
        {
			// ReadStringAttribute checks name, pushes it, and pops it again; the push below is for
			// ParseColor errors only.
			string colorString= ReadStringAttribute(name);
			
			stack.Push(name);
            uint theValue;

            try
            {
			    theValue = ParseExtensions.ParseColor(colorString);
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override sbyte ReadSByteAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            sbyte theValue;

            try
            {
                // Parsed as int and then cast down to sbyte.
                theValue = (sbyte) baseReader.ReadContentAsInt();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override byte ReadByteAttribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            byte theValue;

            try
            {
                // Parsed as int and then cast down to byte.
                theValue = (byte) baseReader.ReadContentAsInt();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override short ReadInt16Attribute(string name)
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            short theValue;

            try
            {
                // Parsed as int and then cast down to short.
                theValue = (short) baseReader.ReadContentAsInt();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override ushort ReadUInt16Attribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            ushort theValue;

            try
            {
                // Parsed as int and then cast down to ushort.
                theValue = (ushort)baseReader.ReadContentAsInt();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override long ReadInt64Attribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            long theValue;

            try
            {
                // Parsed directly as a 64-bit value.
                theValue = baseReader.ReadContentAsLong();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override ulong ReadUInt64Attribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            ulong theValue;

            try
            {
                // Parsed through long, so the text must be a valid signed 64-bit value before the
                // cast.
                theValue = (ulong)baseReader.ReadContentAsLong();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override int ReadInt32Attribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            int theValue;

            try
            {
                // Parsed directly as an int, with no cast.
                theValue = baseReader.ReadContentAsInt();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override uint ReadUInt32Attribute(string name) 
        {
			if (name == null) 
            {
				throw new ArgumentNullException("name");
            }

			stack.Push(name);
			if (!baseReader.MoveToAttribute(name)) 
            {
				throw new System.Xml.XmlException(("Attribute " + name) + " not found.");
            }

            uint theValue;

            try
            {
                // Parsed as long so that uint values above 2147483647 fit before the cast.
                theValue = (uint) baseReader.ReadContentAsLong();
            } catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;

            }
            stack.Pop();

			return theValue;
        }

        /// <inheritdoc />
        public override T ReadEnum8Attribute<T>(string name) 
        {
			// Checked before any reading. There is no separate name check here because
			// ReadStringAttribute throws ArgumentNullException for a null name.
			if (!typeof(T).IsEnum)
            {
				throw new ArgumentException("T must be an enumerated type");
            }

            string tmpValue = this.ReadStringAttribute(name);

            T theValue;
            try
            {
                // Pushed only for the parse; ReadStringAttribute has already popped its own push.
                stack.Push(name);
                theValue = (T)Enum.Parse(typeof(T), tmpValue, false);
                stack.Pop();
            }
            catch (Exception e)
            {
                e.Source = this.GetCurrentStack();
                throw e;
            }

			return theValue;
        }

        /// <inheritdoc />
        public override T ReadEnum16Attribute<T>(string name)
        {
			// Every enum width reads the attribute the same way as the 8-bit variant.
			return ReadEnum8Attribute<T>(name);
        }

        /// <inheritdoc />
        public override T ReadEnum32Attribute<T>(string name)
        {
			return ReadEnum8Attribute<T>(name);
        }

        /// <inheritdoc />
        public override T ReadEnum64Attribute<T>(string name)
        {
			return ReadEnum8Attribute<T>(name);
        }

		#endregion
		
        /// <summary>
        /// Turns any exception from a load into a ResultClass. A UserException keeps its own
        /// message; every other exception gets the generic Texts.ErrorNonSpecific message. The
        /// exception object is passed along in both cases.
        /// </summary>
        private static ResultClass GetLoadFromStreamExceptionResult(Exception e)
        {
            // Starts from the value converted from true, and AssignException then records the
            // failure on it.
            ResultClass result = (ResultClass)true;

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

        /// <inheritdoc />
        protected override ResultClass InternalLoadFromStream(Stream stream, XmlReadDelegate readMethod)
        {
            // Stays the value converted from true unless the read throws.
            ResultClass result = (ResultClass)true;

            try
            {
                System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                // Skipping comment nodes, and insignificant white-space nodes in the next setting,
                // means the search loops in ReadStartElement and ReadEndElement meet fewer nodes.
                settings.IgnoreComments = true;
                settings.IgnoreWhitespace = true;
                // Fragment conformance lets the stream hold more than one top-level element, or no
                // single root.
                settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;  
				// The static Create inherited from XmlReader returns an XmlReader configured by
				// settings. It replaces baseReader for this load.
				baseReader = System.Xml.XmlTextReader.Create(stream, settings);
                // The delegate drives all reading by calling the Read* methods on this instance,
                // in the order the document expects.
                readMethod.Invoke(this);
            }
            catch (Exception e)
            {                    
                // Any exception, including ones from creating the reader or from the delegate
                // itself, is returned as a failed result instead of propagating.
                result = GetLoadFromStreamExceptionResult(e);        
            }

            return result;
        }
	}
}

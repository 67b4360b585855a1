using System;
using System.Collections.Generic;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Representation of a struct section
    /// </summary>
    public sealed class SectionClass : ITextSupport
    {

        #region Construction

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Gets the element counts
        /// </summary>
        /// <returns>
        /// amount of elements
        /// </returns>
        public int GetElementCount()
        {
            return elementList.Count;
        }

        /// <summary>
        /// Gets an element with given index
        /// </summary>
        /// <param name="index">
        /// Index of element in the element list.
        /// </param>
        /// <returns>
        /// section of element list
        /// </returns>
        public ElementClass GetElement(int index)
        {
            return elementList[index];
        }

        /// <summary>
        /// Gets an element by name
        /// </summary>
        /// <param name="name">
        /// The name of the element
        /// </param>
        /// <returns>
        /// element or null if not found
        /// </returns>
        public ElementClass GetElementByName(string name)
        {
            ElementClass element = null;
            foreach (ElementClass item in this.elementList)
            {
                // The first element with that name wins. GetElementById works the same way.
                if (item.Name == name)
                {
                    element = item;
                    break;
                }
            }
            return element;
        }

        /// <summary>
        /// Gets an element by id
        /// </summary>
        /// <param name="id">
        /// The id of the element
        /// </param>
        /// <returns>
        /// element or null if not found
        /// </returns>
        public ElementClass GetElementById(string id)
        {
            ElementClass element = null;
            foreach (ElementClass item in this.elementList)
            {
                if (item.Id == id)
                {
                    element = item;
                    break;
                }
            }
            return element;
        }

        /// <summary>
        /// Gets the text caption of the section.
        /// </summary>
        /// <remarks>
        /// Because a section has only a technical name and no
        /// caption text the caption text of the first label element is used.
        /// </remarks>
        public string Text
        {
            get
            {
                string text = "missing";
                if (this.elementList.Count > 0)
                {
                    // Only a label in first place supplies the caption. Otherwise the text is
                    // "missing".
                    var labelElement = this.elementList[0] as LabelElementClass;
                    if (labelElement != null)
                    {
                        text = labelElement.Caption;
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// Gets the technical name of the section
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the id of the section
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets the technical hint of the section
        /// </summary>
        public string Hint { get; set; }

        #endregion // Properties

        #region Methods

        #region Data

        /// <summary>
        /// Gets the size of the section on device.
        /// </summary>
        /// <returns>
        /// size of section in bytes
        /// </returns>
        public int GetDataSize()
        {
            int size = 0;
            foreach (ElementClass element in this.elementList)
            {
                // The device size is the sum of the element sizes. HtmlReader compares it with the
                // length given in the file.
                size += element.GetDataSize();
            }

            return size;
        }

        /// <summary>
        /// Gets the sections data values from buffer delivered from HPG.
        /// </summary>
        /// <param name="reader">
        /// A reader with the section data.
        /// </param>
        /// <exception cref="FormatException">
        /// Too many or not enough data for decoding in the reader
        /// </exception>
        public void ReadDataFromBuffer(BufferReaderClass reader)
        {
            // Too few bytes throw before any element reads, leaving all values unchanged. Too many
            // bytes throw only after every element has read its own.
            if (reader.UnreadBytes < GetDataSize())
            {
                throw new FormatException("Not enough data bytes for section.");
            }
            foreach (ElementClass element in this.elementList)
            {
                element.ReadDataFromBuffer(reader);
            }
            if (reader.UnreadBytes > 0)
            {
                throw new FormatException("Too many data bytes for section.");
            }
        }

        /// <summary>
        /// Writes the sections data to a buffer prepared to send to HPG.
        /// </summary>
        /// <param name="writer">
        /// A writer for the section data
        /// </param>
        public void WriteDataToBuffer(BufferWriterClass writer)
        {
            foreach (ElementClass element in this.elementList)
            {
                element.WriteDataToBuffer(writer);
            }
        }

        /// <summary>
        /// Writes the element list to a buffer prepared to send to HPG.
        /// </summary>
        /// <param name="writer">
        /// A writer for the element list
        /// </param>
        public void WriteElementListToBuffer(BufferWriterClass writer)
        {
            foreach (ElementClass element in this.elementList)
            {
                element.WriteToElementList(writer);
            }
        }

        /// <summary>
        /// Writes the option list to a buffer prepared to send to HPG.
        /// </summary>
        /// <param name="writer">
        /// A writer for the option list
        /// </param>
        /// <remarks>
        /// The option list consists of 2 lists. The first list indicates
        /// the visibility of the element the second list indicates the
        /// read only status of the element. Every list contains stats
        /// for 8 elements. Every flag is a bit in the byte.
        /// </remarks>
        public void WriteOptionListToBuffer(BufferWriterClass writer)
        {
            // Layout: the hidden flags of all elements packed 8 per byte, then the read-only flags
            // the same way, as CreateFromBuffer reads them.
            byte dataByte = 0;
            byte bit = 0;
            bool alreadyWritten = false;

            foreach (ElementClass element in this.elementList)
            {
                alreadyWritten = false;
                dataByte = BitCoding.Set(dataByte, bit, element.Hidden);
                bit++;
                if (bit > 7)
                {
                    bit = 0;
                    writer.WriteByte(dataByte);
                    dataByte = 0;
                    alreadyWritten = true;
                }
            }

            // Flush a partly filled byte. When the count is a multiple of 8, the last byte was
            // already written; with no elements, one zero byte is still written.
            if (!alreadyWritten)
            {
                // Reset so the read-only flags start again at bit 0.
                bit = 0;
                writer.WriteByte(dataByte);
                dataByte = 0;
            }

            foreach (ElementClass element in this.elementList)
            {
                alreadyWritten = false;
                dataByte = BitCoding.Set(dataByte, bit, element.ReadOnly);
                bit++;
                if (bit > 7)
                {
                    bit = 0;
                    writer.WriteByte(dataByte);
                    dataByte = 0;
                    alreadyWritten = true;
                }
            }

            if (!alreadyWritten)
            {
                writer.WriteByte(dataByte);
            }
        }

        #endregion // Data

        #region From- / ToBuffer

        /// <summary>
        /// Create new instance from buffer delivered from HPG.
        /// </summary>
        /// <param name="id">
        /// Id of the section
        /// </param>
        /// <param name="elementReader">
        /// A reader with the element list
        /// </param>
        /// <param name="optionReader">
        /// A reader with the option list
        /// </param>
        /// <returns>
        /// new instance
        /// </returns>
        /// <exception cref="FormatException">
        /// Too many or not enough data in the reader or the length of the
        /// element list is no multiple of 4
        /// </exception>
        public static SectionClass CreateFromBuffer(
            int id,
            BufferReaderClass elementReader,
            BufferReaderClass optionReader)
        {
            SectionClass result = new SectionClass();
            result.Id = id;
            // Each element entry takes 4 bytes, e.g. 36 bytes give 9 elements.
            int elementListCount = elementReader.UnreadBytes / 4;
            // One option byte covers 8 elements, rounded up: 9 elements give (9 - 1) / 8 + 1 = 2
            // bytes per list, so 4 bytes for both lists.
            int optionListCount = (elementListCount - 1) / 8 + 1;
            if ((elementReader.UnreadBytes % 4) != 0)
            {
                throw new FormatException("Length of element list must be multiple of 4");
            }
            // Option bytes beyond the two lists are left unread.
            if (optionReader.UnreadBytes < (2 * optionListCount))
            {
                throw new FormatException("not enough entries in option list");
            }

            for (int i = 0; i < elementListCount; ++i)
            {
                ElementClass element = ElementClass.CreateFromBuffer(elementReader);
                result.elementList.Add(element);
            }

            // Bit j (value 1 << j) of byte i belongs to element 8 * i + j. The break stops at the
            // last element, so unused high bits of the final byte are ignored.
            int index = 0;
            for (int i = 0; i < optionListCount; ++i)
            {
                int bit = 1;
                int flags = optionReader.ReadByte();
                for (int j = 0; j < 8; ++j)
                {
                    result.elementList[index].Hidden = ((flags & bit) != 0);
                    ++index;
                    bit = bit << 1;
                    if (index >= elementListCount)
                    {
                        break;
                    }
                }
            }

            // The read-only list follows the hidden list directly and uses the same layout.
            index = 0;
            for (int i = 0; i < optionListCount; ++i)
            {
                int bit = 1;
                int flags = optionReader.ReadByte();
                for (int j = 0; j < 8; ++j)
                {
                    result.elementList[index].ReadOnly = ((flags & bit) != 0);
                    ++index;
                    bit = bit << 1;
                    if (index >= elementListCount)
                    {
                        break;
                    }
                }
            }

            // List items are attached to their list elements before the new section is returned.
            result.BuildLists();
            return result;
        }

        /// <summary>
        /// Create new instance from xml section
        /// </summary>
        /// <param name="reader">
        /// A xml reader
        /// </param>
        /// <returns>
        /// new instance
        /// </returns>
        /// <exception cref="FormatException">
        /// Unexpected element found
        /// </exception>
        public static SectionClass CreateFromXml(CommonXmlReaderClass reader)
        {
            SectionClass result = new SectionClass();
            // A missing Id attribute gives -1.
            result.Id = reader.ReadIntAttribute("Id", -1);
            result.Name = reader.ReadStringAttribute("Name", "");
            result.Hint = reader.ReadStringAttribute("Hint", "");

            while (true)
            {
                string element = reader.ReadElement();
                // This closing name ends the section. Elements other than Element are skipped.
                if (element == "\\ConfigSection")
                {
                    break;
                }
                if (element == "Element")
                {
                    ElementClass newElement = ElementClass.CreateFromXml(reader);
                    result.elementList.Add(newElement);
                }
            }
            result.BuildLists();
            return result;
        }

        #endregion // From- / ToBuffer

        #region ITextSupport Members

        /// <summary>
        /// Gets the list of text ids needed.
        /// </summary>
        public IList<ushort> GetTextIds()
        {
            List<ushort> result = new List<ushort>();
            foreach (ElementClass element in this.elementList)
            {
                result.Add(element.TextId);
            }
            // Holds one id per element in element order, with duplicates kept. The caller cannot
            // change the returned list.
            return result.AsReadOnly();
        }

        /// <summary>
        /// Notify new texts
        /// </summary>
        /// <param name="texts">
        /// New texts
        /// </param>
        public void NotifyText(TextsClass texts)
        {
            foreach (ElementClass element in this.elementList)
            {
                // Every element gets its caption replaced, including the first label that supplies
                // the section Text.
                string text = texts.GetText(element.TextId);
                element.Caption = text;
            }
        }

        #endregion

        /// <summary>
        /// Builds the lists (drop down, radio button)
        /// from the linearized data (amount of entries and list entries
        /// as list entries)
        /// </summary>
        /// <exception cref="FormatException">
        /// Not enough entries for list element
        /// </exception>
        private void BuildLists()
        {
            ListElementClass listElement = null;
            int count = 0;
            foreach (ElementClass element in this.elementList)
            {
                // Inside a list, the next Count elements must be list items. Any other element
                // throws.
                if (listElement != null)
                {
                    var listItem = element as ListItemElementClass;
                    if (listItem == null)
                    {
                        throw new FormatException("List Item Element expected.");
                    }
                    listElement.AddItem(listItem, listItem.Hidden);
                    ++count;
                    // Once the last item is added, the list builds its visible items and the scan
                    // looks for the next list element.
                    if (count == listElement.Count)
                    {
                        // all entries found
                        listElement.BuildVisibleItems();
                        listElement = null;
                    }
                }
                else // listElement == null
                {
                    listElement = element as ListElementClass;
                    if (listElement != null)
                    {
                        listElement.Clear();
                        count = 0;
                        // A list element must announce between 1 and 63 entries.
                        if ((listElement.Count <= 0) || (listElement.Count >= 64))
                        {
                            throw new FormatException("ListItemCount smaller 1 or greater 64");
                        }
                    }
                }
            }
            // The element list ended before the last list received all its items.
            if (listElement != null)
            {
                throw new FormatException("Not enough entries for list element.");
            }
        }

        #endregion // Methods

        #region Members

        /// <summary>
        /// Element order is the order used in the device buffers and XML. All byte layouts above
        /// depend on it.
        /// </summary>
        private List<ElementClass> elementList = new List<ElementClass>();

        #endregion // Members
    }
}

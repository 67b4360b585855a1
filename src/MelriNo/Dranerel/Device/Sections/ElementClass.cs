using System;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// base class for all elements
	/// </summary>
	public abstract class ElementClass {
		/// <summary>
		/// Index of this element's type in classTypes; set only by CreateInstance.
		/// </summary>
		protected int elementNumber;
		protected string id;
		/// <summary>
		/// Shared by every element type and never reset, so each created element gets the next
		/// count in its Id.
		/// </summary>
		private static int createdCount = 0;

		/// <summary>
		/// A type's position here is the kind byte used in buffers and the XML Type attribute.
		/// Reordering or inserting entries changes how stored data is read, so new types go at the
		/// end.
		/// </summary>
		internal static Type[] classTypes = new Type[] {
			typeof(LabelElementClass),
			typeof(LinkElementClass),
			typeof(DividerElementClass),

			typeof(StringElementClass),
			typeof(PasswordElementClass),

			typeof(Int8ElementClass),
			typeof(Int16ElementClass),
			typeof(Int32ElementClass),
			typeof(UInt8ElementClass),
			typeof(UInt16ElementClass),
			typeof(UInt32ElementClass),

			typeof(DateElementClass),
			typeof(TimeElementClass),

			typeof(CheckBoxElementClass),

			typeof(ListElementClass),
			typeof(ListItemElementClass),

			typeof(SendLinkElementClass),

			typeof(TimerElementClass),
			typeof(FlashElementClass),

			typeof(Float32ElementClass),
			typeof(DateTimeElementClass),
			typeof(Float64ElementClass)
		};

		/// <summary>
		/// Defines kind of this element (according to array classTypes).
		/// </summary>
		private byte GetKindOfElement()
		{
			// Uses the runtime type rather than elementNumber. A type missing from classTypes
			// gives IndexOf -1, which the unchecked cast turns into 255.
			return (byte)Array.IndexOf(classTypes, GetType());
		}

		/// <summary>
		/// Create an instance of a element.
		/// </summary>
		/// <param name="elementNumber">element number</param>
		public static ElementClass CreateInstance(int elementNumber)
		{
			ElementClass result = null;
		
			// Negative or too-large numbers, including a 255 kind byte from a buffer, throw here
			// instead of returning null.
			if (elementNumber >= classTypes.Length || elementNumber < 0) {
				throw new ArgumentOutOfRangeException("elementNumber", string.Format("{0} is out of Range.", elementNumber));
			}
		
			Type elementType = classTypes[elementNumber];
			if (elementType != null) {
				// Activator needs a public parameterless constructor on every listed type.
				result = Activator.CreateInstance(elementType) as ElementClass;
				result.elementNumber = elementNumber;
				createdCount ++;
				// The Id joins the kind index with the running count. Elements are sorted by Id,
				// so elements of the same kind stay in creation order.
				result.id = elementNumber.Format(2) + "-" + createdCount.Format(3);
			}
			return result;
		}

		/// <summary>
		/// Creates an instance of a ElementClass from a ByteBuffer.
		/// </summary>
		/// <param name="reader">ByteBuffer object to read from.</param>
		/// <returns> ElementClass.</returns>
		public static ElementClass CreateFromBuffer(BufferReaderClass reader)
		{
			// The record is 4 bytes: UInt16 text id, kind byte, info byte. This order must match
			// WriteToElementList.
			ushort textId = reader.ReadUInt16();
			byte kindOfElement = reader.ReadByte();
			byte info = reader.ReadByte();
			ElementClass element = ElementClass.CreateInstance(kindOfElement);
			element.TextId = textId;
			element.AdditionalInfo = info;
			return element;
		}

		public static ElementClass CreateFromXml(CommonXmlReaderClass reader)
		{
			int textId = reader.ReadIntAttribute("TextId", 0);
			// A missing Type defaults to -1, so CreateInstance throws ArgumentOutOfRangeException.
			int type = reader.ReadIntAttribute("Type", -1);
			ElementClass element = ElementClass.CreateInstance(type);
			if (element == null) {
				throw new System.FormatException("Unknown element type " + type.ToString());
			}
			// The casts keep only the low bits, e.g. AdditionalInfo="300" becomes 44.
			element.TextId = (ushort) textId;
			element.AdditionalInfo = (byte) reader.ReadIntAttribute("AdditionalInfo", 0);
			element.Name = reader.ReadStringAttribute("Name", "");
			element.Hint = reader.ReadStringAttribute("Hint", "");
			element.ReadOnly = reader.ReadBooleanAttribute("ReadOnly", false);
			element.Hidden = reader.ReadBooleanAttribute("Hidden", false);
			return element;
		}

		/// <summary>
		/// Validate data from input
		/// </summary>
		/// <param name="data">data to validate</param>
		/// <returns>true if data are valid</returns>
		public abstract ResultClass ValidateData(string data);
		
		/// <summary>
		/// Size of the data
		/// </summary>
		public abstract int GetDataSize();
		
		/// <summary>
		/// Read the data from the buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		internal abstract void ReadDataFromBuffer(BufferReaderClass reader);
		
		/// <summary>
		/// Write the data to the buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal abstract void WriteDataToBuffer(BufferWriterClass writer);
		
		/// <summary>
		/// Element from list.
		/// </summary>
		protected int ElementNumber {
			get { return elementNumber; }
		}

		/// <summary>
		/// Id of element for sorting list.
		/// </summary>
		public string Id {
			get { return id; }
		}

		/// <summary>
		/// Value read only (not changeable)
		/// </summary>
		public bool ReadOnly { get; set; }

		/// <summary>
		/// Element is hidden
		/// </summary>
		public bool Hidden { get; set; }

		/// <summary>
		/// Only link and list-item elements override this to true.
		/// </summary>
		public virtual bool HiddenInGroup { get { return false; } }
		
		/// <summary>
		/// text of element.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// hint text of element.
		/// </summary>
		public string Hint { get; set; }

		/// <summary>
		/// number of element.
		/// </summary>
		public ushort TextId { get; set; }


		/// <summary>
		/// Kind of element
		/// </summary>
		public byte KindOfElement { get { return GetKindOfElement(); } }

		/// <summary>
		/// Information for defining edit fields
		/// </summary>
		public byte AdditionalInfo { get; set; }

		/// <summary>
		/// element text.
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// data of element.
		/// </summary>
		public string Data {
			get { return GetData(); }
			set { SetData(value); }
		}

		/// <summary>
		/// Value (<see cref="Data"/>) to print in a listing. 
		/// </summary>
		/// <remarks>By default the value is identical with <see cref="Data"/>.
		/// But may differ in some cases, e.g. in lists and paswords.</remarks>
		/// <returns>Printable data as string.</returns>
		public virtual string GetPrintData() {
			return GetData();
		}
		
		/// <summary>
		/// Save element to file.
		/// </summary>
		/// <param name="writer">Binary file writer to write to.</param>
		public void WriteToElementList(BufferWriterClass writer) {
			// The field order must match CreateFromBuffer: text id, kind, info.
			writer.WriteUInt16(TextId);
			writer.WriteByte(KindOfElement);
			writer.WriteByte(AdditionalInfo);
		}

		/// <summary>
		/// Get data (value) from element.
		/// </summary>
		/// <returns>Value of the element.</returns>
		protected abstract string GetData();
		
		/// <summary>
		/// Set data (value) to <see cref="Data"/>.
		/// </summary>
		/// <param name="value">Value to be assigned.</param>
		protected abstract void SetData(string value);
	}
}

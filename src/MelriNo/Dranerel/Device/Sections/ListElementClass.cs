using System;
using System.Collections.Generic;
using MelriNo;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Sections {
	/// <summary>
	/// Element for list.
	/// </summary>
	public sealed class ListElementClass : ElementClass {
		/// <summary>
		/// itemList and hiddenList stay parallel because AddItem and Clear change both together.
		/// </summary>
		private List<ListItemElementClass> itemList = new List<ListItemElementClass>();
		private List<bool> hiddenList = new List<bool>();
		private int[] toVisibleIndex;
		private int[] fromVisibleIndex;
		private List<ListItemElementClass> visibleItems;
		/// <summary>
		/// Holds the logical item index. Data shows the visible index instead.
		/// </summary>
		private int data;

		public IList<ListItemElementClass> VisibleItems {
			get {
				// Null until BuildVisibleItems has run.
				return visibleItems.AsReadOnly();
			}
		}

		/// <summary>
		/// Returns the number of available list items.
		/// </summary>
		public int Count {
			// This is AdditionalInfo, not itemList.Count. More items than Count makes
			// BuildVisibleItems index past toVisibleIndex.
			get { return AdditionalInfo; }
		}
		
		/// <summary>
		/// Add a new list item.
		/// </summary>
		/// <param name="item">Element of type ListItemElement.</param>
		public void AddItem(ListItemElementClass item, bool isHidden)
		{
			itemList.Add(item);
			hiddenList.Add(isHidden);
		}

		/// <summary>
		/// The visible maps are left as they were; call BuildVisibleItems after refilling.
		/// </summary>
		public void Clear()
		{
			itemList.Clear();
			hiddenList.Clear();
		}

		/// <summary>
		/// Must run after the items are added and before Data or VisibleItems is used. Example:
		/// hidden [false, true, false] maps visible 0 and 1 to logical 0 and 2.
		/// </summary>
		public void BuildVisibleItems() {
			int visibleCount = 0;
			foreach (bool hidden in hiddenList) {
				if (!hidden) {
					visibleCount ++;
				}
			}
			visibleItems = new List<ListItemElementClass>(visibleCount);
			fromVisibleIndex = new int[visibleCount];
			toVisibleIndex = new int[this.Count];
			int visibleIndex = 0;
			for (int logicalIndex = 0; logicalIndex < itemList.Count; logicalIndex ++) {
				if (!hiddenList[logicalIndex]) {
					visibleItems.Add(itemList[logicalIndex]);
					// Hidden logical indexes keep the default 0 in toVisibleIndex.
					toVisibleIndex[logicalIndex] = visibleIndex;
					fromVisibleIndex[visibleIndex] = logicalIndex;
					visibleIndex ++;
				}
			}
		}

		/// <summary>
		/// validate data is correct
		/// </summary>
		/// <param name="data">data to validate</param>
		/// <returns>true if data is valid</returns>
		public override ResultClass ValidateData(string data)
		{
			return true;
		}
		
		/// <summary>
		/// data size
		/// </summary>
		/// <returns></returns>
		public override int GetDataSize()
		{
			return 1;
		}
		
		/// <summary>
		/// read data from buffer
		/// </summary>
		/// <param name="reader">data buffer</param>
		/// <return></return>
		internal override void ReadDataFromBuffer(BufferReaderClass reader)
		{
			// One byte, so the stored logical index ranges from 0 to 255.
			data = reader.ReadByte();
		}
		
		/// <summary>
		/// write data to buffer
		/// </summary>
		/// <param name="writer">data buffer</param>
		internal override void WriteDataToBuffer(BufferWriterClass writer)
		{
			writer.WriteByte((byte)data);
		}
		
		/// <summary>
		/// get data as text
		/// </summary>
		/// <returns></returns>
		protected override string GetData()
		{
			// Converts the stored logical index to the visible index shown to users.
			return toVisibleIndex[this.data].ToString();
		}
		
		/// <summary>
		/// set data from text
		/// </summary>
		/// <param name="value"></param>
		protected override void SetData(string value)
		{
			// Input that is not a number throws; an index of 0 or more that is not below the
			// visible count throws IndexOutOfRangeException.
			int visibleIndex = Convert.ToInt32(value);
			this.data = fromVisibleIndex[visibleIndex];
		}

		/// <summary>
		/// text representation
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Id + ": " + Data;
		}
		
		/// <summary>
		/// Value (<see cref="Data"/>) to print in a listing. 
		/// </summary>
		/// <remarks>In case A list, the item not its number is returned.</remarks>
		/// <returns>Printable item.</returns>
		public override string GetPrintData() {
			// Uses the logical index, so the item's Caption is printed even when that item is
			// hidden.
			return itemList[data].ToString();
		}
	}
}

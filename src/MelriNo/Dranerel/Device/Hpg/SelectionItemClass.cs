/*
 * Stores the choice as Index into items and sends it as one byte; a single choice is read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class SelectionItemClass : MenuItemClass
	{
		protected List<string> items = new List<string>();
		public int Index { get; set; }

		public override bool ReadOnly
		{
			get
			{
				return items.Count <= 1;
			}
		}
		public IList<string> GetItems()
		{
			return items.AsReadOnly();
		}

		#region Writing to Device
		public override void WriteValueToBuffer(BufferWriterClass writer)
		{
			writer.WriteByte((byte)Index);
		}
		#endregion

		public override string GetText()
		{
			return items[Index];
		}
	}
}

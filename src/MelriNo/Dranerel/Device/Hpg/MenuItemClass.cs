/*
 * Abstract base for device menu values. CreateFromBuffer reads a type byte, whose low five bits
 * choose the subclass from classTypes and whose top three bits set the reload and hide flags. It
 * then calls ReadFromBuffer, where the base reads the range id before the subclass reads its own
 * fields. Subclasses supply GetText and WriteValueToBuffer, and may override SetText, ReadOnly and
 * GetUnit.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	public abstract class MenuItemClass
	{
		protected HpgManagerClass manager;
		protected MeasurementRangeClass range;

		/// <summary>
		/// Returns the text that can be entered into a device
		/// </summary>
		public abstract string GetText();

		/// <summary>
		/// Serialize the value into a format the device understands
		/// </summary>
		public abstract void WriteValueToBuffer(BufferWriterClass writer);

		public virtual bool ReadOnly { get { return false; } }

		/// <summary>
		/// Default accepts any input and stores nothing.
		/// </summary>
		public virtual ResultClass SetText(string s)
		{
			return true;
		}

		#region CodeTableBytes

		/// <summary>
		/// Create the object which is defined by the flag bits
		/// </summary>
		static MenuItemClass CreateInstance(int typeNumber, HpgManagerClass manager)
		{
			MenuItemClass item = null;
			// Example: 0xC2 gives type 2 (MeasuredValueItemClass), with 0x80 and 0x40 set, so both
			// reload flags are true and HideInHtmlFile is false.
			var itemTypeFromFlags = typeNumber & 0x1f;
			// Valid types run from 1 to classTypes.Length-1 (1 to 10); 0 and 11 to 31 throw.
			if (itemTypeFromFlags >= classTypes.Length || itemTypeFromFlags < 1)
			{
				throw new ArgumentOutOfRangeException("typeNumber", FormatExtensions.Format("{0} is out of Range.", itemTypeFromFlags));
			}
			var itemType = classTypes[itemTypeFromFlags];
			if (itemType != null)
			{
				item = Activator.CreateInstance(itemType) as MenuItemClass;
			}
			item.TypeId = itemTypeFromFlags;
			item.manager = manager;
			item.ReloadMenuIfChanged = (typeNumber & 0x80) != 0;
			item.ReloadRangesIfChanged = (typeNumber & 0x40) != 0;
			item.HideInHtmlFile = (typeNumber & 0x20) != 0;
			return item;
		}

		/// <summary>
		/// The array index is the type number taken from the flag bits, so entries must stay at
		/// these positions.
		/// </summary>
		internal static Type[] classTypes = new[] {
			null,                               // 00 
			typeof(NormalizedItemClass),        // 01  
			typeof(MeasuredValueItemClass),     // 02 
			typeof(MeasuredDeltaItemClass),     // 03 
			typeof(BoundedNormalizedItemClass), // 04 
			typeof(BoundedDeltaItemClass),      // 05 
			typeof(NumberItemClass),            // 06 
			typeof(DelayItemClass),             // 07 
			typeof(TextSelectionItemClass),     // 08 
			typeof(RangeSelectionItemClass),    // 09 
			typeof(ActionItemClass),            // 10 
		};
		#endregion

		public int TypeId { get; set; }

		public int RangeId { get; set; }

		public bool ReloadMenuIfChanged { get; set; }

		public bool ReloadRangesIfChanged { get; set; }

		public bool HideInHtmlFile { get; set; }

		public bool HasChanged { get; set; }

		/// <summary>
		/// The type byte comes first, then the subclass fields; overrides call base.ReadFromBuffer
		/// first, so the range id always follows the type byte.
		/// </summary>
		public static MenuItemClass CreateFromBuffer(BufferReaderClass reader, HpgManagerClass manager)
		{
			var item = CreateInstance(reader.ReadByte(), manager);
			item.ReadFromBuffer(reader);
			return item;
		}

		public virtual void ReadFromBuffer(BufferReaderClass reader)
		{
			RangeId = reader.ReadByte();
			// 0xff marks an item without a measurement range; any other id indexes
			// manager.MeasurementRanges.
			if (RangeId != 0xff)
			{
				range = manager.MeasurementRanges[RangeId];
			} else {
				range = null;
			}
		}

		public string Unit
		{
			get 
			{
				return GetUnit();
			}
		}
		/// <summary>
		/// The base reports an empty unit.
		/// </summary>
		protected virtual string GetUnit()
		{
			return "";
		}

		public override string ToString()
		{
			return GetText();
		}
	}
}

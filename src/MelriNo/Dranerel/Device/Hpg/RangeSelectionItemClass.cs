/*
 * A selection whose choices are measurement-range units: after the index byte, each remaining byte
 * is a range id.
 */
using System;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class RangeSelectionItemClass : SelectionItemClass
	{
		public override void ReadFromBuffer(BufferReaderClass reader)
		{
			base.ReadFromBuffer(reader);
			Index = reader.ReadByte();
			var rangeCount = reader.UnreadBytes;
			items.Clear();

			for (var i = 0; i < rangeCount; i++)
			{
				var rangeId = reader.ReadByte();
				items.Add(manager.MeasurementRanges[rangeId].Unit);
			}
		}
	}
}

/*
 * Links an entry id to a text id; the text comes through Manager, which must be set first.
 */
namespace MelriNo.Dranerel.Device.Hpg
{
	public class MenuEntryClass
	{
		public HpgManagerClass Manager;
		public int EntryId;
		public int TextId;
		public MenuItemClass Item;

		public string GetSevenSegmentText()
		{
			return Manager.Texts.GetEncodedText(TextId);
		}

		public override string ToString()
		{
			return SevenSegmentTextConverterClass.ConvertText(GetSevenSegmentText());
		}
	}
}

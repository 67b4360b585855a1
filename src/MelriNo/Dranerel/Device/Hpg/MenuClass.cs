/*
 * Holds a device menu as two lists of entries, standard and extended, each parsed from its own
 * buffer as two-byte records of entry id and text id. Menu items are attached afterwards by entry
 * id with SetMenuItem and fetched with GetMenuItem. Both methods, and GetEntryIds, walk the
 * standard list before the extended one. Each read builds a new list in place of the old one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
	public class MenuClass
	{
		public HpgManagerClass manager;

		List<MenuEntryClass> standardEntries = new List<MenuEntryClass>();
		/// <summary>
		/// The read-only view wraps the list held at call time, so a view taken before a re-read
		/// still shows the old entries.
		/// </summary>
		public IList<MenuEntryClass> StandardEntries { get { return standardEntries.AsReadOnly(); } }

		List<MenuEntryClass> extendedEntries = new List<MenuEntryClass>();
		public IList<MenuEntryClass> ExtendedEntries { get { return extendedEntries.AsReadOnly(); } }

		public MenuClass(HpgManagerClass manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Returns distinct ids in first-seen order: standard ids 1,2 and extended ids 2,3 give
		/// 1,2,3.
		/// </summary>
		public IList<int> GetEntryIds()
		{
			var entryIds = new List<int>(standardEntries.Count + extendedEntries.Count);
			foreach (var entry in Entries())
			{
				if (!entryIds.Contains(entry.EntryId))
				{
					entryIds.Add(entry.EntryId);
				}
			}
			return entryIds;
		}

		IEnumerable<MenuEntryClass> Entries()
		{
			foreach (var entry in standardEntries) {
				yield return entry;
			}
			foreach (var entry in extendedEntries) {
				yield return entry;
			}
		}

		public void ReadStandarEntriesFromBuffer(BufferReaderClass reader)
		{
			// Each entry takes two bytes, so 6 unread bytes give a capacity of 3.
			var nrOfItems = reader.UnreadBytes / 2;
			standardEntries = new List<MenuEntryClass>(nrOfItems);
			ReadEntriesFromBuffer(standardEntries, reader);
		}

		public void ReadExtendedEntriesFromBuffer(BufferReaderClass reader)
		{
			var nrOfItems = reader.UnreadBytes / 2;
			extendedEntries = new List<MenuEntryClass>(nrOfItems);
			ReadEntriesFromBuffer(extendedEntries, reader);
		}

		/// <summary>
		/// Reads UnreadBytes/2 pairs, so with 7 bytes three entries are read and one byte stays
		/// unread. Each entry gets the manager so it can resolve its text later.
		/// </summary>
		void ReadEntriesFromBuffer(List<MenuEntryClass> entries, BufferReaderClass reader)
		{
			var nrOfItems = reader.UnreadBytes / 2;
			for (var i = 0; i < nrOfItems; i++)
			{
				var entry = new MenuEntryClass();
				entry.Manager = manager;
				entry.EntryId = reader.ReadByte();
				entry.TextId = reader.ReadByte();
				entries.Add(entry);
			}
		}

		/// <summary>
		/// Every entry with this id, in either list, gets the item; an unknown id changes nothing.
		/// </summary>
		public void SetMenuItem(int entryId, MenuItemClass item)
		{
			foreach (MenuEntryClass menuEntry in Entries())
			{
				if (menuEntry.EntryId == entryId)
				{
					menuEntry.Item = item;
				}
			}
		}

		/// <summary>
		/// Returns the first match, standard list first, or null when no entry has the id.
		/// </summary>
		public MenuItemClass GetMenuItem(int entryId)
		{
			foreach (MenuEntryClass menuEntry in Entries())
			{
				if (menuEntry.EntryId == entryId)
				{
					return menuEntry.Item;
				}
			}
			return null;
		}
	}
}

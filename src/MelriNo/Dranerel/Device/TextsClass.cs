using System;
using System.Collections.Generic;
using System.Text;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Cache of the device texts of one language, by text id.
	/// </summary>
	public class TextsClass
	{
		/// <summary>
		/// Sorted by id, so GetCacheDump lists entries in ascending id order.
		/// </summary>
		private SortedDictionary<ushort, string> texts = new SortedDictionary<ushort, string>();

		/// <summary>
		/// Gets a text, "" if it is not in the cache.
		/// </summary>
		public string GetText(ushort id)
		{
			string text;
			return texts.TryGetValue(id, out text) ? text : "";
		}

		/// <summary>
		/// Stores a text.
		/// </summary>
		public void SetText(ushort id, string text)
		{
			// An existing text for the id is overwritten.
			texts[id] = text;
		}

		/// <summary>
		/// Gets the ids not in the cache, null if all are there.
		/// </summary>
		public IList<ushort> GetMissingIds(IList<ushort> ids)
		{
			List<ushort> missing = new List<ushort>();
			foreach (ushort id in ids)
			{
				// Ids requested twice are reported once, in the order they first appear.
				if (!texts.ContainsKey(id) && !missing.Contains(id))
				{
					missing.Add(id);
				}
			}
			// Returns null instead of an empty list, so callers must check for null.
			return missing.Count > 0 ? missing : null;
		}

		/// <summary>
		/// All cached texts, one "id: text" per line.
		/// </summary>
		public string GetCacheDump()
		{
			StringBuilder dump = new StringBuilder();
			foreach (KeyValuePair<ushort, string> entry in texts)
			{
				dump.AppendLine(entry.Key + ": " + entry.Value);
			}
			return dump.ToString();
		}
	}
}

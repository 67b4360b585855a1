using System;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// Device id of 16 characters: 8 characters name, 'V' (release) or 'P' (preview), version "xx.yy", CR LF.
	/// </summary>
	public class IdClass
	{
		/// <summary>
		/// Creates an empty id.
		/// </summary>
		public IdClass()
		{
			// Empty until a Parse succeeds.
			Value = "";
		}

		/// <summary>The id without its line end</summary>
		public string Value { get; private set; }

		/// <summary>
		/// Parses the id as sent by the device.
		/// </summary>
		public ResultClass Parse(string text)
		{
			// The length is checked before text[8] is read, so short input cannot index out of
			// range.
			if (text == null || text.Length != 16 || !text.EndsWith("\r\n") || (text[8] != 'V' && text[8] != 'P'))
			{
				// A failed parse leaves the previous Value unchanged.
				return new ResultClass("Invalid device id: " + text);
			}

			// 14 characters drop the trailing CR LF.
			Value = text.Substring(0, 14);
			return true;
		}
	}
}

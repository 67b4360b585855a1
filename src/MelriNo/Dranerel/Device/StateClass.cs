using System;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Device
{
	/// <summary>
	/// State of the device: mode, state code and an optional text (or text id) and state key.
	/// </summary>
	public class StateClass : ITextSupport
	{
		/// <summary>Mode of the device</summary>
		public DeviceModeEnum DeviceMode { get; set; }

		/// <summary>State code</summary>
		public ushort StateCode { get; set; }

		/// <summary>Whether the device sent a text or a text id</summary>
		public bool HasText { get; set; }

		/// <summary>State text</summary>
		public string Text { get; set; }

		/// <summary>Whether the text is given by TextId</summary>
		public bool HasTextId { get; set; }

		/// <summary>Id of the state text</summary>
		public ushort TextId { get; set; }

		/// <summary>Whether the device sent a state key</summary>
		public bool HasStateKey { get; set; }

		/// <summary>State key</summary>
		public uint StateKey { get; set; }

		/// <summary>
		/// The state as one line.
		/// </summary>
		public string Format()
		{
			// Text is appended only with HasText and the state key only with HasStateKey, so
			// absent parts add no extra spaces.
			string result = DeviceMode + " " + StateCode.Format(4, true);
			if (HasText)
			{
				result += " " + Text;
			}
			if (HasStateKey)
			{
				result += " " + StateKey.Format(8, true);
			}
			return result;
		}

		/// <summary>
		/// The text id needed, if any.
		/// </summary>
		public IList<ushort> GetTextIds()
		{
			// Returns null, not an empty list, when no text id is needed.
			return HasTextId ? new ushort[] { TextId } : null;
		}

		/// <summary>
		/// Takes the state text from the texts.
		/// </summary>
		public void NotifyText(TextsClass texts)
		{
			// Replaces Text even when the device sent one.
			Text = texts.GetText(TextId);
		}
	}
}

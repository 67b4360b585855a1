/*
 * Contract that returns 16-bit text ids and accepts a TextsClass.
 */
using System;
using System.Collections.Generic;

namespace MelriNo.Dranerel.Device
{
	public interface ITextSupport
	{
		IList<UInt16> GetTextIds();

		void NotifyText(TextsClass texts);
	}
}

using System;

namespace MelriNo.Graphic
{
	/// <summary>
	/// Text alignment; HorizontalCenter and VerticalCenter are also the masks of the two directions.
	/// </summary>
	[Flags]
	public enum AlignmentEnum
	{
		Left = 1,
		Right = 2,
		/// <summary>
		/// Both bits set mean centered; masking with this yields the horizontal part.
		/// </summary>
		HorizontalCenter = Left | Right,
		Top = 4,
		Bottom = 8,
		VerticalCenter = Top | Bottom,
		LeftTop = Left | Top
	}
}

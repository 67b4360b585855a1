namespace MelriNo.Forms
{
	/// <summary>
	/// The width of a page, as its number of layout columns.
	/// </summary>
	public enum PageSizeEnum
	{
		/// <summary>
		/// Values equal column counts; default(PageSizeEnum) is 0, matching no member.
		/// </summary>
		Width1 = 1,
		Width2 = 2,
		Width3 = 3,
		Width4 = 4
	}
}

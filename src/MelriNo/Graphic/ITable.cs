namespace MelriNo.Graphic
{
	/// <summary>
	/// A table of text cells with captioned columns.
	/// </summary>
	public interface ITable
	{
		int RowCount { get; }

		int ColumnCount { get; }

		string GetCaption(int column);

		string GetCell(int row, int column);

		/// <summary>
		/// Returns AlignmentEnum flags; both bits of one direction mean centered.
		/// </summary>
		AlignmentEnum GetColumnAlignment(int column);
	}
}

namespace MelriNo.Graphic
{
	/// <summary>
	/// A line of a drawing, from P1 to P2.
	/// </summary>
	public struct LineStruct
	{
		/// <summary>
		/// Public mutable fields; changing a copy leaves the original unchanged.
		/// </summary>
		public PointStruct P1;

		public PointStruct P2;
	}
}

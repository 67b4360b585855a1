namespace MelriNo.Graphic
{
	/// <summary>
	/// A rectangle of a drawing.
	/// </summary>
	public struct RectangleStruct
	{
		public float Left;

		public float Top;

		public float Width;

		public float Height;

		/// <summary>
		/// Width and Height are sizes, not right or bottom coordinates.
		/// </summary>
		public RectangleStruct(float left, float top, float width, float height)
		{
			Left = left;
			Top = top;
			Width = width;
			Height = height;
		}
	}
}

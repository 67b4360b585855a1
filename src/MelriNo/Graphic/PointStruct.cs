namespace MelriNo.Graphic
{
	/// <summary>
	/// A point of a drawing.
	/// </summary>
	public struct PointStruct
	{
		/// <summary>
		/// Float coordinates, matching the CanvasClass drawing methods and GDI+ PointF.
		/// </summary>
		public float X;

		public float Y;

		public PointStruct(float x, float y)
		{
			X = x;
			Y = y;
		}
	}
}

using System;

namespace MelriNo.Graphic
{
	/// <summary>
	/// A surface to draw text and shapes on; colors are 0xRRGGBB.
	/// </summary>
	public abstract class CanvasClass
	{
		/// <summary>
		/// Set by the subclass, e.g. from the drawing surface size.
		/// </summary>
		public float Width { get; protected set; }

		public float Height { get; protected set; }

		public uint ForeGroundColor
		{
			get { return GetForegroundColor(); }
			set { SetForegroundColor(value); }
		}

		public AlignmentEnum TextAlignment
		{
			get { return GetTextAlignment(); }
			set { SetTextAlignment(value); }
		}

		protected abstract void SetBackgroundColor(uint value);

		protected abstract uint GetBackgroundColor();

		protected abstract void SetForegroundColor(uint value);

		protected abstract uint GetForegroundColor();

		protected abstract void SetTextAlignment(AlignmentEnum value);

		protected abstract AlignmentEnum GetTextAlignment();

		public abstract void SetDefaultFontSize();

		public abstract void SetFontSize(float size);

		public abstract void SetBoldFont();

		public abstract void SetRegularFont();

		public abstract float GetTextWidth(string text);

		public abstract float GetTextHeight();

		public abstract float GetTextHeight(string text);

		public abstract void Clear(float left, float top, float width, float height);

		public abstract void Fill(float left, float top, float width, float height);

		/// <summary>
		/// draws the text aligned to the point: Right puts it right of the point (it starts there), Left left of it (it ends there)
		/// </summary>
		public abstract void DrawText(float x, float y, string text);

		/// <summary>
		/// draws the text aligned in the rectangle
		/// </summary>
		public abstract void DrawText(float left, float top, float width, float height, string text);

		public abstract void DrawVerticalText(float x, float y, string text);

		public abstract void DrawLine(float x1, float y1, float x2, float y2);

		public abstract void DrawDashedLine(float x1, float y1, float x2, float y2);

		public abstract void DrawRectangle(float left, float top, float width, float height);

		public abstract void DrawFilledRectangle(float left, float top, float width, float height);

		public abstract void DrawEllipse(float left, float top, float width, float height);

		public abstract void FillPolygon(PointStruct[] points);

		public void DrawText(PointStruct point, string text)
		{
			DrawText(point.X, point.Y, text);
		}

		public void Fill(RectangleStruct rectangle)
		{
			Fill(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
		}

		public void DrawRectangle(RectangleStruct rectangle)
		{
			DrawRectangle(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
		}

		/// <summary>
		/// draws a framed bar filled to the fraction (0 to 1) of its width
		/// </summary>
		public void DrawValueBar(RectangleStruct rectangle, double value)
		{
			DrawRectangle(rectangle);
			DrawFilledRectangle(rectangle.Left, rectangle.Top, rectangle.Width * Fraction(value), rectangle.Height);
		}

		/// <summary>
		/// draws a value bar with markers at the fractions of the minimum and the maximum
		/// </summary>
		public void DrawValueBar(RectangleStruct rectangle, double value, double minimum, double maximum)
		{
			DrawValueBar(rectangle, value);
			uint color = ForeGroundColor;
			float end = rectangle.Left + rectangle.Width * Fraction(value);
			foreach (double marker in new double[] { minimum, maximum })
			{
				float x = rectangle.Left + rectangle.Width * Fraction(marker);
				// Markers inside the filled part are drawn in the XOR-inverted color, e.g. black
				// 0x000000 becomes white 0xFFFFFF, so they stay visible on the fill.
				ForeGroundColor = x < end ? color ^ 0xFFFFFFu : color;
				DrawLine(x, rectangle.Top, x, rectangle.Top + rectangle.Height);
			}
			ForeGroundColor = color;
		}

		/// <summary>
		/// draws the value right-aligned in a font as large as the rectangle holds for the given number of digits
		/// </summary>
		public void Draw7Segment(RectangleStruct rectangle, int digits, string value)
		{
			AlignmentEnum alignment = TextAlignment;
			SetFontSize(10);
			// The font is measured at size 10 and scaled by the tighter of the width and height
			// ratios; digits below 1 count as 1. E.g. width 90 where "888" measures 30 at size 10
			// gives scale 3.
			float scale = Math.Min(rectangle.Width / GetTextWidth(new string('8', Math.Max(digits, 1))), rectangle.Height / GetTextHeight());
			// Scaling from 9 rather than 10 makes the font a tenth smaller than the measured fit:
			// scale 3 gives 27; the size never drops below 1.
			SetFontSize(Math.Max(1f, 9 * scale));
			TextAlignment = AlignmentEnum.Right | AlignmentEnum.VerticalCenter;
			DrawText(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, value);
			TextAlignment = alignment;
			// The font returns to the default size, not to the size in use before the call.
			SetDefaultFontSize();
		}

		/// <summary>
		/// draws the value as <see cref="Draw7Segment(RectangleStruct, int, string)"/> with the minimum and maximum small below it
		/// </summary>
		public void Draw7Segment(RectangleStruct rectangle, int digits, string value, string minimum, string maximum)
		{
			// The bottom quarter holds minimum and maximum: height 40 gives the value 30 and the
			// limits 10.
			float height = rectangle.Height / 4;
			float top = rectangle.Top + rectangle.Height - height;
			Draw7Segment(new RectangleStruct(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height - height), digits, value);
			AlignmentEnum alignment = TextAlignment;
			TextAlignment = AlignmentEnum.Left | AlignmentEnum.VerticalCenter;
			DrawText(rectangle.Left, top, rectangle.Width, height, minimum);
			TextAlignment = AlignmentEnum.Right | AlignmentEnum.VerticalCenter;
			DrawText(rectangle.Left, top, rectangle.Width, height, maximum);
			TextAlignment = alignment;
		}

		/// <summary>
		/// Clamps to 0..1, so out-of-range values draw an empty or full bar, or a marker at the
		/// edge.
		/// </summary>
		private static float Fraction(double value)
		{
			return (float)Math.Max(0, Math.Min(1, value));
		}
	}
}

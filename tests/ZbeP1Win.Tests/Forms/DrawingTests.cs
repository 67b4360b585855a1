/*
 * Tests drawing through FormsCanvasClass, and the text that HtmlPanel makes of HTML. Draw wraps a
 * new 100 by 40 bitmap in a canvas, runs the drawing and returns the bitmap. Pixels that are never
 * drawn keep alpha 0, which the tests use to tell drawn areas from blank ones.
 */
using System.Drawing;
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;
using MelriNo.HtmlRenderer.Forms;
using Xunit;

namespace ZbeP1Win.Tests.Forms
{
	[Collection("Forms")]
	[ClosesWindows]
	public class DrawingTests
	{
		private static Bitmap Draw(System.Action<CanvasClass> draw)
		{
			Bitmap bitmap = new Bitmap(100, 40);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				draw(new FormsCanvasClass(graphics, new Font(FontFamily.GenericSansSerif, 12), bitmap.Size));
			}
			return bitmap;
		}

		[Fact]
		public void CanvasFillsWithOpaqueRgbColor()
		{
			Bitmap bitmap = Draw(canvas =>
			{
				// 0xFF0000 is an RGB value without alpha; it must still be drawn opaque, equal to
				// Color.Red.
				canvas.ForeGroundColor = 0xFF0000;
				canvas.Fill(new RectangleStruct(0, 0, 50, canvas.Height));
			});

			Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(10, 10).ToArgb());
			Assert.Equal(0, bitmap.GetPixel(80, 10).A);
		}

		[Fact]
		public void ValueBarIsFilledToItsClampedFraction()
		{
			// 0.5 of 100 pixels fills x=40 but not x=60; 1.5 is clamped to 1, so the 50-pixel bar
			// fills x=45 and leaves x=60 empty.
			Bitmap half = Draw(canvas => canvas.DrawValueBar(new RectangleStruct(0, 0, 100, 40), 0.5));
			Bitmap over = Draw(canvas => canvas.DrawValueBar(new RectangleStruct(0, 0, 50, 40), 1.5));

			Assert.Equal(255, half.GetPixel(40, 20).A);
			Assert.Equal(0, half.GetPixel(60, 20).A);
			Assert.Equal(255, over.GetPixel(45, 20).A);
			Assert.Equal(0, over.GetPixel(60, 20).A);
		}

		[Fact]
		public void RightAlignedTextStartsAtItsPoint()
		{
			Bitmap bitmap = Draw(canvas =>
			{
				canvas.TextAlignment = AlignmentEnum.Right | AlignmentEnum.Top;
				canvas.DrawText(new PointStruct(50, 5), "8888");
			});

			bool left = false;
			bool right = false;
			for (int x = 0; x < 100; x++)
			{
				for (int y = 0; y < 40; y++)
				{
					// With right alignment, nothing may be drawn left of x=48, and some pixel must
					// be drawn right of x=50.
					left |= x < 48 && bitmap.GetPixel(x, y).A > 0;
					right |= x > 50 && bitmap.GetPixel(x, y).A > 0;
				}
			}
			Assert.False(left);
			Assert.True(right);
		}

		[Fact]
		public void HtmlPanelShowsParagraphsAndTableRows()
		{
			HtmlPanel panel = new HtmlPanel();
			panel.Text = "<html><head><title>x</title></head><body><p>Switch\n points</p>"
				+ "<table><tr><th>Name</th><th>Value</th></tr>\n<tr><td>SP1</td> <td>2&nbsp;bar</td></tr></table>Line<br>break</body></html>";

			// Line breaks inside a paragraph become spaces, and a paragraph or table ends with a
			// blank line; cells are joined by tabs, rows by newlines, and br by a newline; nbsp
			// stays U+00A0, and the title is not shown.
			Assert.Equal("Switch points\n\nName\tValue\nSP1\t2\u00a0bar\n\nLine\nbreak", panel.Controls[0].Text);
		}
	}
}

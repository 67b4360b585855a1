using System.Drawing;

using ComponentPro.Pdf;
using ComponentPro.Pdf.Graphics;

using MelriNo.Graphic;

namespace MelriNo.Pdf
{
    /// <summary>
    /// Canvas that draws onto a PDF page.
    /// </summary>
    public sealed class PdfCanvasClass : CanvasClass
    {
        #region static part

        /// <summary>
        /// ColorToUint
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static uint ColorToUint(Color value)
        {
            // Drops the alpha byte so callers see plain 0xRRGGBB: opaque red 0xFFFF0000 becomes
            // 0xFF0000.
            return ((uint)value.ToArgb()) & 0xffffff;
        }

        /// <summary>
        /// UintToColor
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static Color UintToColor(uint value)
        {
            // Forces alpha to 0xFF whatever the top byte held, so every colour set through here is
            // opaque: 0x00FF00 becomes 0xFF00FF00. In an unchecked context the int cast keeps the
            // bit pattern, giving the negative ARGB value that opaque colours have.
            return Color.FromArgb((int)(value | 0xff000000));
        }
        #endregion

        #region private fields

        /// <summary>
        /// PdfGraphics
        /// </summary>
        private PdfGraphics graphics;

        /// <summary>
        /// Font
        /// </summary>
        private Font font;

        /// <summary>
        /// PdfFont
        /// </summary>
        private PdfFont pdfFont;

        /// <summary>
        /// PdfColor
        /// </summary>
        private PdfColor backgroundColor;

        /// <summary>
        /// PdfColor
        /// </summary>
        private PdfColor foregroundColor;

        /// <summary>
        /// PdfBrush
        /// </summary>
        private PdfBrush backgroundBrush;

        /// <summary>
        /// PdfBrush
        /// </summary>
        private PdfBrush foregroundBrush;

        /// <summary>
        /// PdfPen
        /// </summary>
        private PdfPen foregroundPen;

        /// <summary>
        /// PdfStringAlignment
        /// </summary>
        private AlignmentEnum textAlignment;

        /// <summary>
        /// PdfStringFormat
        /// </summary>
        private PdfStringFormat stringFormat;

        /// <summary>
        /// Font size at Init
        /// </summary>
        private float defaultFontSize;

        /// <summary>
        /// x offset for each draw command
        /// </summary>
        private float xOffset;

        /// <summary>
        /// y offset for each draw command
        /// </summary>
        private float yOffset;
        #endregion

        #region public constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MelriNo.Pdf.PdfCanvasClass"/> class.
        /// </summary>
        /// <param name="graphics">PdfGraphics.</param>
        /// <param name="font">Font.</param>
        /// <param name="size">Size of the Document.</param>
        /// <param name="xOffset">X offset for each draw command.</param>
        /// <param name="yOffset">Y offset for each draw command.</param>
        public PdfCanvasClass(PdfGraphics graphics, Font font, Size size, float xOffset, float yOffset)
        {
            // Every drawing call adds xOffset and yOffset to positions only; widths, heights and
            // the Width and Height set below are never shifted.
            this.graphics = graphics;
            this.font = font;
            this.xOffset = xOffset;
            this.yOffset = yOffset;
            // pdfFont is rebuilt whenever font changes, because measuring and drawing use pdfFont
            // while GetTextHeight() reads font.
            this.pdfFont = new PdfTrueTypeFont(font, true);
            this.Width = size.Width;
            this.Height = size.Height;
            // Captured once here; SetFont does not update it, so SetDefaultFontSize always returns
            // to the constructor's font size.
            this.defaultFontSize = font.Size;
            // Runs after the fields above so brushes, pen and string format exist before any draw
            // call: white background, black text, left-top alignment.
            this.SetBackgroundColor(0xffffff);
            this.SetForegroundColor(0x000000);
            this.SetTextAlignment(AlignmentEnum.LeftTop);
        }
        #endregion

        #region Font part

        /// <summary>
        /// Sets the font.
        /// </summary>
        /// <param name="font">Font.</param>
        public void SetFont(Font font)
        {
            this.font = font;
            // Also rebuilds pdfFont so measurement and drawing follow the new font.
            this.pdfFont = new PdfTrueTypeFont(font, true);
        }

        /// <summary>
        /// Sets the default size of the font.
        /// </summary>
        public override void SetDefaultFontSize()
        {
            this.SetFontSize(this.defaultFontSize);
        }

        /// <summary>
        /// Sets the size of the font.
        /// </summary>
        /// <param name="size">Size.</param>
        public override void SetFontSize(float size)
        {
            // Skips rebuilding both fonts when the size is unchanged; family and style are kept.
            if (font.Size != size)
            {
                font = new Font(font.FontFamily, size, font.Style);
                pdfFont = new PdfTrueTypeFont(font, true);
            }
        }

        /// <summary>
        /// Sets the bold font.
        /// </summary>
        public override void SetBoldFont()
        {
            // Replaces the whole style with Bold, so italic or underline from an earlier font is
            // dropped; size and family are kept.
            font = new Font(font.FontFamily, font.Size, FontStyle.Bold);
            pdfFont = new PdfTrueTypeFont(font, true);
        }

        /// <summary>
        /// Sets the normal font.
        /// </summary>
        public override void SetRegularFont()
        {
            // Clears every style flag, not only bold.
            font = new Font(font.FontFamily, font.Size, FontStyle.Regular);
            pdfFont = new PdfTrueTypeFont(font, true);
        }
        #endregion

        #region Color part

        /// <summary>
        /// Sets the color of the background.
        /// </summary>
        /// <param name="value">Value.</param>
        protected override void SetBackgroundColor(uint value)
        {
            // The brush is rebuilt with the colour so Clear always paints the latest background.
            backgroundColor = UintToColor(value);
            backgroundBrush = new PdfSolidBrush(backgroundColor);
        }

        /// <summary>
        /// Gets the color of the background.
        /// </summary>
        /// <returns>Value.</returns>
        protected override uint GetBackgroundColor()
        {
            return ColorToUint(backgroundColor);
        }

        /// <summary>
        /// Sets the color of the foreground.
        /// </summary>
        /// <param name="value">Value.</param>
        protected override void SetForegroundColor(uint value)
        {
            // Brush and pen are recreated together so text, fills and lines share one colour; the
            // pen is 1 unit wide, and DrawDashedLine changes its dash style only while it draws.
            foregroundColor = new PdfColor(UintToColor(value));
            foregroundBrush = new PdfSolidBrush(foregroundColor);
            foregroundPen = new PdfPen(foregroundColor, 1);
        }

        /// <summary>
        /// Gets the color of the foreground.
        /// </summary>
        /// <returns>Value.</returns>
        protected override uint GetForegroundColor()
        {
            return ColorToUint(foregroundColor);
        }
        #endregion

        #region Text part

        /// <summary>
        /// Gets the width of the text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Width.</returns>
        public override float GetTextWidth(string text)
        {
            // Measures with pdfFont, the same font DrawText uses on the page.
            SizeF size = pdfFont.MeasureString(text);
            return size.Width;
        }

        /// <summary>
        /// Gets the height of the text.
        /// </summary>
        /// <returns>Height.</returns>
        public override float GetTextHeight()
        {
            // Uses the System.Drawing font line spacing plus 1, with no text involved; the
            // overload below measures the actual string through pdfFont, and the two results can
            // differ.
            return font.GetHeight() + 1;
        }

        /// <summary>
        /// Gets the height of the text.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <returns>Height.</returns>
        public override float GetTextHeight(string text)
        {
            SizeF size = pdfFont.MeasureString(text);
            return size.Height;
        }

        /// <summary>
        /// Clears the background.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public override void Clear(float left, float top, float width, float height)
        {
            // Paints a rectangle in the background brush; earlier content is covered, not removed.
            this.graphics.DrawRectangle(this.backgroundBrush, left + this.xOffset, top + this.yOffset, width, height);
        }

        /// <summary>
        /// Fills the rectangle with foreground color.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public override void Fill(float left, float top, float width, float height)
        {
            // Same as Clear but with the foreground brush and no outline.
            this.graphics.DrawRectangle(this.foregroundBrush, left + this.xOffset, top + this.yOffset, width, height);
        }

        /// <summary>
        /// Sets the text alignment.
        /// </summary>
        /// <param name="value">Value.</param>
        protected override void SetTextAlignment(AlignmentEnum value)
        {
            this.textAlignment = value;
            // A fresh format is built each time, so no alignment from an earlier call carries
            // over.
            this.stringFormat = new PdfStringFormat();
            
            // Only an exact Left or Right after masking picks that side; any other result,
            // including zero or both bits, centres the text.
            AlignmentEnum ha = value & AlignmentEnum.HorizontalCenter;

            if (ha == AlignmentEnum.Left)
            {
                this.stringFormat.Alignment = PdfTextAlignment.Left;
            }
            else if (ha == AlignmentEnum.Right)
            {
                this.stringFormat.Alignment = PdfTextAlignment.Right;
            }
            else
            {
                this.stringFormat.Alignment = PdfTextAlignment.Center;
            }

            // Same rule vertically: exact Top or Bottom, otherwise Middle.
            ha = value & AlignmentEnum.VerticalCenter;

            if (ha == AlignmentEnum.Top)
            {
                this.stringFormat.LineAlignment = PdfVerticalAlignment.Top;
            }
            else if (ha == AlignmentEnum.Bottom)
            {
                this.stringFormat.LineAlignment = PdfVerticalAlignment.Bottom;
            }
            else
            {
                this.stringFormat.LineAlignment = PdfVerticalAlignment.Middle;
            }
        }

        /// <summary>
        /// Gets the text alignment.
        /// </summary>
        /// <returns>Value.</returns>
        protected override AlignmentEnum GetTextAlignment()
        {
            return this.textAlignment;
        }

        /// <summary>
        /// Draws the specified text.
        /// </summary>
        /// <param name="x">X.</param>
        /// <param name="y">Y.</param>
        /// <param name="text">Text.</param>
        public override void DrawText(float x, float y, string text)
        {
            this.graphics.DrawString(text, this.pdfFont, this.foregroundBrush, x + this.xOffset, y + this.yOffset, this.stringFormat);
        }

        /// <summary>
        /// Draws the specified text.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="text">Text.</param>
        public override void DrawText(float left, float top, float width, float height, string text)
        {
            // The offset moves the box; alignment from stringFormat is then applied inside it.
            RectangleF rectangle = new RectangleF(left + this.xOffset, top + this.yOffset, width, height);
            this.graphics.DrawString(text, this.pdfFont, this.foregroundBrush, rectangle, this.stringFormat);
        }

        /// <summary>
        /// Draws the vertical text.
        /// </summary>
        /// <param name="x">The AbsoluteX.</param>
        /// <param name="y">The AbsoluteY.</param>
        /// <param name="text">Text.</param>
        public override void DrawVerticalText(float x, float y, string text)
        {
            // The measured width decides how far the rotated text reaches, so it is taken with the
            // current pdfFont before any transform.
            SizeF size = pdfFont.MeasureString(text);

            // Save and Restore bracket the transform so later calls draw unrotated and unshifted.
            graphics.Save();
            // Moving the origin down by the text width makes the rotated run, which is as long as
            // that width, end back at y: width 50 at y 10 puts the origin at 60.
            graphics.TranslateTransform(x + this.xOffset, y + this.yOffset + size.Width);
            graphics.RotateTransform(270.0f);
            // Drawn in the rotated frame, so the box starts at 0,0 and is sized to the measured
            // text.
            graphics.DrawString(text, this.pdfFont, this.foregroundBrush, new RectangleF(0, 0, size.Width, size.Height), this.stringFormat);
            graphics.Restore();
        }
        #endregion

        #region Graphic part

        /// <summary>
        /// Draws the specified line.
        /// </summary>
        /// <param name="x1">X1.</param>
        /// <param name="y1">Y1.</param>
        /// <param name="x2">X2.</param>
        /// <param name="y2">Y2.</param>
        public override void DrawLine(float x1, float y1, float x2, float y2)
        {
            this.graphics.DrawLine(this.foregroundPen, x1 + this.xOffset, y1 + this.yOffset, x2 + this.xOffset, y2 + this.yOffset);
        }

        /// <summary>
        /// Draws the dashed line.
        /// </summary>
        /// <param name="x1">X1.</param>
        /// <param name="y1">Y1.</param>
        /// <param name="x2">X2.</param>
        /// <param name="y2">Y2.</param>
        public override void DrawDashedLine(float x1, float y1, float x2, float y2)
        {
            // The shared pen's dash style is saved and put back after drawing so later DrawLine
            // calls stay solid.
            PdfDashStyle style = foregroundPen.DashStyle;
            float[] pattern = this.foregroundPen.DashPattern;

            foregroundPen.DashStyle = PdfDashStyle.Dash;
            this.graphics.DrawLine(this.foregroundPen, x1 + this.xOffset, y1 + this.yOffset, x2 + this.xOffset, y2 + this.yOffset);
            foregroundPen.DashStyle = style;
        }

        /// <summary>
        /// Draws the rectangle.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public override void DrawRectangle(float left, float top, float width, float height)
        {
            this.graphics.DrawRectangle(this.foregroundPen, left + this.xOffset, top + this.yOffset, width, height);
        }

        /// <summary>
        /// Draws the filled rectangle.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public override void DrawFilledRectangle(float left, float top, float width, float height)
        {
            // Outlines with the pen and fills with the brush, both in the foreground colour.
            this.graphics.DrawRectangle(this.foregroundPen, this.foregroundBrush, left + this.xOffset, top + this.yOffset, width, height);
        }

        /// <summary>
        /// Draws the ellipse.
        /// </summary>
        /// <param name="left">Left.</param>
        /// <param name="top">Top.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        public override void DrawEllipse(float left, float top, float width, float height)
        {
            this.graphics.DrawEllipse(this.foregroundPen, left + this.xOffset, top + this.yOffset, width, height);
        }

        /// <summary>
        /// Fills the polygon.
        /// </summary>
        /// <param name="pointStruct">Point struct.</param>
        public override void FillPolygon(PointStruct[] pointStruct)
        {
            int i = 0;
            // The library takes PointF, so the points are copied one by one; an empty input gives
            // an empty array.
            PointF[] point = new PointF[pointStruct.Length];

            foreach (PointStruct pt in pointStruct)
            {
                point[i] = new PointF(pointStruct[i].X, pointStruct[i].Y);
                i++;
            }
            // Filled only, with the foreground brush and no outline.
            this.graphics.DrawPolygon(this.foregroundBrush, point);
        }

        /// <summary>
        /// Draws the bitmap.
        /// </summary>
        /// <param name="rect">Rect.</param>
        /// <param name="bitmap">Bitmap.</param>
        public void DrawBitmap(RectangleStruct rect, Bitmap bitmap)
        {
            // A new PdfBitmap is made on every call; a caller drawing the same image often can
            // pass a PdfBitmap to the overload below instead.
            PdfBitmap pdfBitmap = new PdfBitmap(bitmap);
            this.DrawBitmap(rect, pdfBitmap);
        }

        /// <summary>
        /// Draws the bitmap.
        /// </summary>
        /// <param name="rect">Rect.</param>
        /// <param name="bitmap">Bitmap.</param>
        public void DrawBitmap(RectangleStruct rect, PdfBitmap bitmap)
        {
            // Only the position is offset; the image is scaled to the rect's width and height.
            this.graphics.DrawImage(bitmap, rect.Left + this.xOffset, rect.Top + this.yOffset, rect.Width, rect.Height);
        }
        #endregion
    }
}

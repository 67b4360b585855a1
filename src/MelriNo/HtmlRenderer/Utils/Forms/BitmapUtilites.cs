using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace MelriNo.HtmlRenderer.Utils.Forms
{
    /// <summary>
    /// Structure are used to store enhanced image information from unmanaged code.<br />
    /// This is a BITMAPINFOHEADER which is always followed by three RGBQUAD structures.<br />
    /// This is why this structure should be used with C++ pointers or custom marshaling.
    /// </summary>
    internal struct BitMapInfo
    {
        /// <summary>
        /// Specifies the number of bytes required by the struct.<br />
        /// This member must be set to the size of the BITMAPINFOHEADER structure, for example.
        /// </summary>
        public int biSize;

        /// <summary>
        /// Specifies the width of the image, in pixels.
        /// </summary>
        public int biWidth;

        /// <summary>
        /// Specifies the height of the image, in pixels.
        /// </summary>
        public int biHeight;

        /// <summary>
        /// Specifies the number of planes for the target device. This value must be set to 1.
        /// </summary>
        public short biPlanes;

        /// <summary>
        /// Specifies the number of bits per pixel.<br />
        /// The biBitCount member of the BITMAPINFOHEADER structure determines the number of bits that define each pixel and the maximum number of colors in the bitmap.
        /// </summary>
        public short biBitCount;

        /// <summary>
        /// For compressed video and YUV formats, this member is a FOURCC code, specified as a DWORD in little-endian order. <br />
        /// For example, YUYV video has the FOURCC 'VYUY' or 0x56595559.
        /// </summary>
        public int biCompression;

        /// <summary>
        /// Specifies the size, in bytes, of the image.<br />
        /// This can be set to 0 for uncompressed RGB bitmaps.<br />
        /// </summary>
        public int biSizeImage;

        /// <summary>
        /// Specifies the horizontal resolution, in pixels per meter, of the target device for the bitmap.
        /// </summary>
        public int biXPelsPerMeter;

        /// <summary>
        /// Specifies the vertical resolution, in pixels per meter, of the target device for the bitmap.
        /// </summary>
        public int biYPelsPerMeter;

        /// <summary>
        /// Specifies the number of color indices in the color table that are actually used by the bitmap.<br />
        /// If this value is zero, the bitmap uses the maximum number of colors corresponding to the value of the biBitCount member for the compression mode specified by biCompression.
        /// </summary>
        public int biClrUsed;

        /// <summary>
        /// Specifies the number of color indices that are considered important for displaying the bitmap.<br />
        /// If this value is zero, all colors are important.
        /// </summary>
        public int biClrImportant;

        /// <summary>
        /// First color table entry, declared as four separate bytes. Under default sequential
        /// layout, declaration order is memory order, so these must stay blue, green, red, reserved
        /// and come after biClrImportant.
        /// </summary>
        public byte bmiColors_rgbBlue;
        public byte bmiColors_rgbGreen;
        public byte bmiColors_rgbRed;
        /// <summary>
        /// Completes the four-byte entry so the struct size matches. Only one of the three entries
        /// is declared, so the other two lie past the end of this struct and need a pointer or
        /// custom marshaling.
        /// </summary>
        public byte bmiColors_rgbReserved;
    }
}

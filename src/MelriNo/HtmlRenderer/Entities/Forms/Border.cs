using System.Drawing;
using MelriNo.HtmlRenderer.Entities.Forms;
using Point = System.Drawing.Point;

namespace MelriNo.HtmlRenderer.Entities.Forms
{
    /// <summary>
    /// the sides of a border
    /// </summary>
    internal enum Border
    {
        /// <summary>
        /// Declared in CSS side order: top, right, bottom, left, with values 0 to 3.
        /// </summary>
        Top,
        Right,
        Bottom,
        Left
    }
}

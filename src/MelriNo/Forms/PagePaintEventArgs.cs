/*
 * Paint event data for a page. The constructor wraps the Graphics, font and size in a
 * FormsCanvasClass, which is exposed only through the CanvasClass base type. The page name is
 * passed on to PageEventArgs.
 */
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;

namespace MelriNo.Forms
{


    public class PagePaintEventArgs : PageEventArgs
    {
        private FormsCanvasClass canvas;

        public CanvasClass Canvas { get { return canvas; } }


        public PagePaintEventArgs(string name, System.Drawing.Graphics graphics, System.Drawing.Font font,
            System.Drawing.Size size)
            : base(name)
        {
            canvas = new FormsCanvasClass(graphics, font, size);
        }


    }


}

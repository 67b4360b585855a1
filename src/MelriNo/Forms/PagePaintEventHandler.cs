/*
 * Signature for page paint handlers that receive a canvas through PagePaintEventArgs.
 */
namespace MelriNo.Forms
{

    public delegate void PagePaintEventHandler(PageClass sender, PagePaintEventArgs e);

}

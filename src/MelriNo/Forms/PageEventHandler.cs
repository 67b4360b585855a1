/*
 * Signature for PageClass events, such as the click handler ResultDialog registers for its Details
 * link.
 */
namespace MelriNo.Forms
{

    public delegate void PageEventHandler(PageClass sender, PageEventArgs e);

}

/*
 * Signature for PageBoxClass events, passing the sender and PageBoxEventArgs.
 */
namespace MelriNo.Forms
{

    public delegate void PageBoxEventHandler(PageBoxClass sender, PageBoxEventArgs e);

}

/*
 * Signature for cancellable PageBoxClass events carrying PageBoxCancelEventArgs.
 */
namespace MelriNo.Forms
{

    public delegate void PageBoxCancelEventHandler(PageBoxClass sender, PageBoxCancelEventArgs e);

}

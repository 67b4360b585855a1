/*
 * Signature for cancellable DialogClass events that carry DialogCancelEventArgs.
 */
namespace MelriNo.Forms
{

    public delegate void DialogCancelEventHandler(DialogClass sender, DialogCancelEventArgs e);

}

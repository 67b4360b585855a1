/*
 * Delegate for a page box's cancelable PageDeselecting event.
 */
namespace MelriNo.Forms
{
   public delegate void PageBoxCancelEventHandler(object sender, PageBoxCancelEventArgs e);
}

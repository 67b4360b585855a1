/*
 * Signature for FooterClass events, passing the footer and its FooterEventArgs.
 */
namespace MelriNo.Forms
{

    public delegate void FooterEventHandler(FooterClass sender, FooterEventArgs e);

}

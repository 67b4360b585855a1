/*
 * Signature for progress polling; MessageHeaderClass raises it on each timer tick.
 */
namespace MelriNo.Forms
{

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

}

/*
 * Signature for plain DialogClass events that carry no extra data.
 */
using System;

namespace MelriNo.Forms
{

    public delegate void DialogEventHandler(DialogClass sender, EventArgs e);

}

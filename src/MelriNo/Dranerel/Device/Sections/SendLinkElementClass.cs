namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// An element with radio buttons or drop down box and a "send" button
    /// as selection.
    /// </summary>
    public sealed class SendLinkElementClass : LinkElementClass
    {
        #region Construction

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public SendLinkElementClass()
        {
        }

        #endregion
    }
}

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The switching direction of a switch output, in the order of the selection lists.
    /// </summary>
    public enum SwitchingDirectionEnum
    {
        /// <summary>
        /// The numeric values are the positions in the selection lists and must stay 0 and 1.
        /// </summary>
        NormallyClose = 0,
        NormallyOpen = 1
    }
}

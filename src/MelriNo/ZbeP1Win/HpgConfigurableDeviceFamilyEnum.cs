namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The device families configurable through the HPG protocol; None for devices of no family.
    /// </summary>
    public enum HpgConfigurableDeviceFamilyEnum
    {
        /// <summary>
        /// Zero, so default(HpgConfigurableDeviceFamilyEnum) is None; the dialog tests against it.
        /// </summary>
        None = 0,
        Unknown,
        EDS3000,
        ENS3000,
        ETS3000,
        EDS824
    }
}

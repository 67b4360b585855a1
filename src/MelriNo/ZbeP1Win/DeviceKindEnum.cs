namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// The kinds of configurable devices.
    /// </summary>
    public enum DeviceKindEnum
    {
        /// <summary>
        /// These members have no explicit values, so reordering them changes their numbers.
        /// </summary>
        Eds4000Device,
        Eds81xDevice,
        KnownHpgConfigurableDevice,
        UnknownHpgConfigurableDevice
    }
}

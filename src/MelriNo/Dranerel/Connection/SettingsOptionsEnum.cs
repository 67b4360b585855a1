using System;

namespace MelriNo.Dranerel.Connection
{
    /// <summary>
    /// Options for controls shown in connection setting dialog.
    /// </summary>
    [Flags]
    public enum SettingsOptionsEnum
    {
        /// <summary>
        /// Port name settings.
        /// </summary>
        Port = 0x0001,

        /// <summary>
        /// Baud rate.
        /// </summary>
        Baudrate = 0x0002,

        /// <summary>
        /// Peripheral address.
        /// </summary>
        Address = 0x0004,

        /// <summary>
        /// Settings of starte, stop bits and patity.
        /// </summary>
        StartStopParity = 0x0008,

        /// <summary>
        /// HART modem setting.
        /// </summary>
        HartModem = 0x0010,

        /// <summary>
        /// Complete settings.
        /// </summary>
        CompleteSettings = Port | Baudrate | Address | StartStopParity | HartModem,

        /// <summary>
        /// Settings needed for DRANEREL tools.
        /// </summary>
        StandardForDranerelTools = Port | Baudrate | Address | HartModem,

        /// <summary>
        /// Port and baud rate settings.
        /// </summary>
        Serial = Port | Baudrate,

        /// <summary>
        /// Baud rate.
        /// </summary>
        BaudRate = Baudrate,
    }
}

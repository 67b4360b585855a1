using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    public class Commands {

        /// <summary>
        /// Fester I2C-Adresswert.
        /// </summary>
        public const byte I2cAddress = 0xF0;
        /// <summary>
        /// Eintritt in einen codierten Datenbereich
        /// </summary>
        public const byte StartCalibration = 0x10;
        /// <summary>
        /// ReadEEWord-Kommando für die Bytes 0 und 1
        /// </summary>
        public const byte ReadEeWord0 = 0x60;
        /// <summary>
        /// ReadEEWord-Kommando für die Bytes 2 und 3
        /// </summary>
        public const byte ReadEeWord1 = 0x70;
        public const byte ReadEeWord = 0x78;

        public const byte WriteEeReg = 0x28;
        /// <summary>
        /// ReadRam-Kommando für die Bytes 0 und 1
        /// </summary>
        public const byte ReadRam0 = 0x40;
        /// <summary>
        /// ReadRam-Kommando für die Bytes 2 und 3
        /// </summary>
        public const byte ReadRam1 = 0x50;
        /// <summary>
        /// WriteRam-Kommando für die Bytes 0 und 1
        /// </summary>
        public const byte WriteRam0 = 0xA0;
        /// <summary>
        /// WriteRam-Kommando für die Bytes 2 und 3
        /// </summary>
        public const byte WriteRam1 = 0xB0;
        /// <summary>
        /// CopyRam-Kommando für die Bytes 0 und 1
        /// </summary>
        public const byte CopyRam0 = 0xC0;
        /// <summary>
        /// CopyRam-Kommando für die Bytes 2 und 3
        /// </summary>
        public const byte CopyRam1 = 0xD0;
        /// <summary>
        /// CopyRamToEepromJobClass sends this byte on its own, with no address bits and no data.
        /// </summary>
        public const byte CopyRam = 0xD8;

        public const byte WriteEeWord = 0x38;

    }

    //##########################################################################

}

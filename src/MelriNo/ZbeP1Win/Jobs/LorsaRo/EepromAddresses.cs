/*
 * Holds the word indices used both as EEPROM addresses and as slots of eds4kDevice.Data. The
 * fields are static and writable, not constants.
 */
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.Jobs.LorsaRo {
    //##########################################################################

    public class EepromAddresses {

        public static byte LowerRawValue = 34;
        public static byte UpperRawValue = 35;
        public static byte SwitchOutputVariant = 36;
        public static byte Unit = 68;
        public static byte RangeSpan = 72;
        public static byte RangeOffset = 73;
        public static byte RangeStep = 74;
        public static byte RangePoint = 75;
        public static byte NoiseOptimisation = 76;
        public static byte ProgrammingCounter = 78;
        public static byte MaterialNumberHigh = 70;
        public static byte MaterialNumberLow = 71;

        public static byte PortControlWord = 19;

        public static byte Crc = 20;

        /// <summary>
        /// Each switching point takes three consecutive words from its start: point, hysteresis,
        /// then the delay word. SwitchingPoint2 at 13 spans 13 to 15, and SwitchingPoint1 at 16
        /// spans 16 to 18, just below PortControlWord at 19.
        /// </summary>
        public static byte SwitchingPoint1 = 16;
        public static byte SwitchingPoint2 = 13;

        public EepromAddresses() {
        }
    }

    //##########################################################################

}

/*
 * Gives a typed view of one switching point stored as three words in eds4kDevice.Data: the raw
 * point, the hysteresis, and a word holding both delays. Getters decode and setters encode
 * directly in that shared array, using LowerRawValue and NoiseOptimisation from the device's
 * calibration data. That calibration data must therefore be loaded before these properties are
 * read or set.
 */
using System;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.LorsaRo {

    //##########################################################################

    public class InternalSwitchingPointDataClass {

        /// <summary>
        /// Indexed by spNr: 0 selects the point at word 16 and 1 the point at word 13. Any other
        /// spNr throws IndexOutOfRangeException on first access.
        /// </summary>
        static readonly int[] SpStartAddersses = new int[] { EepromAddresses.SwitchingPoint1, EepromAddresses.SwitchingPoint2 };

        Eds4kDeviceClass eds4kDevice;
        int spNr;

        public InternalSwitchingPointDataClass(Eds4kDeviceClass eds4kDevice, int spNr) {
            this.eds4kDevice = eds4kDevice;
            this.spNr = spNr;
        }

        //-----

        public UInt16 SwitchingPoint {
            get {
                return this.GetSwitchingPoint();
            }
            set {
                this.SetSwitchingPoint(value);
            }
        }

        /// <summary>
        /// Encoding adds LowerRawValue, subtracts NoiseOptimisation and shifts left by 5, keeping
        /// 11 bits and clearing the low 5. For example, value 100 with LowerRawValue 20 and
        /// NoiseOptimisation 4 gives 116 &lt;&lt; 5 = 3712, and GetSwitchingPoint turns 3712 back
        /// into 100. Arithmetic wraps modulo 65536, so only adjusted values below 2048 survive the
        /// round trip.
        /// </summary>
        void SetSwitchingPoint(UInt16 value) {
            UInt16 temp = (UInt16)(value + eds4kDevice.InternalCalibrationData.LowerRawValue);
            temp -= eds4kDevice.InternalCalibrationData.NoiseOptimisation;
            temp <<= 5;
            eds4kDevice.Data[SpStartAddersses[spNr]] = temp;
        }

        UInt16 GetSwitchingPoint() {
            UInt16 result = (UInt16)(eds4kDevice.Data[SpStartAddersses[spNr]] >> 5);
            result -= eds4kDevice.InternalCalibrationData.LowerRawValue;
            result += eds4kDevice.InternalCalibrationData.NoiseOptimisation;

            return result;
        }

        //-----

        public UInt16 Hysterese {
            get {
                return this.GetHysterese();
            }
            set {
                this.SetHysterese(value);
            }
        }

        /// <summary>
        /// Hysteresis is stored minus twice NoiseOptimisation, shifted left by 5. For example, 30
        /// with NoiseOptimisation 4 is stored as 22 &lt;&lt; 5 = 704 and read back as 22 + 8 = 30.
        /// </summary>
        void SetHysterese(UInt16 value) {
            UInt16 temp = value;
            temp -= (UInt16)(2 * eds4kDevice.InternalCalibrationData.NoiseOptimisation);
            temp <<= 5;
            eds4kDevice.Data[SpStartAddersses[spNr] + 1] = temp;
        }

        UInt16 GetHysterese() {
            UInt16 result = (UInt16)(eds4kDevice.Data[SpStartAddersses[spNr] + 1] >> 5);
            result += (UInt16)(2 * eds4kDevice.InternalCalibrationData.NoiseOptimisation);

            return result;
        }

        //-----

        public byte OnDelay {
            get {
                return this.GetOnDelay();
            }
            set {
                this.SetOnDelay(value);
            }
        }

        /// <summary>
        /// The on delay lives in the low byte of the third word, and the mask keeps the off delay
        /// in the high byte. For example, OnDelay 0x12 turns 0x3400 into 0x3412.
        /// </summary>
        void SetOnDelay(byte value) {
            UInt16 temp = eds4kDevice.Data[SpStartAddersses[spNr] + 2];
            temp &= 0xff00;
            temp |= value;
            eds4kDevice.Data[SpStartAddersses[spNr] + 2] = temp;
        }

        byte GetOnDelay() {
            return (byte)(eds4kDevice.Data[SpStartAddersses[spNr] + 2] & 0xff);
        }

        //-----

        public byte OffDelay {
            get {
                return this.GetOffDelay();
            }
            set {
                this.SetOffDelay(value);
            }
        }

        void SetOffDelay(byte value) {
            UInt16 temp = eds4kDevice.Data[SpStartAddersses[spNr] + 2];
            temp &= 0x00ff;
            temp |= (UInt16)(value << 8);
            eds4kDevice.Data[SpStartAddersses[spNr] + 2] = temp;
        }

        byte GetOffDelay() {
            return (byte)((eds4kDevice.Data[SpStartAddersses[spNr] + 2] & 0xff00) >> 8);
        }

        //-----

        public void UpdateData(InternalSwitchingPointDataClass internalSwitchingPointData) {
            // Copies through the source's getters and this point's setters, so values are
            // re-encoded with this device's calibration data rather than copied word for word.
            this.SwitchingPoint = internalSwitchingPointData.SwitchingPoint;
            this.Hysterese = internalSwitchingPointData.Hysterese;
            this.OnDelay = internalSwitchingPointData.OnDelay;
            this.OffDelay = internalSwitchingPointData.OffDelay;
        }
    }

    //##########################################################################
}

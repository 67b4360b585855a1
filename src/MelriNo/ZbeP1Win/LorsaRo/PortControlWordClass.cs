/*
 * Exposes single bits of the port control word, kept at index 19 of eds4kDevice.Data, as typed
 * properties. Every getter reads that shared word afresh. Every setter hands the current word and
 * a bit position to BitCoding.Set and stores the returned word, so changes go straight into the
 * device data that other code reads and writes.
 */
using System;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.LorsaRo {

    //##########################################################################

    public class PortControlWordClass {

        /// <summary>
        /// Same index as EepromAddresses.PortControlWord, held here as a separate constant.
        /// </summary>
        const int PortControlWordAddress = 19;

        Eds4kDeviceClass eds4kDevice;

        public PortControlWordClass(Eds4kDeviceClass eds4kDevice) {
            this.eds4kDevice = eds4kDevice;
        }

        /// <summary>
        /// Returns the whole raw word, with all flag bits at once.
        /// </summary>
        public UInt16 Value {
            get {
                return eds4kDevice.Data[PortControlWordAddress];
            }
        }

        //-----

        public bool WindowMode {
            get {
                return this.GetWindowMode();
            }
            set {
                this.SetWindowMode(value);
            }
        }

        /// <summary>
        /// Window mode uses bit position 5; adjust mode below uses position 4.
        /// </summary>
        void SetWindowMode(bool value) {
            eds4kDevice.Data[PortControlWordAddress] = BitCoding.Set(eds4kDevice.Data[PortControlWordAddress], 5, value);
        }

        bool GetWindowMode() {
            return BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 5);
        }

        //-----

        public bool AdjustMode {
            get {
                return this.GetAdjustMode();
            }
            set {
                this.SetAdjustMode(value);
            }
        }

        void SetAdjustMode(bool value) {
            eds4kDevice.Data[PortControlWordAddress] = BitCoding.Set(eds4kDevice.Data[PortControlWordAddress], 4, value);
        }

        bool GetAdjustMode() {
            return BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 4);
        }

        //-----

        public bool P1Active {
            get {
                return this.GetP1Active();
            }
        }

        /// <summary>
        /// P1 and P2 activity sit at bit positions 1 and 0 and are read-only here; nothing in this
        /// class changes them.
        /// </summary>
        bool GetP1Active() {
            return BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 1);
        }

        //-----

        public bool P2Active {
            get {
                return this.GetP2Active();
            }
        }

        bool GetP2Active() {
            return BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 0);
        }

        //-----

        public SwitchingDirectionEnum P1SwitchingDirection {
            get {
                return this.GetP1SwitchingDirection();
            }
            set {
                this.SetP1SwitchingDirection(value);
            }
        }

        /// <summary>
        /// A set bit at position 3 means NormallyOpen. NormallyClose and any other value clear it,
        /// so reading back after setting an unlisted value gives NormallyClose.
        /// </summary>
        void SetP1SwitchingDirection(SwitchingDirectionEnum value) {
            bool bit = false;

            if (value == SwitchingDirectionEnum.NormallyOpen) {
                bit = true;
            }
            eds4kDevice.Data[PortControlWordAddress] = BitCoding.Set(
                eds4kDevice.Data[PortControlWordAddress], 3, bit
                );
        }

        /// <summary>
        /// A clear bit maps to NormallyClose, which is also the result when the whole word is 0.
        /// </summary>
        SwitchingDirectionEnum GetP1SwitchingDirection() {
            SwitchingDirectionEnum result = SwitchingDirectionEnum.NormallyClose;

            if (BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 3)) {
                result = SwitchingDirectionEnum.NormallyOpen;
            }

            return result;
        }

        //-----

        public SwitchingDirectionEnum P2SwitchingDirection {
            get {
                return this.GetP2SwitchingDirection();
            }
            set {
                this.SetP2SwitchingDirection(value);
            }
        }

        /// <summary>
        /// P2 follows the same rule as P1, at bit position 2: set means NormallyOpen, clear means
        /// NormallyClose.
        /// </summary>
        void SetP2SwitchingDirection(SwitchingDirectionEnum value) {
            bool bit = false;
            if (value == SwitchingDirectionEnum.NormallyOpen) {
                bit = true;
            }
            eds4kDevice.Data[PortControlWordAddress] = BitCoding.Set(
                eds4kDevice.Data[PortControlWordAddress], 2, bit
                );
        }

        SwitchingDirectionEnum GetP2SwitchingDirection() {
            SwitchingDirectionEnum result = SwitchingDirectionEnum.NormallyClose;

            if (BitCoding.Get(eds4kDevice.Data[PortControlWordAddress], 2)) {
                result = SwitchingDirectionEnum.NormallyOpen;
            }

            return result;
        }
    }

    //##########################################################################

}

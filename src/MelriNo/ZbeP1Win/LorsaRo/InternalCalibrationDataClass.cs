/*
 * Plain holder for calibration values read from the device; nothing here checks or converts them.
 * InternalSwitchingPointDataClass uses LowerRawValue and NoiseOptimisation to convert switching
 * points, and LorsaRoHtmlConfigFileClass copies the range values, unit and switch output variant
 * into a saved file.
 */
using System;
using MelriNo;
using MelriNo.ZbeP1Win;
using MelriNo.ZbeP1Win.Jobs.LorsaRo;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Device;


namespace MelriNo.ZbeP1Win.LorsaRo {

    //##########################################################################

    public class InternalCalibrationDataClass {

        public UInt16 LowerRawValue { get; set; }

        public UInt16 UpperRawValue { get; set; }

        public UInt16 RangeSpan { get; set; }

        public Int16 RangeOffset { get; set; }

        public UInt16 RangeStep { get; set; }

        public byte RangePoint { get; set; }

        public UInt16 ProgrammingCounter { get; set; }

        public UInt16 NoiseOptimisation { get; set; }

        public byte SwitchOutputVariant { get; set; }

        public byte Unit { get; set; }

    }

    //##########################################################################

}

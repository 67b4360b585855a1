using System;
using System.Collections.Generic;

using MelriNo.Io;
using MelriNo.Dranerel;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;


namespace MelriNo.ZbeP1Win
{
    /// <summary>
    ///     An HPG sensor's measurement data.
    /// </summary>
    public class MeasurementDataClass
    {
        private DeviceInformationClass deviceInformation;
        private HpgManagerClass manager;
        private int switchState;
        private List<MeasuredValueClass> values = new List<MeasuredValueClass>();
        private List<MeasuredValueClass> minValues = new List<MeasuredValueClass>();
        private List<MeasuredValueClass> maxValues = new List<MeasuredValueClass>();


        /// <summary>
        ///     Creates new measurement data.
        /// </summary>
        /// <param name="deviceInformation">Device information.</param>
        /// <param name="manager">HPG settings manager.</param>
        /// <returns>Nothing.</returns>
        public MeasurementDataClass(DeviceInformationClass deviceInformation, HpgManagerClass manager)
        {
            this.deviceInformation = deviceInformation;
            this.manager = manager;
        }

        /// <summary>
        ///     Gets error number.
        /// </summary>
        /// <returns>Error number.</returns>
        public int ErrorNumber { get; private set; }


        /// <summary>
        ///     Gets switch state for the given switch point number.
        /// </summary>
        /// <param name="index">Index for switch point number.</param>
        /// <returns>True if switch is enabled.</returns>
        public bool GetSwitchState(int index)
        {
            // These are bit masks for switch points 0 to 4. Any other index throws
            // IndexOutOfRangeException.
            int[] switchNumbers = new int[5] { 1, 2, 4, 8, 16 };

            int maskedswitchNumber = switchState & switchNumbers[index];

            if (maskedswitchNumber != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        ///     Gets number of active conditions.
        /// </summary>
        /// <returns>Number of active condtions.</returns>
        public int SpCount { get; private set; }

        public void ReadMinValueFromBuffer(BufferReaderClass reader)
        {
            MeasuredValueClass mValueMin;

            // Only the first entry uses the first measurement info. The second and every later
            // entry use the second one.
            if (minValues.Count == 0) // pressue value
            {
                mValueMin = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[0], manager);
            }
            else // second value
            {
                mValueMin = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[1], manager);
            }
            this.minValues.Add(mValueMin);
        }

        public void ReadMaxValueFromBuffer(BufferReaderClass reader)
        {
            MeasuredValueClass mValueMax;

            if (maxValues.Count == 0) // pressue value
            {
                mValueMax = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[0], manager);
            }
            else // second value
            {
                mValueMax = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[1], manager);
            }
            this.maxValues.Add(mValueMax);
        }

        /// <summary>
        ///     Reades HPG measurement data from the specified buffer.
        /// </summary>
        /// <param name="reader">Buffer.</param>
        /// <returns>Nothing.</returns>
        public void ReadFromBuffer(BufferReaderClass reader)
        {
            ErrorNumber = (int)reader.ReadByte();

            byte data = reader.ReadByte();

            // The low five bits hold one flag per switch point, and the top three bits hold the
            // condition count. For example, 0x65 (0110 0101) gives switchState 0x05 (points 0 and
            // 2) and SpCount 3.
            switchState = data & 0x1F;

            SpCount = data >> 5;

            // Three bits allow up to 7, but there are only five switch points, so the count is
            // capped at 5.
            if (SpCount > 5)
            {
                SpCount = 5;
            }

            // Min and max are emptied here and not refilled. They must be read after this call
            // through ReadMinValueFromBuffer and ReadMaxValueFromBuffer, because calling this
            // afterwards discards them.
            values.Clear();
            minValues.Clear();
            maxValues.Clear();

            // Values are read until the buffer is exhausted, so the value count depends on the
            // buffer length.
            while (reader.UnreadBytes > 0)
            {
                MeasuredValueClass v = null;

                // For this device kind, every value in the buffer is decoded with the first
                // measurement info.
                if ( deviceInformation.DeviceKind == DeviceKindEnum.UnknownHpgConfigurableDevice)
                {
                    v = MeasuredValueClass.CreateFromBuffer( reader, deviceInformation.MeasurementInfoList[0], manager );
                }
                else if (values.Count == 0) // pressue value
                {
                    v = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[0], manager);

                }
                else // second value
                {
                    v = MeasuredValueClass.CreateFromBuffer(reader, deviceInformation.MeasurementInfoList[1], manager);

                }
                
                values.Add(v);                
            }            
        }

        public void ReadFromIoLinkBuffer(BufferReaderClass reader, bool hasSignalError)
        {
            // This layout has no error or switch byte, so those fields are reset rather than left
            // over from an earlier read.
            ErrorNumber = 0;
            switchState = 0;
            SpCount = 0;

            values.Clear();
            minValues.Clear();
            maxValues.Clear();

            while (reader.UnreadBytes > 0)
            {
                MeasuredValueClass v = null;

                if (values.Count == 0) // pressue value
                {
                    v = MeasuredValueClass.CreateFromIoLinkBuffer(reader, deviceInformation.MeasurementInfoList[0], hasSignalError);
                    // The same placeholder instance goes into both lists. This keeps min and max
                    // the same length as the values, so any valid value index also works for
                    // GetMinValue and GetMaxValue.
                    MeasuredValueClass emptyValue = new MeasuredValueClass(deviceInformation.MeasurementInfoList[0]);
                    minValues.Add(emptyValue);
                    maxValues.Add(emptyValue);
                }
                else // second value
                {
                    v = MeasuredValueClass.CreateFromIoLinkBuffer(reader, deviceInformation.MeasurementInfoList[1], hasSignalError);
                    MeasuredValueClass emptyValue = new MeasuredValueClass(deviceInformation.MeasurementInfoList[1]);
                    minValues.Add(emptyValue);
                    maxValues.Add(emptyValue);
                }

                values.Add(v);
            }
        }

        /// <summary>
        ///     Gets number of measured values.
        /// </summary>
        /// <returns>Number of measured values.</returns>
        public int ValueCount
        {
            get
            {
                return values.Count;
            }
        }

        /// <summary>
        ///     Gets measured value with the specified INdex.
        /// </summary>
        /// <returns>Measured value.</returns>
        public MeasuredValueClass GetValue(int index)
        {
            return values[index];
        }

        /// <summary>
        ///     Gets measured minimum value with the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Measured minimum value.</returns>
        public MeasuredValueClass GetMinValue(int index)
        {
            // This throws ArgumentOutOfRangeException if the index is at or beyond the number of
            // min values read so far.
            return minValues[index];
        }

        /// <summary>
        ///     Gets measured maximum value with the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>Measured maximum value.</returns>
        public MeasuredValueClass GetMaxValue(int index)
        {
            return maxValues[index];
        }


    }
}

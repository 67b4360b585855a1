using System;

using MelriNo.Io;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;


namespace MelriNo.ZbeP1Win
{
    /// <summary>
    ///     A measured value.
    /// </summary>
    public class MeasuredValueClass
    {
        /// <summary>
        /// A null manager is allowed only on paths that never call ReadFromBuffer, because a range
        /// index other than 0xff dereferences it.
        /// </summary>
        private HpgManagerClass manager;
        private MeasurementInfoClass measurementInfo;
        private Dranerel.Device.Hpg.MeasurementRangeClass range;        

        /// <summary>
        ///     Constructs a new measured value.
        /// </summary>
        /// <param name="measurementInfo">INformation about measurement.</param>
        /// 
        public MeasuredValueClass(MeasurementInfoClass measurementInfo)
        {
            this.measurementInfo = measurementInfo;
            this.manager = null;
            Exists = false;
        }

        /// <summary>
        ///     Constructs a new measured value.
        /// </summary>
        /// <param name="measurementInfo">INformation about measurement.</param>
        /// <param name="manager">Manager of measured ranges.</param>
        public MeasuredValueClass(MeasurementInfoClass measurementInfo, HpgManagerClass manager)
        {
            this.measurementInfo = measurementInfo;
            this.manager = manager;
            Exists = false;
        }

        /// <summary>
        ///     Constructs a new measured value from a buffer.
        /// </summary>
        /// 
        /// <param name="reader">Buffer to read.</param>
        /// <param name="measurementInfo">INformation about measurement.</param>
        /// <param name="manager">Manager of measured ranges.</param>
        ///
        /// <returns>New measured value.</returns>
        public static MeasuredValueClass CreateFromBuffer(BufferReaderClass reader, MeasurementInfoClass measurementInfo,
                                                          HpgManagerClass manager)
        {
            // The value starts with Exists false, so an empty buffer or a type other than 2 gives
            // a value that shows "---". In that case only the type byte is consumed.
            MeasuredValueClass value = new MeasuredValueClass(measurementInfo, manager);

            if (reader.UnreadBytes > 0)
            {
                byte type = reader.ReadByte();

                // The mask is 0xF8 >> 3 = 0x1F, the low five bits. For example, type 0x22 gives 2
                // and the record is read, while 0x0A gives 10 and it is skipped.
                int typeByte = (type & (byte)(0x00f8 >> 3));

                if (typeByte == 2)
                {
                    value.ReadFromBuffer(reader);
                }
            }
            return value;
        }

        public static MeasuredValueClass CreateFromIoLinkBuffer(BufferReaderClass reader, MeasurementInfoClass measurementInfo,
                                                                bool hasSignalError)
        {
            // This path never sets range, so GetCustomizeValue always returns "---" for these
            // values; callers must format Value themselves.
            MeasuredValueClass value = new MeasuredValueClass(measurementInfo);

            if (reader.UnreadBytes > 0)
            {
                value.ReadFromIoLinkBuffer(reader, hasSignalError);
            }
            return value;
        }

        /// <summary>
        ///     Gets measurement of this value.
        /// </summary>
        /// <returns>Measurement.</returns>
        public MeasurementInfoClass MeasurementInfo
        {
            get
            {
                return measurementInfo;
            }
        }

        /// <summary>
        ///     Gets INteger value for the measured value.
        /// </summary>
        /// <returns>INteger value.</returns>
        public int Value { get; private set; }

        /// <summary>
        ///     Gets INteger offset for the measured value.
        /// </summary>
        /// <returns>INteger offset.</returns>
        public int Offset { get; private set; }

        /// <summary>
        ///     Gets value status for the measured value.
        /// </summary>
        /// <returns>Value status.</returns>
        public byte State { get; private set; }

        /// <summary>
        ///     True, if value exists, false otherwise.
        /// </summary>
        public bool Exists { get; private set; }

        /// <summary>
        ///     Gets a customized representation for the current measured value.
        /// </summary>
        /// <returns>Customized representation.</returns>
        public string GetCustomizeValue()
        {
            string text;

            // Both conditions are needed: Format and Customize dereference range, and a record
            // read with index 0xff exists with a null range.
            if ( Exists && range != null )
            {
	            text = Format(Value) + " " + SevenSegmentTextConverterClass.ConvertText(range.Unit);
            }
            else
            {
	            text = "---";
            }
            return text;
        }


        /// <summary>
        ///     Reads the measured data from buffer.
        /// </summary>
        /// <param name="reader">Buffer.</param>
        /// <returns>Nothing.</returns>
        private void ReadFromBuffer(BufferReaderClass reader)
        {
            // The record after the type byte is a range index byte, then Value and Offset as
            // Int32, then a state byte, 10 bytes in all. Index 0xff means no range.
            byte index = reader.ReadByte();
            if ( index != 0xff )
            {
	            range = manager.MeasurementRanges[index];
            }
            else
            {
	            range = null;
            }

            Value = reader.ReadInt32();
            Offset = reader.ReadInt32();
            State = reader.ReadByte();

            Exists = true;
        }

        /// <summary>
        ///     Reads the measured data from buffer.
        /// </summary>
        /// <param name="reader">Buffer.</param>
        /// <returns>Nothing.</returns>
        private void ReadFromIoLinkBuffer(BufferReaderClass reader, bool hasSignalError)
        {
            Value = reader.ReadInt16Swapped();
            Offset = 0;
            State = 0;
            if (hasSignalError)
            {
                // Bit 0 of State is read by GetStateString as the signal error.
                State = 1; // Signal error;
            }

            Exists = true;
        }

        /// <summary>
        ///     Format the measured value to string.
        /// </summary>
        /// <param name="value">Raw value.</param>
        /// <returns>Format string.</returns>
        private string Format(int value)
        {
            // Customize value.
            double rv = Customize(value);

            // Format the number
            string text = rv.Format(range.Decimals);

            return text;
        }

        /// <summary>
        ///     Customizes the value.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>Customized INteger value.</returns>
        protected double Customize(int value)
        {
            // Value + Offset over 0..10000 is scaled linearly onto LowerValue..UpperValue, then
            // rounded to the nearest multiple of Step. For example, with raw 5030, range 0..1000
            // and Step 5: 5030*1000/10000 = 503, +2 = 505, /5 = 101, *5 = 505. A Step of 0 divides
            // by zero.
            long rv = value + Offset;

            rv *= range.UpperValue - range.LowerValue;
            rv /= 10000;
            rv += range.LowerValue;
            rv += range.Step / 2;
            rv /= range.Step;
            rv *= range.Step;

            return rv.ToDouble(3);
        }

        /// <summary>
        ///     Gets converted state string.
        /// </summary>
        /// <returns>State as string.</returns>
        public string GetStateString()
        {
	        // Precedence is signal error (bit 0), then not available (bit 3), then underrun (bit
	        // 1), then overflow (bit 2). For example, State 0x06 gives underrun and 0x09 gives
	        // signal error.
	        string s = Texts.StateOk;

            bool signalError = BitCoding.Get(State, 0);
            bool underrun = BitCoding.Get(State, 1);
            bool overflow = BitCoding.Get(State, 2);
            bool undefined = BitCoding.Get(State, 3);

            if (underrun)
            {
                s = Texts.StateUnderrun;
            }
            else if (overflow)
            {
                s = Texts.StateOverflow;
            }

            if (undefined)
            {
                s = Texts.StateNotAvailable;
            }

            if (signalError)
            {
                s = Texts.StateSignalError;
            }
            
            return s;
        }
    }
}

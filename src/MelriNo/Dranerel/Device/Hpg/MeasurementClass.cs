using System;
using System.Collections.Generic;
using System.Text;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// Management of all data necessary for a measurement.
    /// </summary>
    public class MeasurementClass
    {
        #region Construction

        /// <summary>
        /// Creates and initializes a new instance of the <see cref="MeasurementClass"/> class.
        /// </summary>
        /// <param name="manager">
        /// The manager.
        /// </param>
        public MeasurementClass(HpgManagerClass manager)
        {
            this.manager = manager;
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Gets the error number provided by the HPG.
        /// </summary>
        /// <value>The error number.</value>
        public int ErrorNumber { get; private set; }

        /// <summary>
        /// Gets the bit for a switching point in the measurement info.
        /// </summary>
        /// <param name="index">
        /// 0: SP1, 1: SP2, 2: SP3, 3: SP4, 4: SP5
        /// </param>
        /// <returns>
        /// true if active, false not active
        /// </returns>
        public bool GetSwitchState(int index)
        {
            // index must be 0 to 4; any other value throws IndexOutOfRangeException from this
            // array. E.g. switchState 5 (binary 00101) means SP1 and SP3 are active.
            int[] flags = new int[] { 1, 2, 4, 8, 16 };
            if ((this.switchState & flags[index]) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the switching point count.
        /// </summary>
        /// <value>The count of switching points.</value>
        public int SpCount { get; private set; }

        /// <summary>
        /// Gets the count of read values.
        /// </summary>
        public int ValueCount
        {
            get { return values.Count; }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Gets the value with specified index.
        /// </summary>
        /// <param name="index">The zero based index of the desired value.</param>
        /// <returns>
        /// A block with read-only properties.
        /// </returns>
        public MeasuredValueItemClass GetValue(int index)
        {
            if (((index < 0) || (index >= this.ValueCount)) == true)
            {
                throw new ArgumentOutOfRangeException("Der Parameter index liegt außerhalb des gültigen Bereiches.");
            }
            else
            {
                return this.values[index];
            }
        }

        /// <summary>
        /// Read the item from the HPG buffer.
        /// </summary>
        /// <param name="reader">
        /// The HPG buffer.
        /// </param>
        /// <returns>
        /// OK or errors in data
        /// </returns>
        public ResultClass ReadFromBuffer(BufferReaderClass reader)
        {
            //Menu provides the measurement values to be shown
            ErrorNumber = reader.ReadByte();
            // The status byte packs the switch states into the low 5 bits and the switching point
            // count into the high 3 bits. E.g. 0x65 (101) gives switchState 5 and SpCount 3.
            byte value = reader.ReadByte();
            this.switchState = value & 0x1F;
            SpCount = value >> 5;
            //max 5 SP -> sometimes trash in the byte?
            if (SpCount > 5)
            {
                // Three bits allow a count up to 7; clamping to 5 keeps ToString within the
                // five-entry flag table in GetSwitchState.
                SpCount = 5;
            }
            // Cleared first so a new buffer replaces the values rather than appending to them.
            this.values.Clear();
            //Importing will not work with unknown measurement value types
            while (reader.UnreadBytes > 0)
            {
                // Every remaining byte is consumed as items, so CreateFromBuffer must consume at
                // least one byte per call or the loop does not end. Through "as", an item of
                // another type is added as null.
                var item = MenuItemClass.CreateFromBuffer(reader, manager) as MeasuredValueItemClass;
                this.values.Add(item);
            }
            // Reports success in every case that returns; a device error is kept in ErrorNumber,
            // not turned into a failed result.
            return true;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// The measurement value's properties in one string separated by line breaks
        /// </returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            int count = 1;
            foreach (MeasuredValueItemClass value in this.values)
            {
                // Values are numbered from 1 in the text, while GetValue takes a zero-based index.
                string text = String.Format(Texts.MeasurementValue, count, value.GetText(),
                                SevenSegmentUnitTextConverterClass.ConvertText(value.Unit));
                ++count;
                sb.AppendLine(text);
            }
            sb.AppendLine("");
            sb.Append(Texts.Error);
            if (this.ErrorNumber == 0) // No error
            {
                sb.Append("--");
            }
            else
            {
                sb.Append(this.ErrorNumber.Format(2));
            }
            if (this.SpCount > 0) // device has switching points
            {
                sb.AppendLine("");
                sb.AppendLine(Texts.SwitchingStateCaption);
                // The switching points are shown numbered from 1, but GetSwitchState takes the
                // zero-based index i.
                for (int i = 0; i < this.SpCount; ++i)
                {
                    if (GetSwitchState(i))
                    {
                        sb.AppendLine(String.Format(Texts.SwitchingStateSp, i + 1, Texts.Switched));
                    }
                    else
                    {
                        sb.AppendLine(String.Format(Texts.SwitchingStateSp, i + 1, Texts.NotSwitched));
                    }
                }
            }
            return sb.ToString();
        }

        #endregion // Methods

        #region Members
        /// <summary>
        /// Created once and reused; each ReadFromBuffer clears and refills it.
        /// </summary>
        private List<MeasuredValueItemClass> values = new List<MeasuredValueItemClass>();

        private HpgManagerClass manager;
        private int switchState;

        #endregion // Members

    }
}

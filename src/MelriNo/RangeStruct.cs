namespace MelriNo
{
    using System;

    /// <summary>
    /// struct for a numeric range, consisting of a upper and a lower bound
    /// </summary>
    public struct RangeStruct
    {
        #region members

        /// <summary>
        /// lower value
        /// </summary>
        private double lowerValue;

        /// <summary>
        /// upper value
        /// </summary>
        private double upperValue;

        #endregion

        #region property methods

        /// <summary>
        /// gets the lower value
        /// </summary>
        public double LowerValue
        {
            get { return lowerValue; }
        }

        /// <summary>
        /// gets the upper value
        /// </summary>
        public double UpperValue
        {
            get { return upperValue; }
        }

        #endregion

        #region methods

        /// <summary>
        /// initializes a new instance of the RangeStruct class
        /// </summary>
        /// <param name="lowerValue">lower value for span</param>
        /// <param name="upperValue">upper value for span</param>
        public RangeStruct(double lowerValue, double upperValue)
        {
            // check values
            if (lowerValue > upperValue)
            {
                // Equal bounds are allowed and give a span of zero, as does a default instance (0,
                // 0).
                throw new ArgumentException("LowerValue > UpperValue", "value");
            }

            // assign new values
            this.lowerValue = lowerValue;
            this.upperValue = upperValue;
        }

        /// <summary>
        /// gets or sets the range span
        /// </summary>
        public double Span
        {
            get
            {
                return upperValue - lowerValue;
            }

            // Moves only the upper bound; e.g. (2, 5) with Span = 10 becomes (2, 12).
            set
            {
                // check validity
                if (value < 0)
                {
                    // A negative span would put the upper bound below the lower one.
                    throw new ArgumentOutOfRangeException("value", value, "Span < 0");
                }

                // set upper value
                upperValue = lowerValue + value;
            }
        }

        /// <summary>
        /// normalizes a value from this range
        /// </summary>
        /// <param name="value">value to normalize</param>
        /// <returns>normalized value</returns>
        public double NormalizeValue(double value)
        {
            // zero or full scale result for minimum or maximum values is guaranteed because of internal arithmetic
            return (value - lowerValue) / Span;
        }

        /// <summary>
        /// normalize a delta value from this range
        /// </summary>
        /// <param name="delta">delta value to normalize</param>
        /// <returns>normalized value</returns>
        public double NormalizeDelta(double delta)
        {
            // A zero span divides by zero here and in NormalizeValue, giving infinity or NaN.
            return delta / Span;
        }

        /// <summary>
        /// converts a normalized value to this range
        /// </summary>
        /// <param name="value">normalized value</param>
        /// <returns>range value</returns>
        public double CustomizeValue(double value)
        {
            // Inverse of NormalizeValue: for (10, 30), 0.5 gives 20, and NormalizeValue(20) gives
            // 0.5.
            return (value * Span) + lowerValue;
        }

        /// <summary>
        /// converts a normalized delta value to this range
        /// </summary>
        /// <param name="delta">normalized delta value</param>
        /// <returns>range value</returns>
        public double CustomizeDelta(double delta)
        {
            return delta * Span;
        }

        /// <summary>
        /// limits a value to this range
        /// </summary>
        /// <param name="value">value to limit</param>
        /// <returns>limited value</returns>
        public double LimitValue(double value)
        {
            double result = value;

            if (value > upperValue)
            {
                result = upperValue;
            }

            // With lower <= upper at most one of the two checks applies; NaN passes both and is
            // returned unchanged.
            if (value < lowerValue)
            {
                result = lowerValue;
            }

            return result;
        }

        /// <summary>
        /// limits a delta to this range
        /// </summary>
        /// <param name="delta">delta value to limit</param>
        /// <returns>limited delta value</returns>
        public double LimitDelta(double delta)
        {
            double result = delta;

            if (delta < 0)
            {
                result = 0;
            }

            // Clamps to 0..Span; for (10, 30), 25 gives 20 and -3 gives 0.
            if (delta > Span)
            {
                result = Span;
            }

            return result;
        }

        /// <summary>
        /// limits the range to a minimum span
        /// </summary>
        /// <param name="limit">minimum limit</param>
        public void LimitToMinSpan(double limit)
        {
            // check span
            if (Span < limit)
            {
                // Widens upward only; e.g. (5, 6) with limit 10 becomes (5, 15).
                upperValue = lowerValue + limit;
            }

            // check range
            if (lowerValue < -9.99999999e+08)
            {
                // Shifts the range into ±9.99999999e+08 while keeping its span; e.g. (-2e9, -2e9 +
                // 10) becomes (-9.99999999e+08, -9.99999989e+08).
                double span = this.Span;
                lowerValue = -9.99999999e+08;
                upperValue = lowerValue + span;
            }

            // The upper check runs last, so a span wider than the whole band ends with the upper
            // bound at the limit and the lower bound below it.
            if (upperValue > 9.99999999e+08)
            {
                double span = this.Span;
                upperValue = 9.99999999e+08;
                lowerValue = upperValue - span;
            }
        }

        /// <summary>
        /// returns true if the given value is within this range
        /// </summary>
        /// <param name="value">value</param>
        /// <returns>true if value is within this range</returns>
        public bool ContainsValue(double value)
        {
            return (value >= lowerValue) && (value <= upperValue);
        }

        /// <summary>
        /// returns true if the given delta is within this range
        /// </summary>
        /// <param name="value">delta value</param>
        /// <returns>true if delta value is within this range</returns>
        public bool ContainsDelta(double value)
        {
            // Only the upper side is checked, so any negative delta counts as contained.
            return value <= this.Span;
        }

        /// <summary>
        /// combines another range into this range
        /// </summary>
        /// <param name="secondRange">range to combine</param>
        public void Combine(RangeStruct secondRange)
        {
            // set lower bound
            if (secondRange.lowerValue < lowerValue)
            {
                // The result covers both ranges and any gap between them; e.g. (0, 1) and (5, 6)
                // give (0, 6).
                lowerValue = secondRange.lowerValue;
            }

            // set upper bount
            if (secondRange.upperValue > upperValue)
            {
                upperValue = secondRange.upperValue;
            }
        }

        /// <summary>
        /// helper function to provide necessary RangeStruct method
        /// </summary>
        /// <returns>string representation of a range</returns>
        public override string ToString()
        {
            // e.g. (1, 2) gives "(1  2)" with two spaces; numbers use the current culture.
            return "(" + lowerValue.ToString() + "  " + upperValue.ToString() + ")";
        }

        /// <summary>
        /// returns a hash code
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            int hash1 = upperValue.GetHashCode();
            uint hash2 = (uint)upperValue.GetHashCode();
            return hash1 ^ (int)((hash2 << 13) | (hash2 >> 19));
        }

        /// <summary>
        /// returns true if the object is a equal to this object
        /// </summary>
        /// <param name="obj">object to compare</param>
        /// <returns>true if objects are equal</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is RangeStruct))
            {
                return false;
            }

            // Goes through ==, so Equals and the operators agree.
            return (RangeStruct)obj == this;
        }

        /// <summary>
        /// operator for rangestructs equal test
        /// </summary>
        /// <param name="left">left compare ranges</param>
        /// <param name="right">right compare ranges</param>
        /// <returns>true if left and right are equal</returns>
        public static bool operator ==(RangeStruct left, RangeStruct right)
        {
            // Bounds are compared with ValueUtilities.AreDoubleEqual, not with plain ==.
            bool res1 = ValueUtilities.AreDoubleEqual(left.lowerValue, right.lowerValue);
            bool res2 = ValueUtilities.AreDoubleEqual(left.upperValue, right.upperValue);

            return res1 & res2;
        }

        /// <summary>
        /// operator for rangestructs unequal test
        /// </summary>
        /// <param name="left">left compare ranges</param>
        /// <param name="right">right compare ranges</param>
        /// <returns>true if left and right are not equal</returns>
        public static bool operator !=(RangeStruct left, RangeStruct right)
        {
            return !(left == right);
        }

        #endregion
    }
}

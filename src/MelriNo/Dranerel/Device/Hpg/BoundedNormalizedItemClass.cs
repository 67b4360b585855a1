using MelriNo.Io;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// A limited integer value.
    /// </summary>
    public class BoundedNormalizedItemClass : NormalizedItemClass
    {
        /// <summary>
        /// Gets/Sets the lower limit on the manufacturing side.
        /// </summary>
        /// <value>The lower bound.</value>
        public int LowerBound { get; set; }

        /// <summary>
        /// Gets/Sets the upper limit on the manufacturing side.
        /// </summary>
        /// <value>The upper bound.</value>
        public int UpperBound { get; set; }

        /// <summary>
        /// Reads the data from the reader.
        /// </summary>
        /// <param name="reader">
        /// The reader delivered by the HPG
        /// </param>
        public override void ReadFromBuffer(BufferReaderClass reader)
        {
            base.ReadFromBuffer(reader);
            // The bounds follow the base item's fields, lower first, each as a 32-bit integer;
            // reordering these reads shifts every later field.
            this.LowerBound = reader.ReadInt32();
            this.UpperBound = reader.ReadInt32();
        }

        /// <summary>
        /// Gets a flag indicating whether the item may not be changed by the user.
        /// </summary>
        /// <value>
        /// If lower and upper bound are equal the item is read-only.
        /// </value>
        public override bool ReadOnly
        {
            get
            {
                // An inverted range (lower above upper) also counts as read-only, not only equal
                // bounds.
                return (LowerBound >= UpperBound);
            }
        }

        /// <summary>
        /// Sets the item's value.
        /// </summary>
        /// <param name="s">The new value.</param>
        public override ResultClass SetText(string s)
        {
            // The bounds go through Customize so they are checked in the same form as the typed
            // text; the parsed text goes through Normalize before it is stored.
            ResultClass result = Validator.ValidateFloatInput(s, Customize(LowerBound), Customize(UpperBound));
            if (result)
            {
                // Value changes only on a passing check; on failure the previous value stays.
                this.Value = Normalize(s.ParseDouble());
            }
            return result;
        }
    }
}

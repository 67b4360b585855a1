using System.Collections.Generic;
using MelriNo.Dranerel.Device.Sections;

namespace MelriNo.Dranerel.Device.Hpg
{
    /// <summary>
    /// The top level object.
    /// </summary>
    public class HpgManagerClass
    {
        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="HpgManagerClass"/> class.
        /// </summary>
        public HpgManagerClass()
        {
            // Measurement and Menu get this manager before Texts is assigned, so their
            // constructors must not read the manager's Texts.
            this.Measurement = new MeasurementClass(this);
            this.Menu = new MenuClass(this);
            this.Texts = new TextsClass();
        }

        #endregion // Construction

        #region Properties

        /// <summary>
        /// Gets or sets the measurement ranges.
        /// </summary>
        /// <value>The measurement ranges.</value>
        public MeasurementRangeClass[] MeasurementRanges { get; set; }

        /// <summary>
        /// Gets the measurement management instance.
        /// </summary>
        /// <value>The measurement instance.</value>
        public MeasurementClass Measurement { get; set; }

        /// <summary>
        /// Gets the menu management instance.
        /// </summary>
        /// <value>The menu instance.</value>
        public MenuClass Menu { get; set; }

        /// <summary>
        /// Gets the texts.
        /// </summary>
        /// <value>The texts.</value>
        public TextsClass Texts { get; set; }

        /// <summary>
        /// Gets the material number.
        /// </summary>
        /// <value>The material number.</value>
        /// <remarks>
        /// It seems the material number is not supported by current HPGs.
        /// </remarks>
        public uint MaterialNumber { get; set; }

        /// <summary>
        /// Gets the configuration's id.
        /// </summary>
        /// <value>The configuration's id.</value>
        public ushort GroupId { get; set; }

        /// <summary>
        /// Gets or sets the section ids.
        /// </summary>
        /// <value>The section ids.</value>
        public IList<int> SectionIds
        {
            // Null until the loading code assigns a list; the setter keeps the caller's list
            // itself, so later changes to it show here.
            get { return this.sectionIds; }
            set { this.sectionIds = value; }
        }

        // set by file loading application
        private IList<int> sectionIds;

        /// <summary>
        /// Gets the menu item belonging to some text shown in the HPG.
        /// </summary>
        /// <param name="text">The text the item must belong to.</param>
        /// <returns>The item number or -1 if there is no assignment.</returns>
        public int GetMenuEntryId(string text)
        {
            // Standard entries are searched before extended ones and the first match wins. The
            // text must match exactly, since string == is ordinal and case-sensitive.
            int index = -1;
            foreach (MenuEntryClass entry in Menu.StandardEntries)
                if (entry.GetSevenSegmentText() == text)
                {
                    index = entry.EntryId;
                    break;
                }
            // -1 doubles as the not-found marker, so the extended list is also searched when a
            // standard match has EntryId -1.
            if (index == -1)
                foreach (MenuEntryClass entry in Menu.ExtendedEntries)
                    if (entry.GetSevenSegmentText() == text)
                    {
                        index = entry.EntryId;
                        break;
                    }
            return index;
        }
        #endregion // Properties

        #region Methods

        #endregion // Methods
    }
}

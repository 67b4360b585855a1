using MelriNo.ZbeP1Win.Sections.Eds81x;

namespace MelriNo.ZbeP1Win
{
    /// <summary>
    /// Class representing all Io-Link specific parameter of an EDS 81x.
    /// </summary>
    public class Eds81xParameterClass
    {
        /// <summary>
        /// Number of switch points of an EDS 81x.
        /// </summary>
        public const int SwitchPointCount = 2;

        /// <summary>
        /// Gets the section describing the switch points.
        /// </summary>
        public SwitchPointSectionClass[] SwitchPointSections = new SwitchPointSectionClass[SwitchPointCount];
        
        public Eds81xParameterClass()
        {
            for (var i = 0; i < SwitchPointCount; i++)
            {
                // A new array holds only nulls, so every slot gets an instance here;
                // RestoreDefaultParameter depends on this.
                SwitchPointSections[i] = new SwitchPointSectionClass();
            }
        }

        /// <summary>
        /// Resets both switch points with the same measurement info and leaves the array's
        /// instances in place.
        /// </summary>
        public void RestoreDefaultParameter(MeasurementInfoClass measurementInfo)
        {
            for (var i = 0; i < SwitchPointCount; i++)
            {
                SwitchPointSections[i].RestoreDefaultParameter(measurementInfo);
            }
        }
    }
}

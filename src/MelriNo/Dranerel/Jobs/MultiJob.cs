using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Oberklasse für Job-Implementierung, die mehrere, möglicherweise verschiedene, Jobs durchlaufen (z.B. ReceiveAll).
    /// </summary>
    public class MultiJobClass : JobClass
    {
        /// <summary>
        /// Aktueller Job.
        /// </summary>
        protected JobClass embeddedJob = null;

        /// <summary>Constructor.</summary>
        /// <param name="device">Geräteobjekt.</param>
        public MultiJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Fortschritt Wert.
        /// </summary>
        public override float ProgressValue
        { 
            // While an embedded job is set, its progress is reported instead of this job's own
            // fields. With none set, the own fields apply.
            get
            {
                if (this.embeddedJob == null)
                    return this.progressValue;
                else
                    return this.embeddedJob.ProgressValue;
            }
        }

        /// <summary>
        /// Fortschritt Text.
        /// </summary>
        public override string ProgressText
        {
            get
            {
                // Follows the same rule as ProgressValue, so value and text always come from the
                // same job.
                if (this.embeddedJob == null)
                    return this.progressText;
                else
                    return this.embeddedJob.ProgressText;
            }
        }
    }
}

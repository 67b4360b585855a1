namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Timer element, is sent by button press and checks for connection state
    /// of the device.
    /// </summary>
    /// <remarks>
    /// <b>Additional info</b>
    /// Static 1 sec delay for checking in 100ms steps has to be multiplied
    /// with the values from config.
    /// </remarks>
    public class TimerElementClass : NoDataElementClass
    {
        /// <summary>
        /// Gets the value in ms
        /// </summary>
        public int Milliseconds
        {
            // AdditionalInfo counts 100 ms units, e.g. 10 gives 1000 ms.
            get { return this.AdditionalInfo * 100; }
        }

        /// <summary>
        /// Gets a flag indicating visibility of the element in a group element
        /// with a multible section layout (MultipleNameLabels).
        /// </summary>
        public override bool HiddenInGroup
        {
            get
            {
                // Hidden in every group layout, whatever its AdditionalInfo.
                return true;
            }
        }
    }
}

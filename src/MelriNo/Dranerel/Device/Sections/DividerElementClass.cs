/*
 * A separator element that carries no data and always reports itself hidden within a group.
 */
namespace MelriNo.Dranerel.Device.Sections
{
    /// <summary>
    /// Trenner (divider)
    /// </summary>
    public sealed class DividerElementClass : NoDataElementClass
    {
        public override bool HiddenInGroup
        {
            get
            {
                return true;
            }
        }
    }
}

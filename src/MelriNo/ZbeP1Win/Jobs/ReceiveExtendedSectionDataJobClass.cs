/*
 * Requests each section listed in the ConfigurableDeviceClass with one message per section id, and
 * hands each reply reader to AddSectionDataFromBuffer, advancing progress by an equal share per
 * section.
 */
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel;

namespace MelriNo.ZbeP1Win.Jobs
{
    public class ReceiveExtendedSectionDataJobClass : JobClass
    {
        private ConfigurableDeviceClass configurableDevice;

        public ReceiveExtendedSectionDataJobClass(DeviceClass device, ConfigurableDeviceClass configurableDevice)
            : base(device)
        {
            this.configurableDevice = configurableDevice;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.RilsdStartProgress;
            progressValue = 0f;

            // With no section ids the loop does not run, and progress jumps straight to 1.
            float partProgressPerSection = 1f / configurableDevice.SectionIds.Count;
            for (int i = 0; i < configurableDevice.SectionIds.Count; i++)
            {
                // Only the low byte of the id is sent, written right after Prepare.
                byte sectionId = (byte)configurableDevice.SectionIds[i];
                progressValue += partProgressPerSection;
                connection.Prepare(device, MessageNumberEnum.ReceiveExtendedSectionData);
                connection.Writer.WriteByte(sectionId);
                connection.Transfer(0);
                configurableDevice.AddSectionDataFromBuffer(connection.Reader);
            }

            progressValue = 1f;
            progressText = Texts.RilsdFinishProgress;
        }
    }
}

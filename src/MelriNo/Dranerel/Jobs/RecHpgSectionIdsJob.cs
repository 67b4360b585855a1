using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der alle IDs der Schnitte, die im HPG angezeigt werden sollen, abholen soll.
    /// </summary>
    public class ReceiveHpgSectionIdsJobClass : JobClass
    {
        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="device"></param>
        public ReceiveHpgSectionIdsJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Führt die Job-Ausführung durch.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.ReadingIds;
            progressValue = 0f;

            connection.Prepare(this.device, MessageNumberEnum.HpgSectionIds);
            // 6 is the 4-byte material number plus the 2-byte group id read below.
            connection.Transfer(6);
            device.HpgManager.MaterialNumber = connection.Reader.ReadUInt32();
            device.HpgManager.GroupId = connection.Reader.ReadUInt16();

            // A new list is built on each run, replacing any earlier ids. Every byte after the
            // header is one id.
            IList<int> sectionIds = new List<int>();
            sectionIds.Clear();
            while (connection.Reader.UnreadBytes > 0)
            {
                sectionIds.Add((int)connection.Reader.ReadByte());
            }
            device.HpgManager.SectionIds = sectionIds;

            progressValue = 1f;
            progressText = Texts.FinishedReadingIds;
        }
    }
}

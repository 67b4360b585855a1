/*
 * Fetches the device's section groups. One request returns the group count, then one request per
 * group index returns that group, which is parsed into a GroupClass and kept in a local list. The
 * device's section manager is cleared and refilled only after every group has parsed. Texts for
 * the currently selected language are then requested for the section manager.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device.Sections;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job der die Sektionsgruppen abruft.
    /// </summary>
    public class ReceiveGroupsJobClass : JobClass
    {
        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        public ReceiveGroupsJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Gruppen vom Gerat abholen.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressValue = 0f;
            this.progressText = Texts.RgjReadingGroups;

            connection.Prepare(this.device, MessageNumberEnum.GroupLists);
            connection.Transfer(1);

            // The first byte of the reply is the group count, so 0 to 255 groups.
            int count = connection.Reader.ReadByte();
            // Dividing by count + 1 keeps the loop below 1, leaving the final step to 1 for
            // completion. For example, 3 groups give 0.25 per step and 0.75 after the loop.
            float progressIncrement = 1f / (count + 1);

            List<GroupClass> groups = new List<GroupClass>(count);
            for (int i = 0; i < count; i++)
            {
                this.progressValue += progressIncrement;

                connection.Prepare(this.device, MessageNumberEnum.GroupLists);
                // The index travels as one byte. Indices run from 0 to count - 1, so the cast
                // never truncates.
                connection.Writer.WriteByte((byte)i);
                connection.Transfer(5);

                GroupClass group;
                try
                {
                    group = GroupClass.CreateFromBuffer(connection.Reader);
                    groups.Add(group);
                }
                catch (Exception ex)
                {
                    // Any parse failure is rethrown as a UserException with the group-reading
                    // text, keeping the original as the inner exception.
                    throw new UserException(Texts.RgjError, ex);
                }
            }

            // Clearing happens only after all groups parsed, so an exception in the loop leaves
            // the previously stored groups untouched.
            this.device.SectionManager.ClearGroups();

            foreach (GroupClass group in groups)
            {
                this.device.SectionManager.AddGroup(group);
            }

            // aktuell gewählte Sprache setzen
            ProvideText(connection, device.SectionManager);

            this.progressValue = 1f;
            this.progressText = Texts.RgjFinished;
        }
    }
}

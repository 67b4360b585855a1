/*
 * Reads the list of section IDs shown in the HPG, then fetches and parses one measurement range
 * per ID. Each range is stored at the same position in a new array on the HPG manager.
 * ReceiveSectionIds must run first, because it sets count and sectionIds, which size that array
 * and supply each request's slave ID. No embedded job is ever set, so the MultiJobClass base
 * reports this job's own progress.
 */
using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job IDs der Schnitte, die im HPG angezeigt werden sollen und deren Werte abholen.
    /// </summary>
    public class ReceiveHpgMeasurementRangesJobClass : MultiJobClass
    {
        /// <summary>
        /// count and sectionIds are filled together by ReceiveSectionIds, and sectionIds.Length
        /// always equals count.
        /// </summary>
        private int count = 0;
        private int[] sectionIds;

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="device">Geräteklasse</param>
        public ReceiveHpgMeasurementRangesJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Führt die Job-Ausführung durch.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ReadingMeasurementRange;

            ReceiveSectionIds(connection);

            // The array is replaced before any range is read, so a failure midway leaves the later
            // slots null.
            device.HpgManager.MeasurementRanges = new Device.Hpg.MeasurementRangeClass[count];
            for (int i = 0; i < count; i++)
            {
                ReceiveSection(connection, i);
            }

            progressValue = 1f;
            progressText = Texts.FinishedReadinMeasurementRange;
        }

        private void ReceiveSectionIds(BpConnectionClass connection)
        {
            connection.Prepare(this.device, MessageNumberEnum.HpgMeasurementRanges);
            connection.Transfer(1);
            // Every remaining byte of the reply is one section ID, so count equals the reply
            // length. An empty reply gives zero ranges and an empty array.
            count = connection.Reader.UnreadBytes;
            sectionIds = new int[count];

            for (int i = 0; i < count; i++)
            {
                sectionIds[i] = (int)connection.Reader.ReadByte();
            }
        }

        private ResultClass ReceiveSection(BpConnectionClass connection, int index)
        {
            // Each ID was read from a single byte, so casting it back to byte loses nothing.
            byte slaveId = (byte)sectionIds[index];
            connection.Prepare(this.device, MessageNumberEnum.SectionDataToMaster);
            connection.Writer.WriteByte(slaveId);
            connection.Transfer(10);

            Device.Hpg.MeasurementRangeClass newMeasuremtRange = new Device.Hpg.MeasurementRangeClass();

            try
            {
                newMeasuremtRange.ReadFromBuffer(connection.Reader);
                // A slot is written only after its range parsed successfully. The slot index is
                // the ID's position in sectionIds, not the ID itself.
                device.HpgManager.MeasurementRanges[index] = newMeasuremtRange;
            }
            catch (Exception ex)
            {
                throw new UserException(Texts.ReadingMeasuremntRangeError, ex);
            }

            return true;
        }
    }
}

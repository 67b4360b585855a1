/*
 * Fetches sections and their current data by ID. For an ID the section manager does not know yet,
 * it requests the section's element description and its options, builds the section from both and
 * adds it to the manager. Every section, new or known, then has its data requested if its data
 * size is nonzero. At the end, texts for the current language are requested for the section
 * manager.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;



namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der die Daten + Optionen der angegebenen Sektionen vom Gerät holt. Es werden nur die Sektionsdaten abgerufen,
    /// wenn vorher bereits die Daten abgeholt wurden.
    /// </summary>
    public class ReceiveSectionJobClass : JobClass
    {
        /// <summary>
        /// IDs are sent as single bytes, so only values from 0 to 255 address the intended section.
        /// </summary>
        private IList<int> sectionIds;

        /// <summary>CTor.</summary>
        /// <param name="device">Gerät.</param>
        /// <param name="sectionId">Id der Sektion, die abgeholt werden soll.</param>
        public ReceiveSectionJobClass(DeviceClass device, int sectionId)
            : base(device)
        {
            this.sectionIds = new List<int>();
            this.sectionIds.Add(sectionId);
        }

        /// <summary>CTor.</summary>
        /// <param name="device">Gerät.</param>
        /// <param name="sectionIds">Ids der Sektionen, die abgeholt werden soll.</param>
        public ReceiveSectionJobClass(DeviceClass device, IList<int> sectionIds)
            : base(device)
        {
            this.sectionIds = sectionIds;
        }

        /// <summary>
        /// Schnitte + Optionen vom Gerät empfangen.
        /// </summary>
        /// <param name="connection">Bp-Connection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressValue = 0;
            // Each ID adds an equal share, so 4 IDs give 0.25 each. With an empty list the
            // division gives infinity rather than an exception, the loop does nothing, and
            // progress is then set to 1.
            float fraction = 1F / this.sectionIds.Count;

            this.progressText = Texts.ReadingSections;

            for(int i = 0; i < this.sectionIds.Count; i++)
            {
                byte slaveId = (byte)sectionIds[i];

                SectionClass section = this.device.SectionManager.GetSectionById(slaveId);

                // Progress is raised before the requests for this ID, so it shows the share of the
                // section being worked on.
                this.progressValue += fraction;
                if(section == null)
                {
                    connection.Prepare(this.device, MessageNumberEnum.SectionElements);
                    connection.Writer.WriteByte(slaveId);
                    connection.Transfer(0);
                    // The elements reply is copied out because, after the options Transfer below,
                    // connection.Reader holds the options reply. CreateFromBuffer needs both
                    // replies at once.
                    BufferClass elementsBuffer = new BufferClass(connection.Reader.UnreadBytes);
                    elementsBuffer.Writer.CopyFrom(connection.Reader, connection.Reader.UnreadBytes);
                    // Rewinds the copy so parsing starts at its first byte rather than after the
                    // bytes just written.
                    elementsBuffer.ResetPosition();

                    connection.Prepare(this.device, MessageNumberEnum.SectionOptions);
                    connection.Writer.WriteByte(slaveId);
                    connection.Transfer(0);

                    try
                    {
                        // Elements come from the copy and options come from the live reply.
                        section = SectionClass.CreateFromBuffer(slaveId, elementsBuffer.Reader, connection.Reader);
                    }
                    catch (Exception ex)
                    {
                        throw new UserException(Texts.ErrorReceivedInvalidData, ex);
                    }

                    // Sektion der Sektionsgruppe hinzufügen
                    this.device.SectionManager.AddSection(section);
                }

                // A data size of 0 means the section has no data, so no data request is sent.
                int dataSize = section.GetDataSize();

                if (dataSize > 0)
                {
                    connection.Prepare(this.device, MessageNumberEnum.SectionDataToMaster);
                    connection.Writer.WriteByte(slaveId);
                    connection.Transfer(dataSize);

                    try
                    {
                        // A data parse error is reported with the data-mismatch text. A section
                        // added just above stays in the manager even then.
                        section.ReadDataFromBuffer(connection.Reader);
                    }
                    catch (Exception ex)
                    {
                        throw new UserException(Texts.ReceivedDataDontFit, ex);
                    }
                }
            }

            // aktuell gewählte Sprache setzen
            ProvideText(connection, device.SectionManager);

            this.progressValue = 1F;
            this.progressText = Texts.FinishedReadingSections;
        }
    }
}

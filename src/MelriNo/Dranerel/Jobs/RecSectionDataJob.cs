using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Sections;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der die Daten der angegebenen Sektionsgruppe vom Gerät holt. Es werden nur die Daten abgerufen,
    /// wenn vorher bereits die Sektionsgruppen abgeholt wurden.
    /// </summary>
    public class ReceiveSectionDataJobClass : JobClass
    {
        private IList<int> sectionIds;

        /// <summary>CTor.</summary>
        /// <param name="device">Gerät.</param>
        /// <param name="sectionId">Id der Sektion, die abgeholt werden soll.</param>
        public ReceiveSectionDataJobClass(DeviceClass device, int sectionId)
            : base(device)
        {
            this.sectionIds = new List<int>();
            this.sectionIds.Add(sectionId);
        }

        /// <summary>CTor.</summary>
        /// <param name="device">Gerät.</param>
        /// <param name="sectionIds">Ids der Sektionen, die abgeholt werden sollen.</param>
        public ReceiveSectionDataJobClass(DeviceClass device, IList<int> sectionIds)
            : base(device)
        {
            // Keeps the caller's list rather than a copy, so changes to that list before execution
            // change which sections are read.
            this.sectionIds = sectionIds;
        }

        /// <summary>
        /// Schnitte vom Gerät empfangen.
        /// </summary>
        /// <param name="connection">Bp-Connection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressText = Texts.ReadingSectionData;
            this.progressValue = 0;
            // E.g. 4 ids give 0.25 each. An empty list yields infinity here, but the loop never
            // adds it.
            float fraction = 1.0f / sectionIds.Count;

            for(int i=0; i < sectionIds.Count; i++)
            {
                // Ids are sent as one byte, so only 0 to 255 address distinct sections.
                byte slaveId = (byte)sectionIds[i];
                SectionClass section = this.device.SectionManager.GetSectionById(slaveId);

                // The section must already be known to the SectionManager. Sections handled before
                // a missing one keep their newly read data.
                if(section == null)
                {
                    throw new UserException(Texts.InternalError, Texts.ErrorSectionNotFound);
                }
                
                this.progressValue += fraction;

                int dataSize = section.GetDataSize();

                // A section without data causes no request to the device.
                if (dataSize > 0)
                {
                    connection.Prepare(this.device, MessageNumberEnum.SectionDataToMaster);
                    connection.Writer.WriteByte(slaveId);
                    connection.Transfer(dataSize);

                    try
                    {
                        section.ReadDataFromBuffer(connection.Reader);
                    }
                    catch (Exception ex)
                    {
                        throw new UserException(Texts.ReceivedDataDontFit, ex);
                    }
                }
            }

            this.progressValue = 1F;
            this.progressText = Texts.FinishedReadingSectionData;
        }
    }
}

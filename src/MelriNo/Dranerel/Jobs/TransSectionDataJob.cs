/*
 * Sends the data of the given sections to the device, one message per section, and collects the
 * 16-bit result text ID from each reply. After all sends, texts for the collected IDs are provided
 * in one step. Every non-empty result text is joined with its section's name into one error
 * message, which is thrown at the end. A rejected section does not stop later sends; only an
 * unknown section ID aborts the loop.
 */
using System.Collections.Generic;
using MelriNo.Io;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Sections;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der die Daten an das Gerät verschickt. Hierfür wird von zu übertragende 
    /// Device-Sections gefordert.
    /// </summary>
    public class TransmitSectionDataJobClass : JobClass
    {
        /// <summary>
        /// ResultTexte
        /// </summary>
        private TextHelperClass ResultTexts;

        /// <summary>
        /// IDs are cast to byte when sent, so only values from 0 to 255 address the intended
        /// section.
        /// </summary>
        private IList<int> sectionIds;
        
        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        /// <param name="sectionId">id der Schnittgruppe, die versendet werden soll</param>
        public TransmitSectionDataJobClass(DeviceClass device, int sectionId)
            : base(device)
        {
            this.sectionIds = new List<int>();
            this.sectionIds.Add(sectionId);
        }

        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        /// <param name="sectionIds">ids der Schnittgruppen, die versendet werden sollen</param>
        public TransmitSectionDataJobClass(DeviceClass device, IList<int> sectionIds)
            : base(device)
        {
            this.sectionIds = sectionIds;
        }
        
        /// <summary>
        /// Schnitte als Job ausführen.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            // A fresh helper is created on each run. Result IDs are added in send order and read
            // back by the same index i, so position i always belongs to sectionIds[i].
            this.ResultTexts = new TextHelperClass();

            this.progressText = Texts.TransmittingSectionData;
            this.progressValue = 0;
            // Each section adds an equal share of progress, so 5 IDs give 0.2 each.
            float fraction = 1.0f / sectionIds.Count;

            string errorText;

            for (int i = 0; i < sectionIds.Count; i++)
            {
                byte slaveId = (byte) sectionIds[i];
                SectionClass section = this.device.SectionManager.GetSectionById(slaveId);

                if(section == null)
                {
                    // Sections earlier in the list have already been sent when this exception is
                    // thrown.
                    throw new UserException(Texts.InternalError, Texts.TransmitSectionError);
                }

                this.progressValue += fraction;

                connection.Prepare(this.device, MessageNumberEnum.SectionDataToSlave);
                connection.Writer.WriteByte(slaveId);
                section.WriteDataToBuffer(connection.Writer);
                connection.Transfer(2);
                ushort resultTextId = connection.Reader.ReadUInt16();
                this.ResultTexts.Add(resultTextId);
            }

            // All collected IDs are resolved to texts in one step before the texts are read back
            // below.
            this.ProvideText(connection, this.ResultTexts);

            errorText = "";
            for (int i = 0; i < sectionIds.Count; i++)
            {
                byte slaveId = (byte)sectionIds[i];
                // The section is looked up again only for its name. The first loop already proved
                // it exists.
                SectionClass section = this.device.SectionManager.GetSectionById(slaveId);
                string s = this.ResultTexts.Get(i);

                // An empty text means the device accepted that section. For example, if only
                // section B returns text x, errorText becomes "B:" followed by a line break and x.
                if(s != "")
                {
                    if (errorText != "")
                    {
                        // Entries for several rejected sections are separated by a line break.
                        errorText += "\r\n";
                    }

                    errorText += section.Name + ":\r\n";
                    errorText += s;
                }
            }

            this.progressValue = 1F;
            this.progressText = Texts.SectionDataTransmitted;

            if(errorText != "")
            {
                // Progress is set to finished before this exception, so a rejection still shows
                // the job as complete.
                throw new UserException(Texts.DeviceDontAcceptedAllData + errorText);
            }
        }
    }
}

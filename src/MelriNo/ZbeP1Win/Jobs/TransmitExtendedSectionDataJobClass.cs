/*
 * Sends section data to the device with one message per section, pairing sectionIds[i] with
 * sectionDataList[i], and reads a 16-bit result per section into ResultTexts. After all transfers,
 * ProvideText is called with ResultTexts. Each section with a non-empty text is then reported
 * under its section heading in a single UserException.
 */
using System;
using System.Collections.Generic;
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel;

namespace MelriNo.ZbeP1Win.Jobs
{
    public class TransmitExtendedSectionDataJobClass : JobClass
    {
        private IList<byte[]> sectionDataList;
        private IList<int> sectionIds;
        private TextHelperClass ResultTexts = new TextHelperClass();

        /// <summary>
        /// Wraps a single section in one-element lists, so ExecuteEmbeddedBp handles both
        /// constructors alike.
        /// </summary>
        public TransmitExtendedSectionDataJobClass(DeviceClass device, int sectionId, byte[] sectionData)
            : base(device)
        {
            sectionIds = new List<int>();
            sectionIds.Add(sectionId);
            sectionDataList = new List<byte[]>();
            sectionDataList.Add(sectionData);
        }

        public TransmitExtendedSectionDataJobClass(DeviceClass device, IList<int> sectionIds, IList<byte[]> sectionDataList)
            : base(device)
        {
            // The lists are kept by reference; sectionDataList needs at least as many entries as
            // sectionIds.
            this.sectionIds = sectionIds;
            this.sectionDataList = sectionDataList;
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.TilsdStartProgress;
            progressValue = 0f;
            try
            {
                float partProgressPerSection = 1f / sectionIds.Count;
                byte sectionId;
                UInt16 sectionResult;
                for (int i = 0; i < sectionIds.Count; i++)
                {
                    // Only the low byte of the id is sent, followed by the raw section bytes.
                    sectionId = (byte)sectionIds[i];
                    progressValue += partProgressPerSection;
                    connection.Prepare(device, MessageNumberEnum.TransmitExtendedSectionData);
                    connection.Writer.WriteByte(sectionId);
                    connection.Writer.WriteData(sectionDataList[i], 0, sectionDataList[i].Length);
                    connection.Transfer(2);
                    sectionResult = connection.Reader.ReadUInt16();
                    ResultTexts.Add(sectionResult);
                }
                ProvideText(connection, ResultTexts);

                string resultText = "";
                for (int i = 0; i < sectionIds.Count; i++)
                {
                    string sectionResultText = ResultTexts.Get(i);
                    if (sectionResultText != "")
                    {
                        if (resultText != "")
                        {
                            resultText += "\r\n";
                        }
                        // For example, texts for sections 3 and 7 give the heading for 3, CRLF,
                        // its text, CRLF, then the heading for 7, CRLF and its text.
                        resultText += String.Format(Texts.Section, sectionIds[i]) + "\r\n";
                        resultText += sectionResultText;
                    }
                }

                progressValue = 1f;
                progressText = Texts.TilsdFinishProgress;
                if (resultText != "")
                {
                    throw new UserException(Texts.ErrorSectionData + resultText);
                }
            }
            catch (Exception ex)
            {
                // This also catches the UserException thrown above, so every failure inside the
                // try leaves wrapped in a UserException with the general section error text.
                throw new UserException(Texts.ErrorSection, ex);
            }
        }
    }
}

/*
 * Shows a dialog for reading and checking a 16-bit CRC held in the binary data passed to the
 * constructor. The constructor builds one page and adds Ok and Cancel footer buttons. The page has
 * an address box, a read button, a read-only CRC box, start and end address boxes and a verify
 * button. Both button handlers read their input from the page's text boxes by name and query the
 * same binaryData. Reading fetches the stored CRC at the address; verifying also calculates a CRC
 * over the start-to-end range and reports whether the two match.
 */
using MelriNo.Forms;
using MelriNo.Io;
using System.Windows.Forms;

namespace MelriNo.Dranerel.Device.Firmware.Forms
{
    /// <summary> 
    /// Class to realize the CRC dialog.  
    /// </summary>
    public class CrcDialogClass
    {
        /// <summary>
        /// Dialog frame configured in the constructor; ShowModal and Show both hand off to it.
        /// </summary>
        private DialogClass baseDialog;
        /// <summary>
        /// Data source for both handlers: GetCrc supplies the stored CRC and CalcCrc the computed
        /// one.
        /// </summary>
        private BinaryDataClass binaryData;
        /// <summary>
        /// Controls on this page are addressed by the string names given when they are inserted, so
        /// a renamed control must also be renamed in every GetText and SetText call.
        /// </summary>
        private PageClass page;

        /// <summary>
        /// Initializes a new instance of the CrcDialogClass class.
        /// </summary>
        /// <param name="binaryData">Die HEX-Datei.</param>
        public CrcDialogClass(BinaryDataClass binaryData)
        {
            this.binaryData = binaryData;
            baseDialog = new DialogClass();

            baseDialog.Header.Caption = Texts.CrcPageCaption;
            baseDialog.Form.Text = Texts.CrcPageCaption;

            page = new PageClass("CrcPage", "", 2);

            //Adresse
            page.InsertCaptionLabel("AddressLabel", Texts.CrcAddress);
            page.InsertTextBox("AddressTextBox", "", 15);
            page.Stretch();

            page.InsertButton("ReadCrcButton", Texts.CrcReadCrc);
            page.AddClickEvent(new PageEventHandler(ReadCrcButtonClick));
            page.Stretch();

            page.InsertCaptionLabel("CrcLabel", Texts.Crc);
            // Output box written by both handlers; verifying shows the stored CRC here, not the
            // calculated one.
            page.InsertReadOnlyTextBox("CrcTextBox", "", 15);
            page.Stretch();

            page.InsertCaptionLabel("StartAddressLabel", Texts.CrcStartAddress);
            page.InsertTextBox("StartAddressTextBox", "", 15);
            page.Stretch();

            page.InsertCaptionLabel("EndAddressLabel", Texts.CrcEndAddress);
            page.InsertTextBox("EndAddressTextBox", "", 15);
            page.Stretch();

            page.InsertButton("VerifyCrcButton", Texts.CrcVerifyCrc);
            page.AddClickEvent(new PageEventHandler(VerifyCrcButtonClick));
            page.Stretch();

            baseDialog.PageBox.Add(page);

            this.baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
            this.baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
            this.baseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            FooterButtonEnum button = e.Button;
        }

        /// <summary>
        /// Wird bei Klick auf den Button "Read CRC" aufgerufen.
        /// </summary>
        /// <param name="sender">Sender des Ereignisses.</param>
        /// <param name="e">Ereignisargumente.</param>
        private void ReadCrcButtonClick(PageClass sender, PageEventArgs e)
        {
            string addressString = page.GetText("AddressTextBox");
            try
            {
                // If parsing or GetCrc throws, the empty catch skips the SetText below and the CRC
                // box keeps its previous text.
                uint address = addressString.ParseUInt32(true);
                ushort crc = binaryData.GetCrc(address);
                page.SetText("CrcTextBox", crc.Format(true));
            }
            catch { }// ignore;
        }

        /// <summary>
        /// Wird bei Klick auf den Button "Verify CRC" aufgerufen.
        /// </summary>
        /// <param name="sender">Sender des Ereignisses.</param>
        /// <param name="e">Ereignisargumente.</param>
        private void VerifyCrcButtonClick(PageClass sender, PageEventArgs e)
        {
            string startAddressString = page.GetText("StartAddressTextBox");
            try
            {
                // Parsing runs start, then end, then address; an exception at any step ends the
                // handler before any CRC is shown or any message appears.
                uint startAddress = startAddressString.ParseUInt32(true);
                string endAddressString = page.GetText("EndAddressTextBox");
                uint endAddress = endAddressString.ParseUInt32(true);
                string addressString = page.GetText("AddressTextBox");
                uint address = addressString.ParseUInt32(true);
                ushort readCrc = binaryData.GetCrc(address);
                ushort calcCrc = binaryData.CalcCrc(startAddress, endAddress);
                // Assigning true compiles only through an implicit conversion from bool that
                // ResultClass defines; below, only the error message and details of this result
                // are changed.
                ResultClass result = true;
                page.SetText("CrcTextBox", readCrc.Format(true));
                if (readCrc != calcCrc)
                {
                    result.ErrorMessage = Texts.CrcVerifyError;
                    // The mask receives the calculated CRC as argument 0 and the stored CRC as
                    // argument 1.
                    result.Details = string.Format(Texts.CrcErrorDetailMask, calcCrc, readCrc);
                }
                else
                {
                    result.Details = Texts.CrcVerifySuccessful;
                }
                StandardWindows.ShowResultMessage(result);
            }
            catch { }// ignore;
        }

        /// <summary>
        /// Zeigt den Dialog modal an.
        /// </summary>
        public MessageResultEnum ShowModal()
        {
            // Passes through the result reported by the underlying dialog.
            return baseDialog.ShowModal();
        }

        /// <summary>
        /// Zeigt den Dialog nicht modal an.
        /// </summary>
        public void Show()
        {
            baseDialog.Show();
        }
    }
}

/*
 * Edits a PlatformSettingsClass object through a modal dialog with two pages: one holds the
 * general identifiers and sizes, the other holds up to two firmware hex file blocks with optional
 * CRC fields. ShowModal first copies the settings into the controls via RefreshData and then shows
 * the dialog. On OK, ValidateData marks errors on the pages. Only when no error remains does
 * UpdateData write the control values back into the same settings object; otherwise the errors are
 * shown and the dialog stays open. Controls and pages are found by name, so the constants, page
 * names and number suffixes must match across every method.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Firmware;

namespace MelriNo.Dranerel.Device.Firmware.Forms
{
	/// <summary>
	/// Writes changes into the settings object given to the constructor, and only after OK passes
	/// validation; pressing Cancel leaves that object as it was.
	/// </summary>
	public class PlatformSettingsDialogClass
	{
		// **************************************************
		// Instanzvariablen:
		// **************************************************
        private DialogClass                     baseDialog;
		/// <summary>
		/// Source for RefreshData and target for UpdateData; it is set once in the constructor and
		/// never replaced.
		/// </summary>
		private PlatformSettingsClass platformSettings;

		// **************************************************
		// Konstanten:
		// **************************************************
		// Seite 1 - Grundlegende Einstellungen:
		private const string ProcedureIdTextBox        = "ProcedureIdTextBox";
		private const string PlatformIdTextBox         = "PlatformIdTextBox";
		private const string EmptyStateTextBox         = "EmptyStateTextBox";
		private const string ValidationTagTextBox      = "ValidationTagTextBox";
		private const string PacketSizeTextBox         = "PacketSizeTextBox";

		// Seite 2 - Firmware-Hex-Files:
		private const string HexFileCountComboBox      = "HexFileCountComboBox";
		/// <summary>
		/// On the hex file page these are prefixes followed by the block number 1 or 2, e.g.
		/// HexFileStartAddressTextBox + 1 gives HexFileStartAddressTextBox1; string.Format with
		/// {1:d} and plain concatenation both produce that same name.
		/// </summary>
		private const string HexFileStartAddressTextBox = "HexFileStartAddressTextBox";
		private const string HexFileSizeTextBox         = "HexFileSizeTextBox";
		private const string WithCrcCheckCheckBox       = "WithCrcCheckCheckBox";
		private const string CrcAddressTextBox          = "CrcAddressTextBox";
		private const string CrcStartAddressTextBox     = "CrcStartAddressTextBox";
		private const string CrcEndAddressTextBox       = "CrcEndAddressTextBox";


		// **************************************************
		// Konstruktor:
		// **************************************************
		public PlatformSettingsDialogClass(PlatformSettingsClass platformSettings)
		{        // Dialog initialisieren:
            //----------------------------
            // Einstllungen:
            // -------------
            this.platformSettings = platformSettings;

            // Dialog bilden:
            // --------------
            baseDialog                  = new DialogClass();

			baseDialog.Form.Text        = Texts.PsdCaption;
			baseDialog.Header.Caption   = Texts.PsdCaption;
			baseDialog.Header.Icon      = Icons.Settings_32;

			// ValidateData, UpdateData and RefreshData find pages by their Name, so they depend on
			// the names given in the create methods rather than on the order of these calls.
			baseDialog.PageBox.Add(CreateGeneralSettingsPage());
			baseDialog.PageBox.Add(CreateHexFilePage());

			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
			// A single handler receives every footer button and acts only on OK, so Cancel never
			// reaches UpdateData.
			baseDialog.Footer.ButtonClick                += new FooterEventHandler(OkButtonClick);       
		}


		// **************************************************
		// Eventfunktionen für Buttons:
		// **************************************************
		private void OkButtonClick(FooterClass sender,FooterEventArgs e)
		{
			// Validation runs before any value is written, so a rejected OK never leaves the
			// settings partly updated.
			if (e.Button == FooterButtonEnum.Ok)
			{ // Eingaben prüfen:
                //-----------------
				ValidateData();

                // HasError reflects the SetError calls just made by ValidateData.
                if (baseDialog.PageBox.HasError() == false)
                { // Werte übernehmen:
                    //------------------
                    UpdateData();
                }
                else
                { // Fehlermeldung wird angezeigt:
                    //------------------------------
                    baseDialog.PageBox.ShowErrorMessages();
                    
                    // Keeps the dialog open so the user can correct the marked fields and press OK
                    // again.
                    e.CloseDialog = false;
                }
			}
		}

		// Seite 1 - Grundlegende Einstellungen:
		// *************************************
		public PageClass CreateGeneralSettingsPage()
		{
			// The name given here is the key the other methods use to find this page and must stay
			// identical to the literal they compare against.
			PageClass generalSettings = new PageClass("GeneralSettingsPage",
											 Texts.PsdGenerelSettings,
											 2);

			// Einstellung für ID-Prozeduren:
			generalSettings.InsertCaptionLabel("ProcedureIdCaptionLabel",Texts.PsdProcedureId);
			generalSettings.SetTooltip("ProcedureIdCaptionLabel", Texts.PsdProcedureIdToolTip);
			// Text boxes start empty; RefreshData fills them from the settings before the dialog
			// is shown.
			generalSettings.InsertTextBox(ProcedureIdTextBox, "", 15);
			generalSettings.SetTooltip(ProcedureIdTextBox, Texts.PsdProcedureIdToolTip);
			generalSettings.Stretch();							 

			// Einstellung für Platform-ID:
			generalSettings.InsertCaptionLabel("PlatformIdCaptionLabel", Texts.PsdPlatformId);
			generalSettings.InsertTextBox(PlatformIdTextBox, "", 15);
			generalSettings.Stretch();							 

			// Einstellung für Empty-State:
			generalSettings.InsertCaptionLabel("EmptyStateCaptionLabel", Texts.PsdEmptyState);
			generalSettings.InsertTextBox(EmptyStateTextBox, "", 15);
			generalSettings.Stretch();							 

			// Einstellung für Validation-Tag:
			generalSettings.InsertCaptionLabel("ValidationTagCaptionLabel",Texts.PsdValidationTag);
			generalSettings.InsertTextBox(ValidationTagTextBox,"",10);
			generalSettings.Stretch();

			// Einstellung für Packet-Size:
			generalSettings.InsertCaptionLabel("PaketSizeCaptionLabel",Texts.PsdPacketSize);
			generalSettings.InsertTextBox(PacketSizeTextBox,"",15);
			generalSettings.Stretch();

			return generalSettings;
		}

		// Seite 2 - Firmware-Hex-File:
		// ****************************
		private PageClass CreateHexFilePage()
		{
		    PageClass hexFilePage = new PageClass("HexFilePage",
		                                            Texts.PsdHexFile,
                                                    3);

            // The entries are the literal counts 1 and 2. UpdateData parses the selected text as
            // the count, while ValidateData uses selected index + 1, and the two agree only while
            // entry n sits at index n - 1.
            string[] comboBoxValues = new string[]{"1", "2"};

            // Anzahl Hexfiles:
            hexFilePage.InsertCaptionLabel("HexFileCount", Texts.PsdHexFileCount);
            // Starts at index 0, meaning one hex file, until RefreshData writes the stored count
            // into it.
            hexFilePage.InsertComboListBox(HexFileCountComboBox, 0, 15, comboBoxValues);
            hexFilePage.AddIndexChangedEvent(new PageEventHandler(HexFileCountComboboxIndexChanged));
            hexFilePage.Stretch();

            // Controls for both blocks are always created. When the count is 1, ValidateData and
            // UpdateData ignore block 2.
            for (int index = 1; index <= 2; index++)
            { // Name für Hexfile:
              //------------------
                hexFilePage.InsertHeadLabel("HexFileHeadLabel" + index, index + ". " + Texts.PsdHexFile + ":");
                hexFilePage.Stretch();                              

                // Starttadresse für Hexfile:
                hexFilePage.InsertCaptionLabel("HexFileStartAddressLabel" + index, Texts.PsdStartAddress);
                hexFilePage.InsertTextBox(HexFileStartAddressTextBox + index,"",15);
                hexFilePage.Stretch();

                // Länge des Hexfiles:
                hexFilePage.InsertCaptionLabel("HexFileSizeLabel" + index, Texts.PsdSize);
                hexFilePage.InsertTextBox(HexFileSizeTextBox + index,"",15);
                hexFilePage.Stretch();

                // Prüfsumme wird berechnet:
                hexFilePage.InsertCaptionLabel("WithCrcCheck" + index,Texts.PsdCheckCrc);
                // The checkbox decides whether the three CRC text boxes below are validated and
                // stored; while it is unchecked, their text is ignored.
                hexFilePage.InsertCheckBox(WithCrcCheckCheckBox + index,"",false);
                hexFilePage.Stretch();

                // Speicherstelle für Prüfsumme:
                hexFilePage.InsertCaptionLabel("CrcAddressLabel" + index, Texts.PsdCrcAddress);
                hexFilePage.InsertTextBox(CrcAddressTextBox + index, "", 10);
                hexFilePage.Stretch();

                // Startadresse CRC Berechnung:
                hexFilePage.InsertCaptionLabel("CrcStartAddressLabel" + index, Texts.PsdCrcStartAddress);
                hexFilePage.InsertTextBox(CrcStartAddressTextBox + index, "", 10);
                hexFilePage.Stretch();

                // Endadresse CRC Berechnung:
                hexFilePage.InsertCaptionLabel("CrcEndAddressLabel" + index, Texts.PsdCrcEndAddress);
                hexFilePage.InsertTextBox(CrcEndAddressTextBox + index, "", 10);
                hexFilePage.Stretch();
            }

		    return hexFilePage;
		}

		// **************************************************
		// Hilfsfunktionen:
		// **************************************************
		private void ValidateData()
		{ // Eingaben prüfen:

		    ResultClass result;
               
            // Each page is handled by the branch matching its name; a page with any other name
            // would be skipped.
            foreach (PageClass page in baseDialog.PageBox.Pages())
            {
                if (page.Name == "GeneralSettingsPage")
                {
                    // Procedure ID, platform ID and packet size are decimal integers limited to
                    // 0..0xFFFF, matching the 16-bit values that UpdateData parses them into with
                    // ParseUInt16.
                    result = Validator.ValidateIntegerInput(page.GetText(ProcedureIdTextBox), 0, 0x0000FFFF);
                    page.SetError(ProcedureIdTextBox,
                        Texts.PsdInvalidProcedureId,
                        result.ErrorMessage);

                    result = Validator.ValidateIntegerInput(page.GetText(PlatformIdTextBox), 0, 0x0000FFFF);
                    page.SetError(PlatformIdTextBox,
                        Texts.PsdInvalidPlatformId,
                        result.ErrorMessage);

                    // Empty state is hex input limited to 0..0xFF, matching the byte produced by
                    // ParseByte(true) in UpdateData. The fields checked with ValidateHexInput are
                    // the ones parsed with the true flag there.
                    result = Validator.ValidateHexInput(page.GetText(EmptyStateTextBox), 0x0, 0x000000FF);
                    page.SetError(EmptyStateTextBox,
                        Texts.PsdInvalidEmptyState,
                        result.ErrorMessage);

                    // The validation tag may use the full 32-bit range, matching ParseUInt32(true)
                    // in UpdateData.
                    result = Validator.ValidateHexInput(page.GetText(ValidationTagTextBox), 0, 0xFFFFFFFF);
                    page.SetError(ValidationTagTextBox,
                        Texts.PsdInvalidValidationTag,
                        result.ErrorMessage);

                    result = Validator.ValidateIntegerInput(page.GetText(PacketSizeTextBox), 0, 0x0000FFFF);
                    page.SetError(PacketSizeTextBox,
                        Texts.PsdInvalidPacketSize,
                        result.ErrorMessage);

                }
                else if (page.Name == "HexFilePage")
                {
                    // Index 0 means one hex file and index 1 means two. For example, index 0 gives
                    // count 1, so only the fields ending in 1 are validated.
                    int count = page.GetSelectedIndex(HexFileCountComboBox) + 1;


                    // The block number in each control name is i + 1, so loop index 0 addresses
                    // the fields ending in 1.
                    for (int i = 0; i < count; i++)
                    {
                        // Starttadresse für Firmware-Hex-File:
                        string valueName = string.Format("{0}{1:d}", HexFileStartAddressTextBox, i + 1);

                        result = Validator.ValidateHexInput(page.GetText(valueName), 0x00000000, 0xFFFFFFFF);
                        page.SetError(valueName,
                                      Texts.PsdInvalidStartAddress,
                                      result.ErrorMessage);

                        // Größe Firmware-Hex-File
                        valueName = string.Format("{0}{1:d}", HexFileSizeTextBox, i + 1);

                        result = Validator.ValidateHexInput(page.GetText(valueName), 0x00000000, 0xFFFFFFFF);
                        page.SetError(valueName,
                                      Texts.PsdInvalidSize,
                                      result.ErrorMessage);

                        // Prüfsumme für Firmwarebestätigung:
                        valueName = string.Format("{0}{1:d}", WithCrcCheckCheckBox, i + 1);

                        // CRC fields are checked only for enabled blocks, so leftover text in a
                        // disabled block never blocks OK.
                        if (page.GetChecked(valueName))
                        { // Prüfsumme wurde eingeschaltet:
                          //-------------------------------

                            // Speicherstelle für Prüfsumme:
                            valueName = string.Format("{0}{1:d}", CrcAddressTextBox, i + 1);

                            result = Validator.ValidateHexInput(page.GetText(valueName), 0x00000000, 0xFFFFFFFF);
                            page.SetError(valueName,
                                          Texts.PsdInvalidCrcAddress,
                                          result.ErrorMessage);

                            // Startadresse für Prüfsumme:
                            valueName = string.Format("{0}{1:d}", CrcStartAddressTextBox, i + 1);

                            result = Validator.ValidateHexInput(page.GetText(valueName), 0x00000000, 0xFFFFFFFF);
                            page.SetError(valueName,
                                          Texts.PsdInvalidCrcStartAddress,
                                          result.ErrorMessage);

                            // Endadresse für Prüfsumme:
                            valueName = string.Format("{0}{1:d}", CrcEndAddressTextBox, i + 1);

                            result = Validator.ValidateHexInput(page.GetText(valueName), 0x00000000, 0xFFFFFFFF);
                            page.SetError(valueName,
                                          Texts.PsdInvalidCrcEndAddress,
                                          result.ErrorMessage);
                        }
                    }
                }
            }
		}


        private void UpdateData()
        {
            // Daten holen:

            // Einzelne Seiten holen
            // ---------------------
            foreach (PageClass page in baseDialog.PageBox.Pages())
            {
                // Runs only after ValidateData found no errors, so each parse call here receives
                // text that already passed the matching range check.
                if (page.Name == "GeneralSettingsPage")
                {
                    // Prozedur-Id holen:
                    platformSettings.ProcedureId = page.GetText(ProcedureIdTextBox).ParseUInt16();

                    // Platform-Id holen:
                    platformSettings.PlatformId = page.GetText(PlatformIdTextBox).ParseUInt16();

                    // Empty-State holen:
                    platformSettings.EmptyState = page.GetText(EmptyStateTextBox).ParseByte(true);

                    // Validation-Tag holen:
                    platformSettings.ValidationTag = page.GetText(ValidationTagTextBox).ParseUInt32(true);

                    // Bootloader-Packet-Size:
                    platformSettings.PacketSize = page.GetText(PacketSizeTextBox).ParseUInt16();
                }
                else if (page.Name == "HexFilePage")
                {
                    // The count comes from the combo text, "1" or "2", and then drives the loop
                    // below, so block 2 is written only when two files are selected.
                    platformSettings.HexFileCount = Convert.ToInt32(page.GetText(HexFileCountComboBox));

                    // Values of blocks beyond the count are not touched and keep whatever the
                    // settings held before.
                    for (int i = 0; i < platformSettings.HexFileCount; i++)
                    { // Bekannte Settings abholen:
                      //---------------------------
                        // Startadresse lesen:
                        platformSettings.SetStartAddress(i, page.GetText(HexFileStartAddressTextBox + (i + 1)).ParseUInt32(true));

                        // Größe Firmware-Hex-File lesen:
                        platformSettings.SetSize(i, page.GetText(HexFileSizeTextBox + (i + 1)).ParseInt32(true));

                        // Prüfsumme aktiviert lesen:
                        platformSettings.SetWithCrcCheck(i, page.GetChecked(string.Format("{0}{1:d}", WithCrcCheckCheckBox, i + 1)));

                        // Reads back the flag stored just above, so CRC addresses are written only
                        // for enabled blocks; a disabled block keeps its earlier CRC values in the
                        // settings.
                        if (platformSettings.GetWithCrcCheck(i))
                        { // CRC-Setting abholen:
                          //---------------------

                          // Adresse für CRC:
                            platformSettings.SetCrcAddress(i, page.GetText(string.Format("{0}{1:d}", CrcAddressTextBox, i + 1)).ParseUInt32(true));

                            // Startadresse für CRC-Berechnung:
                            platformSettings.SetCrcStartAddress(i, page.GetText(string.Format("{0}{1:d}", CrcStartAddressTextBox, i + 1)).ParseUInt32(true));

                            // Endadresse für CRC-Berechnung:
                            platformSettings.SetCrcEndAddress(i, page.GetText(string.Format("{0}{1:d}", CrcEndAddressTextBox, i + 1)).ParseUInt32(true));
                        }
                    }
                }
            }
        }


        private void RefreshData()
        {
            // Daten anzeigen:

            // Einzelne Seiten holen
            // ---------------------
            foreach (PageClass page in baseDialog.PageBox.Pages())
            {
                if (page.Name == "GeneralSettingsPage")
                {
                    // Numeric IDs are shown in decimal, the same form ValidateIntegerInput checks
                    // them in.
                    page.SetText(ProcedureIdTextBox, platformSettings.ProcedureId.ToString());

                    page.SetText(PlatformIdTextBox, platformSettings.PlatformId.ToString());

                    // The validation tag is shown as 0x plus eight lowercase hex digits, e.g.
                    // 0xABCD becomes 0x0000abcd. Empty state below uses two digits, e.g. 5 becomes
                    // 0x05.
                    page.SetText(ValidationTagTextBox, string.Format("0x{0:x08}", platformSettings.ValidationTag));

                    page.SetText(EmptyStateTextBox, string.Format("0x{0:x02}", platformSettings.EmptyState));

                    page.SetText(PacketSizeTextBox, platformSettings.PacketSize.ToString());

                }
                else if (page.Name == "HexFilePage")
                {
                    // The stored count is written as text, e.g. 2 becomes "2", the text of the
                    // second combo entry.
                    page.SetText(HexFileCountComboBox, platformSettings.HexFileCount.ToString());

                    // Only the first HexFileCount blocks are filled, and their CRC fields only
                    // when CRC is enabled; other controls keep whatever text they already held.
                    for (int i = 0; i < platformSettings.HexFileCount; i++)
                    {
                        // Addresses and sizes are shown as 0x plus unpadded lowercase hex, e.g.
                        // 4096 becomes 0x1000, the hex form ValidateData checks these fields in.
                        page.SetText(string.Format("{0}{1:d}", HexFileStartAddressTextBox, i + 1), string.Format("0x{0:x}", platformSettings.GetStartAddress(i) ));

                        page.SetText(string.Format("{0}{1:d}", HexFileSizeTextBox, i + 1), string.Format("0x{0:x}", platformSettings.GetSize(i)));

                        page.SetChecked(string.Format("{0}{1:d}", WithCrcCheckCheckBox, i + 1), platformSettings.GetWithCrcCheck(i));

                        if (platformSettings.GetWithCrcCheck(i))
                        {
                            page.SetText(string.Format("{0}{1:d}", CrcAddressTextBox, i + 1), string.Format("0x{0:x}", platformSettings.GetCrcAddress(i)));

                            page.SetText(string.Format("{0}{1:d}", CrcStartAddressTextBox, i + 1), string.Format("0x{0:x}", platformSettings.GetCrcStartAddress(i)));

                            page.SetText(string.Format("{0}{1:d}", CrcEndAddressTextBox, i + 1), string.Format("0x{0:x}", platformSettings.GetCrcEndAddress(i)));
                        }
                    }
                }
            }
        }


        // Seite 2 - Firmware-Hex-File:
        // ****************************
        private void HexFileCountComboboxIndexChanged(PageClass sender,PageEventArgs e)
        {
        }

		// **************************************************
		// Funktion zum zeigen des Dialog:
		// **************************************************
		public MessageResultEnum ShowModal()
		{
	        // Reloads the controls from the settings before every showing, so the dialog starts
	        // from the currently stored values.
	        RefreshData();

		    // By the time this returns, the settings have already been updated if OK passed
		    // validation.
		    return baseDialog.ShowModal();
		}
	}
}

/*
 * Lets the user choose one binary data segment of the firmware update file held by a
 * FirmwareUpdateManagerClass. The constructor builds a single page with a combo box that has one
 * entry per segment and preselects the manager's SelectedSegment. On OK the chosen index is
 * written back to SelectedSegment, and Cancel leaves it unchanged. The list is built once at
 * construction, so it reflects the file loaded at that moment.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Dranerel.Device.Firmware;

namespace MelriNo.Dranerel.Device.Firmware.Forms
{
	public class SelectSegmentDialogClass
	{
        private DialogClass                     baseDialog;
        private FirmwareUpdateManagerClass      firmwareUpdateManager;
        private PageClass                       page;

		// **************************************************
		// Konstruktor:
		// **************************************************
		public SelectSegmentDialogClass(FirmwareUpdateManagerClass firmwareUpdateManager)
		{        // Dialog initialisieren:
            //----------------------------
            // Einstllungen:
            // -------------
            this.firmwareUpdateManager = firmwareUpdateManager;

            // Dialog bilden:
            // --------------
            baseDialog                  = new DialogClass();

			baseDialog.Form.Text        = Texts.SsdCaption;
			baseDialog.Header.Caption   = Texts.SsdCaption;
			baseDialog.Header.Icon      = Icons.Settings_32;

            // Seite:
            //-------
            page = new PageClass("", "", 2);

            // Entry i of the list stands for segment i, so the combo index can be stored directly
            // as the segment number; with 3 segments, for example, the entries run from 0 to 2.
            int segmentCount = firmwareUpdateManager.FirmwareUpdateFile.GetBinaryDataCount();
            List<string> segmentStrings = new List<string>();

            for (int i = 0; i < segmentCount; i++)
            {
                segmentStrings.Add(String.Format("Segment {0}",i.Format()));
            }
            page.InsertCaptionLabel("SelectSegmentCaption", Texts.SsdSegment);
            // Preselects the current segment by index. SelectedSegment is cast to int here, and
            // the chosen index is cast back to UInt16 in UpdateData.
            page.InsertComboListBox<string>("SegmentComboListBox", (int)firmwareUpdateManager.SelectedSegment, 15, segmentStrings);

			baseDialog.PageBox.Add(page);

			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Ok);
			baseDialog.Footer.InsertStandardButton(FooterButtonEnum.Cancel);
            baseDialog.Footer.ButtonClick += new FooterEventHandler(FooterButtonClick);
		}


        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            // There is no validation step, so on OK the selection is taken as it is.
            if (e.Button == FooterButtonEnum.Ok)
            {
                UpdateData();
            }
        }

        private void UpdateData()
        {
            firmwareUpdateManager.SelectedSegment = (UInt16)page.GetSelectedIndex("SegmentComboListBox");
        }

		// **************************************************
		// Funktion zum zeigen des Dialog:
		// **************************************************
		public MessageResultEnum ShowModal()
		{
		    return baseDialog.ShowModal();
		}
	}
}

/*
 * Displays the frames recorded by a device connection's tracer and decodes the selected one. A 200
 * ms dialog timer appends new tracer entries to the trace list, and selecting a frame lists its
 * bytes. Selecting a byte row shows the bytes from that point read as signed, unsigned and
 * floating-point values of several widths. Setting Device hooks up the connection, turns tracing
 * on and fills the list right away, while closing the dialog turns tracing off. The count field
 * records how many tracer entries are already listed, so each update adds only newer ones, and
 * deleting clears the tracer, the lists and count together.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Text;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Collections;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;

namespace MelriNo.Dranerel.Forms
{
    public class TraceDialogClass : ManagedDialogClass
    {
        DeviceClass device;
        ConnectionClass connection;
        PageClass page;
        /// <summary>
        /// Number of tracer entries already copied into the trace list, which is also the tracer
        /// index of the next entry to add.
        /// </summary>
        int count;
        ListBoxClass traceListBox;

        /// <summary>
        /// The caption is cleared first, so a connection without a port leaves it empty; a non-null
        /// device turns tracing on and pulls in the entries already recorded.
        /// </summary>
        public DeviceClass Device
        {
            get { return device; }

            set
            {
                BaseDialog.Header.Caption = "";

                device = value;

                if (device != null)
                {
                    connection = device.Connection;

                    if (connection != null)
                    {
                        if (connection.Port != null)
                        {
                            BaseDialog.Header.Caption = "Trace: " + connection.Port.ToString();
                        }
                        connection.Tracer.Enabled = true;
                    }
                    Update();
                }
            }
        }

        public TraceDialogClass(string name)
            : base(name)
        {
            BaseDialog.Header.Caption = "Trace";
            BaseDialog.Form.Text = "Trace";

            page = new PageClass("TraceDialog", "", 2);
            traceListBox = page.InsertListBox<TraceItem>("TraceListBox", 65, 30);
            traceListBox.Font = new Font("Courier New", 8f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            // When the trace list selection changes, the frame is decoded again and the detail
            // list is cleared, so values from the previous frame do not remain on screen.
            page.AddSelectionChangedEvent(DrawDecodeListBox);
            page.AddSelectionChangedEvent(ResetDetailListBox);

            page.Anchor();
            page.AnchorVertical();
            page.BeginSubpanel("test", 1, 1);
            ListBoxClass decodeListBox = page.InsertListBox<string>("DecodeListBox", 30, 20);
            decodeListBox.Font = new Font("Courier New", 8f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            page.Fit();
            page.AnchorVertical();
            // Registered after the decode list is inserted; it fills the detail list for the
            // selected byte row.
            page.AddSelectionChangedEvent(DrawDetailListBox);
            ListBoxClass detailListBox = page.InsertListBox<string>("DetailListBox", 30, 10);
            detailListBox.Font = new Font("Courier New", 8f, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, 0);
            page.Fit();
            page.EndSubPanel();
            page.InsertCaptionLabel("", "");
            page.InsertCheckBox("SwappCheckBox", Texts.Swapped, false);
            page.AddCheckedChangedEvent(SwappCheckBoxCheckedChanged);

            BaseDialog.PageBox.Add(page);

            // The tracer is polled every 200 ms through Update.
            BaseDialog.TimerInterval = 200;
            BaseDialog.TimerTick += TimerTick;
            BaseDialog.TimerEnabled = true;

            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.SaveAs);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Stop, FooterButtonEnum.Application1);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Start, FooterButtonEnum.Application2);
            BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Delete, FooterButtonEnum.Application3);
            BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            // Every handler receives every footer click and acts only on its own button; Close is
            // not handled here.
            BaseDialog.Footer.ButtonClick += SaveButtonClick;
            BaseDialog.Footer.ButtonClick += StopButtonClick;
            BaseDialog.Footer.ButtonClick += StartButtonClick;
            BaseDialog.Footer.ButtonClick += DeleteButtonClick;

            BaseDialog.Closed += DialogClosed;

            Application.Idle += OnIdle; 
        }

        /// <summary>
        /// Runs on each application idle: Stop is enabled only while tracing and Start only while
        /// not, and both are disabled when there is no connection.
        /// </summary>
        private void OnIdle(Object sender, EventArgs e)
        {
            if (connection != null)
            {
                BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application1, connection.Tracer.Enabled);
                BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application2, !connection.Tracer.Enabled);
            }
            else
            {
                BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application1, false);
                BaseDialog.Footer.SetEnabled(FooterButtonEnum.Application2, false);
            }
        }

        /// <summary>
        /// Appends tracer entries from count up to the tracer's current count inside
        /// BeginUpdate/EndUpdate, so the list redraws once. Without a connection, only count is
        /// reset to 0.
        /// </summary>
        void Update()
        {
            if (connection != null)
            {
                if (count < connection.Tracer.Count)
                {
                    traceListBox.BeginUpdate();
                    while (count < connection.Tracer.Count)
                    {
                        page.AddListItem("TraceListBox", connection.Tracer[count]);
                        count++;
                    }
                    traceListBox.EndUpdate();
                }
            }
            else
            {
                count = 0;
            }
        }

        private void DrawDetailListBox(PageClass sender, PageEventArgs e)
        {
            page.RemoveAllListItems("DetailListBox");

            // The selected decode row index is used directly as the byte offset into item.Data.
            int detailIndex = page.GetSelectedIndex("DecodeListBox");

            TraceItem item = page.GetSelectedItem<TraceItem>("TraceListBox");

            if (item == null || detailIndex < 0)
            {
                return;
            }

            bool swapped = page.GetChecked("SwappCheckBox");

            // Each call uses a fresh 8-byte buffer, so bytes beyond those copied stay zero, and
            // the stream is rewound before every read so each interpretation starts at the same
            // byte.
            MemoryStream memoryStream = new MemoryStream(new byte[8], 0, 8);
            BufferReaderClass reader = new BufferReaderClass(memoryStream);
            BufferWriterClass writer = new BufferWriterClass(memoryStream);

            // The last two frame bytes are excluded and the count is capped at 8; for example, a
            // 20-byte frame with offset 15 gives 3 bytes, which shows 8- and 16-bit values but no
            // 32-bit ones.
            int byteCount = item.Data.Length - 2 - detailIndex;

            if (byteCount > 8)
            {
                byteCount = 8;
            }

            bool hasTwoBytes = byteCount > 1;
            bool hasFourBytes = byteCount > 3;
            bool hasEightBytes = byteCount > 7;

            writer.WriteData(item.Data, detailIndex, byteCount);
            memoryStream.Position = 0;
            page.AddListItem("DetailListBox", "i8:  " + reader.ReadSByte());
            memoryStream.Position = 0;
            page.AddListItem("DetailListBox", "u8:  " + reader.ReadByte());

            if (hasTwoBytes)
            {
                // The check box selects the byte-swapped integer reads; the f32 and f64 reads are
                // not swapped.
                if (swapped)
                {
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "i16: " + reader.ReadInt16Swapped());
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "u16: " + reader.ReadUInt16Swapped());
                }
                else
                {
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "i16: " + reader.ReadInt16());
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "u16: " + reader.ReadUInt16());
                }
            }

            if (hasFourBytes)
            {
                if (swapped)
                {
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "i32: " + reader.ReadInt32Swapped());
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "u32: " + reader.ReadUInt32Swapped());
                }
                else
                {
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "i32: " + reader.ReadInt32());
                    memoryStream.Position = 0;
                    page.AddListItem("DetailListBox", "u32: " + reader.ReadUInt32());
                }

                memoryStream.Position = 0;
                page.AddListItem("DetailListBox", "f32: " + reader.ReadSingle());
            }

            if (hasEightBytes)
            {
                memoryStream.Position = 0;
                page.AddListItem("DetailListBox", "f64: " + reader.ReadDouble());
            }
        }

        /// <summary>
        /// Decodes only frames that start with STX and end with ETX. It lists the timestamp and
        /// caption, then the character at Data[2] and the number at Data[3], then one table row per
        /// byte from index 4.
        /// </summary>
        void DrawDecodeListBox(PageClass sender, PageEventArgs e)
        {
            page.RemoveAllListItems("DecodeListBox");

            TraceItem item = page.GetSelectedItem<TraceItem>("TraceListBox");

            if (item != null && item.Data.Length != 0)
            {
                if (item.Data[0] == (int)StandardCharEnum.Stx && item.Data[item.Data.Length - 1] == (int)StandardCharEnum.Etx)
                {
                    StringBuilder stringBuilder = new StringBuilder();

                    stringBuilder.Append(FormatExtensions.FormatTimeSpan(item.Timestamp, TimeSpanFormatEnum.HundredthAndTenthSecondWithSign, 4));
                    stringBuilder.Append("  ");
                    stringBuilder.Append(item.Caption);
                    page.AddListItem("DecodeListBox", stringBuilder.ToString());

                    stringBuilder.Length = 0;

                    stringBuilder.Append("Adr \"" + ((char)item.Data[2]).ToString() + "\" Nr " + item.Data[3]);
                    // && binds tighter than ||, so the message name is added for numbers 0 to 99
                    // and for 200 and above.
                    if (item.Data[3] >= 0 && item.Data[3] < 100 || item.Data[3] >= 200)
                    {
                        stringBuilder.Append(" " + (MessageNumberEnum)item.Data[3]);
                    }
                    stringBuilder.Append("\r\n");
                    page.AddListItem("DecodeListBox", stringBuilder.ToString());

                    page.AddListItem("DecodeListBox", "Adr Hex Ch");
                    page.AddListItem("DecodeListBox", "==========");

                    // Stops before the last two bytes, which are the ETX and the byte in front of
                    // it; offsets in the table count from Data[4].
                    for (int i = 4; i < item.Data.Length - 2; i++)
                    {
                        stringBuilder.Length = 0;

                        // Left-pads the offset to three characters; for example, 7 becomes "  7".
                        string t = (i - 4).ToString();
                        while (t.Length < 3)
                        {
                            t = " " + t;
                        }

                        stringBuilder.Append(t + ": ");

                        stringBuilder.Append(item.Data[i].Format(2, true));

                        char c = (char)item.Data[i];
                        // Control characters and 127 are shown as a space so the table stays on
                        // one line.
                        if (c < ' ' || c == 127)
                        {
                            c = ' ';
                        }
                        stringBuilder.Append("  " + c.ToString());

                        page.AddListItem("DecodeListBox", stringBuilder.ToString());
                    }
                }
            }
        }

        private void ResetDetailListBox(PageClass sender, PageEventArgs e)
        {
            page.RemoveAllListItems("DetailListBox");
        }

        /// <summary>
        /// Redraws the details only when both a frame and a byte row are selected.
        /// </summary>
        void SwappCheckBoxCheckedChanged(MelriNo.Forms.PageClass sender, MelriNo.Forms.PageEventArgs e)
        {
            if (page.GetSelectedIndex("TraceListBox") >= 0 && page.GetSelectedIndex("DecodeListBox") >= 0)
            {
                DrawDetailListBox(sender, e);
            }
        }

        private void DialogClosed(DialogClass sender, EventArgs e)
        {
            if (connection != null)
            {
                connection.Tracer.Enabled = false;
            }
        }

        private void SaveButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.SaveAs)
            {
                // Cancelling the prompt leaves result true, so no message is shown; only a failed
                // write is reported.
                PathClass file = StandardWindows.PromptForSave((PathClass)@".\TraceLog.txt", "txt", "txt-Datei (*.txt)|*.txt");
                ResultClass result = true;

                if (PathClass.IsNullOrEmpty(file) == false)
                {
                    result = SaveLogToFile(file);
                }

                if (!result)
                {
                    StandardWindows.ShowResultMessage(result);
                }
            }
        }

        private void StopButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Application1)
            {
                if (connection != null)
                {
                    connection.Tracer.Enabled = false;
                }
            }
        }

        private void StartButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Application2)
            {
                if (connection != null)
                {
                    connection.Tracer.Enabled = true;
                }
            }
        }

        private void DeleteButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Application3)
            {
                // Without a connection, the tracer and the decode and detail lists are left alone,
                // but the trace list and count are always reset.
                if (connection != null)
                {
                    connection.Tracer.Clear();
                    page.RemoveAllListItems("DetailListBox");
                    page.RemoveAllListItems("DecodeListBox");
                }
                page.RemoveAllListItems("TraceListBox");
                count = 0;
                // Refills the list from the tracer, which is empty at this point when a connection
                // exists.
                Update();
            }
        }

        private void TimerTick(DialogClass sender, EventArgs e)
        {
            Update();
        }

        public ResultClass SaveLogToFile(PathClass filePath)
        {
            return FileUtilities.WriteAllText(filePath, GetLogAsText());
        }

        /// <summary>
        /// Builds the text from the list's items, one per line ending in CRLF, so tracer entries
        /// not yet added by the timer are left out.
        /// </summary>
        public string GetLogAsText()
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < traceListBox.Items.Count; i++)
            {
                stringBuilder.Append(traceListBox.Items[i].ToString());
                stringBuilder.Append("\r\n");
            }
            return stringBuilder.ToString();
        }
    }
}

/*
 * Shows a dialog that paints a fixed sheet of device and sensor properties onto one picture box.
 * The constructor sets the captions and adds a page holding the picture box. It also hooks
 * PagePaintEvent to that page and adds a Close footer button. PagePaintEvent draws every row as
 * text and reads each value from the base class's Device at paint time, so a repaint shows current
 * values. Rows are laid out by moving one position down the canvas, with labels at X 0 and values
 * at a fixed column offset.
 */
using MelriNo.Forms;
using MelriNo.Graphic;
using System;
using System.Windows.Forms;

namespace MelriNo.Dranerel.Device.Forms
{
    /// <summary>
    /// Class to realize the sensor information dialog.
    /// </summary>
    public class SensorInformationDialogClass : DeviceDialogClass
    {
        private PageClass page;

        /// <summary>
        /// Initializes a new instance of the SensorInformationDialogClass class.
        /// </summary>
        /// <param name="name">Name of the dialog.</param>
        /// <param name="device"> Device which should be used.</param>
        public SensorInformationDialogClass(string name, DeviceClass device)
                : base(name, device, false)
        {
            BaseDialog.Form.Text = Texts.SiCaption;
            BaseDialog.Header.Caption = Texts.SiCaption;

            page = new PageClass("SensorInformationPage", "", 1);
            page.InsertPictureBox("SensorInformationPicutreBox", 450, 400);
            page.Stretch();
            page.AnchorVertical();

            // All content comes from this paint handler rather than from inserted labels, so
            // layout changes belong in PagePaintEvent.
            page.AddPaintEvent(new PagePaintEventHandler(PagePaintEvent));
            BaseDialog.PageBox.Add(page);

            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            this.BaseDialog.Footer.ButtonClick += new FooterEventHandler(Footer_ButtonClick);
        }


        private void Footer_ButtonClick(FooterClass sender, FooterEventArgs e)
        {
            switch (e.Button)
            {
                case FooterButtonEnum.Close:
                    break;
            }
        }




        private void PagePaintEvent(PageClass sender, PagePaintEventArgs e)
        {
            // Drawing cursor: each row resets X to 0 for the label, adds columnSpacing for the
            // value, and advances Y for the next row.
            PointStruct position = new PointStruct(0, 0);


            int lineSpacing = 20;
            // The value column starts at the width of the max package size label, so every value
            // is drawn at the same X.
            int columnSpacing = (int)e.Canvas.GetTextWidth(Texts.SiMaxPackageSize);

            e.Canvas.SetBoldFont();
            e.Canvas.DrawText(position, Texts.SiGeneral);
            e.Canvas.SetRegularFont();

            //Modellnummer
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiArticleNumber);

            position.X += columnSpacing;

            e.Canvas.DrawText(position, Device.MaterialNumber.Format());


            //Seriennummer
            position.X = 0;
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiSerialNumber);

            position.X += columnSpacing;

            e.Canvas.DrawText(position, Device.SerialAddition + " - " + Device.SerialNumber.Format());

            //Gerätetype
            position.X = 0;
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiDeviceClass);

            position.X += columnSpacing;

            e.Canvas.DrawText(position, Device.ClassNumber.Format());

            //Kanalanzahl
            position.X = 0;
            position.Y += lineSpacing;
            // The second step leaves an empty row between the general block and the sensor data.
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiChannelCount);

            position.X += columnSpacing;

            e.Canvas.DrawText(position, Device.SensorInfo.ChannelCount.Format());


            //MaxPaketsize
            position.X = 0;
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiMaxPackageSize);

            position.X += columnSpacing;

            e.Canvas.DrawText(position, Device.SupportedPacketSize.Format());


            //Features
            position.X = 0;
            position.Y += lineSpacing;
            e.Canvas.DrawText(position, Texts.SiFeatures);

            position.X += columnSpacing;

            // Each non-null feature string gets its own line in the value column, stepping by
            // GetTextHeight instead of lineSpacing. With no features Y does not move here, so the
            // channel heading still lands one lineSpacing below the features label.
            foreach (string value in Device.Features.Format())
            {
                if (value == null)
                {
                    continue;
                }

                e.Canvas.DrawText(position, value);
                position.Y += e.Canvas.GetTextHeight();
            }


            //Kanalinformation
            position.X = 0;
            position.Y += lineSpacing;
            e.Canvas.SetBoldFont();
            e.Canvas.DrawText(position, Texts.SiChannels);
            e.Canvas.SetRegularFont();
            position.Y += lineSpacing;
            // Indexes Channels from 0 up to ChannelCount, so Channels must hold at least
            // ChannelCount entries; the displayed channel number is i + 1.
            for (int i = 0; i < Device.SensorInfo.ChannelCount; i++)
            {
                e.Canvas.DrawText(position, Texts.MvChannel + (i + 1).Format());

                position.X += columnSpacing;
                var channels = Device.SensorInfo.Channels;
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                // Builds text such as "Name: lower ... upper unit (16 bit)" from the channel's
                // name, range bounds and unit.
                stringBuilder.Append(channels[i].Name);
                stringBuilder.Append(": ");
                stringBuilder.Append(channels[i].Range.LowerValue);
                stringBuilder.Append(" ... ");
                stringBuilder.Append(channels[i].Range.UpperValue);
                stringBuilder.Append(" ");
                stringBuilder.Append(channels[i].Unit);
                stringBuilder.Append(" (");
                // The bit width is Size() times 8, so a data type whose Size() is 2 shows as 16
                // bit.
                stringBuilder.Append(channels[i].DataType.Size() * 8);
                stringBuilder.Append(" bit)");
                e.Canvas.DrawText(position, stringBuilder.ToString());
                position.X = 0;
                position.Y += lineSpacing;
            }
        }

        private void Refresh()
        {
            // Refreshes the picture box by its inserted name, which must match the name used in
            // the constructor.
            this.page.Refresh("SensorInformationPicutreBox");
        }
    }
}

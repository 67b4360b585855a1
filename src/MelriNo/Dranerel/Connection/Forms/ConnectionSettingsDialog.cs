using System;
using System.Collections.Generic;
using System.IO.Ports;
using MelriNo;
using MelriNo.Forms;
using MelriNo.Ports;

namespace MelriNo.Dranerel.Connection.Forms
{
    /// <summary>
    /// Dialog for configuration of serial port connections.
    /// </summary>
    public class ConnectionSettingsDialog
    {
        /// <summary>
        /// The width of the input controls.
        /// </summary>
        private const int ControlWidth = 12;

        /// <summary>
        /// The minimum length of the port name.
        /// </summary>
        private const int MinimumPortNameLength = 1;

        /// <summary>
        /// The minimum baudrate.
        /// </summary>
        private const decimal MinimumBaudrate = 100;

        /// <summary>
        /// The maximum baudrate.
        /// </summary>
        private const decimal MaximumBaudrate = 1000000;

        /// <summary>
        /// The minimum preamble byte count.
        /// </summary>
        private const decimal MinimumPreambleByteCount = 1;

        /// <summary>
        /// The maximum preamble byte count.
        /// </summary>
        private const decimal MaximumPreambleCount = 256;

        /// <summary>
        /// The page control.
        /// </summary>
        private PageClass page;

        /// <summary>
        /// The dialog.
        /// </summary>
        private DialogClass baseDialog;

        /// <summary>
        /// The settings options.
        /// </summary>
        private SettingsOptionsEnum options;

        /// <summary>
        /// The port settings.
        /// </summary>
        private PortSettingsClass settings;

        /// <summary>
        /// The standard baudrates.
        /// </summary>
        private static readonly string[] StandardBaudrates = new string[]
        {
            "1200",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200",
            "460800"
        };

        /// <summary>
        /// Comparer to sort port numbers numerically.
        /// </summary>
        private class PortComparer : IComparer<string>
        {
            /// <summary>
            /// Names are "COM" (any case) plus a number. Anything else sorts after all numbered
            /// ports as Int32.MaxValue, so COM2 comes before COM10, unlike plain string order.
            /// </summary>
            private int GetPortNumber(string name)
            {
                int number = Int32.MaxValue;
                if ((name.Length > 3) && (name.Substring(0, 3).ToLowerInvariant() == "com")
                    && (name.Substring(3).TryParseInt32(out number) == false))
                {
                    // The out argument is overwritten even when parsing fails, so it is reset
                    // here.
                    number = Int32.MaxValue;
                }

                return number;
            }

            /// <summary>
            /// Compares two serial port names. The numeric component is take as comparer.
            /// </summary>
            /// <param name="x">First value.</param>
            /// <param name="y">Second value.</param>
            /// <returns>-1: x smaller, 0: equal, 1 x greater y</returns>
            public int Compare(string x, string y)
            {
                int numX = GetPortNumber(x);
                int numY = GetPortNumber(y);
                if (numX < numY)
                {
                    return -1;
                }
                if (numX > numY)
                {
                    return 1;
                }

                // Non-COM names compare equal, and Array.Sort does not keep their order.
                return 0;
            }
        }

        /// <summary>
        /// Gets a list of available COM ports.
        /// </summary>
        /// <returns>The sorted list of COM ports.</returns>
        private IList<string> GetComports()
        {
            string[] ports = SerialPort.GetPortNames();
            Array.Sort(ports, new PortComparer());

            return ports;
        }

        #region Event handlers

        /// <summary>
        /// Takes over the entered values.
        /// </summary>
        /// <param name="sender">The dialog instance.</param>
        /// <param name="e">The event arguments.</param>
        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            // Only Ok validates and stores; Cancel leaves settings unchanged.
            if (e.Button != FooterButtonEnum.Ok)
            {
                return;
            }

            PageClass localPage = baseDialog.PageBox[0];

            string portName = localPage.GetText("PortName");
            ResultClass result;
            // The port name must have at least one character.
            result = Validator.ValidateInputLength(portName, MinimumPortNameLength, 0);
            localPage.SetError("PortName", string.Empty, result.ErrorMessage);

            string baudrate = string.Empty;
            if ((options & SettingsOptionsEnum.Baudrate) == SettingsOptionsEnum.Baudrate)
            {
                baudrate = localPage.GetText("Baudrate");
                result = Validator.ValidateIntegerInput(baudrate, MinimumBaudrate, MaximumBaudrate);
                localPage.SetError("Baudrate", string.Empty, result.ErrorMessage);

                bool hartModem = false;
                if ((options & SettingsOptionsEnum.HartModem) == SettingsOptionsEnum.HartModem)
                {
                    hartModem = localPage.GetChecked("HartModemConnectionCheckBox");
                }

                if (hartModem == true)
                {
                    result = Validator.ValidateIntegerInput(localPage.GetText("PreambleByteCountTextBox"), MinimumPreambleByteCount, MaximumPreambleCount);
                    localPage.SetError("PreambleByteCountTextBox", string.Empty, result.ErrorMessage);
                }
            }

            // All fields are validated first so every error is shown at once. The dialog stays
            // open and settings stay unchanged.
            if (baseDialog.PageBox.HasError() == true)
            {
                baseDialog.PageBox.ShowErrorMessages();
                e.CloseDialog = false;
                return;
            }

            // Read again outside the baudrate block because the HART kind also applies without the
            // baudrate option.
            bool isHartModemConnection = false;
            if ((options & SettingsOptionsEnum.HartModem) == SettingsOptionsEnum.HartModem)
            {
                isHartModemConnection = localPage.GetChecked("HartModemConnectionCheckBox");
            }

            if (isHartModemConnection == true)
            {
                settings.Kind = PortSettingsClass.KindEnum.SerialHart;
                // The preamble count is stored only for HART connections.
                settings.PreambleByteCount = localPage.GetText("PreambleByteCountTextBox").ParseInt32();
            }
            else
            {
                settings.Kind = PortSettingsClass.KindEnum.Serial;
            }

            settings.PortName = portName;
            if ((options & SettingsOptionsEnum.Baudrate) == SettingsOptionsEnum.Baudrate)
            {
                // For HART the entered baudrate is overwritten with 1200; the control is disabled
                // in that case.
                settings.BaudRate = baudrate.ParseInt32();
                if (isHartModemConnection == true)
                {
                    // the HART specification for point to point connections via modem defines a fixed baudrate
                    settings.BaudRate = 1200;
                }
            }

            if (isHartModemConnection == true)
            {
                // the HART specification for point to point connections via modem defines paurity odd
                settings.Parity = Parity.Odd;
            }
            else
            {
                settings.Parity = Parity.None;
            }
            // Data bits and stop bits are always 8 and one, whatever the kind.
            settings.DataBits = 8;
            settings.StopBits = StopBits.One;
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="MelriNo.Dranerel.Connection.Forms.ConnectionSettingsDialog"/> class.
        /// </summary>
        /// <param name="options">Options for controls shown in the dialog.</param>
        /// <param name="settings">Initial dialog settings.</param>
        public ConnectionSettingsDialog(SettingsOptionsEnum options, PortSettingsClass settings)
        {
            this.options = options;
            this.settings = settings;

            this.baseDialog = new DialogClass();
            this.baseDialog.Header.Caption = Texts.CaptionConnectionSettings;
            this.page = new PageClass(string.Empty, string.Empty, 4);
            this.page.InsertHeadLabel(string.Empty, Texts.CaptionSertialPort);
            this.page.Stretch();
            this.page.InsertCaptionLabel(string.Empty, Texts.CaptionPort);
            // The current port name is offered alongside the ports found on the system, sorted by
            // number.
            this.page.InsertComboBox("PortName", settings.PortName, ControlWidth, GetComports());
            if ((options & SettingsOptionsEnum.Baudrate) == SettingsOptionsEnum.Baudrate)
            {
                this.page.InsertCaptionLabel("BaudrateCaptionLabel", Texts.CaptionBaudrate);
                this.page.InsertComboBox("Baudrate", settings.BaudRate.Format(), ControlWidth, StandardBaudrates);
            }

            if ((options & SettingsOptionsEnum.HartModem) == SettingsOptionsEnum.HartModem)
            {
                this.page.InsertCaptionLabel(string.Empty, Texts.CaptionHart);
                bool isHartModemConnection = settings.Kind == PortSettingsClass.KindEnum.SerialHart;
                this.page.InsertCheckBox("HartModemConnectionCheckBox", string.Empty, isHartModemConnection);
                this.page.AddCheckedChangedEvent(HartModemConnectionCheckBoxCheckedChanged);
                this.page.InsertCaptionLabel("PreambleByteCountLabel", Texts.CaptionPreamble);
                this.page.InsertTextBox("PreambleByteCountTextBox", settings.PreambleByteCount.ToString(), ControlWidth);
                this.page.SetTooltip("PreambleByteCountTextBox", Texts.PeambleByteTooltip);
                this.page.Stretch();
                // Sets the enabled state of preamble and baudrate controls to match the initial
                // checkbox value.
                HartModemConnectionCheckBoxCheckedChanged(this.page, null);
            }

            this.baseDialog.PageBox.Add(this.page);
            this.baseDialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);
            this.baseDialog.Footer.ButtonClick += FooterButtonClick;
            if ((options & SettingsOptionsEnum.HartModem) == SettingsOptionsEnum.HartModem)
            {
                HartModemConnectionCheckBoxCheckedChanged(this.page, null);
            }
        }

        /// <summary>
        /// Gets called if the HART check box changes it's value.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Additional event data.</param>
        private void HartModemConnectionCheckBoxCheckedChanged(PageClass sender, PageEventArgs e)
        {
            // Reads the checkbox by name and ignores sender and e, which is why passing null
            // works.
            bool isHartModemwanted = page.GetChecked("HartModemConnectionCheckBox");

            page.SetEnabled("PreambleByteCountLabel", isHartModemwanted);
            page.SetEnabled("PreambleByteCountTextBox", isHartModemwanted);
            // Baudrate is disabled while HART is chosen because 1200 is then used.
            page.SetEnabled("BaudrateCaptionLabel", !isHartModemwanted);
            page.SetEnabled("Baudrate", !isHartModemwanted);
        }

        /// <summary>
        /// Shows the dialog modally.
        /// </summary>
        /// <returns>The message result.</returns>
        public MessageResultEnum ShowModal()
        {
            // settings is changed only when Ok is pressed with valid input.
            return this.baseDialog.ShowModal();
        }
    }
}

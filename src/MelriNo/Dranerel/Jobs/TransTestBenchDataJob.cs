/*
 * Exchanges test bench I/O with the device in up to five steps in fixed order. It reads input data
 * and input panel data when their sizes are nonzero, then writes output, output panel and option
 * data when present. Each write reply is one status byte checked by HandleResponse, which throws
 * on any nonzero code and so skips the remaining steps. Progress jumps to a fixed value per stage,
 * from 0.2 to 0.8, whichever stages actually run.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job der Daten einer Anlagensteuerung an das Gerät überträgt. 
    /// Es muss vorher die GroupIds der entsprechenden Sektionen geholt und im TestBenchManager abgelegt werden.
    /// </summary>
    public class TransferTestBenchDataJobClass : JobClass
    {
        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="device">Gerät</param>
        public TransferTestBenchDataJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Job starten.
        /// </summary>
        /// <param name="connection"></param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;

            // A size of zero skips the request. The same size is passed to Transfer and the reply
            // is parsed by the manager.
            if (device.TestBenchManager.GetInputDataSize() > 0)
            {
                progressText = Texts.ReadingInputData;
                connection.Prepare(this.device, MessageNumberEnum.IoInput);
                connection.Transfer(device.TestBenchManager.GetInputDataSize());
                device.TestBenchManager.ReadInputDataFromBuffer(connection.Reader);
            }
            if (device.TestBenchManager.GetInputPanelDataSize() > 0)
            {
                progressValue = 0.2f;
                progressText = Texts.ReadingInputPanel;
                connection.Prepare(this.device, MessageNumberEnum.IoInputPanel);
                connection.Transfer(device.TestBenchManager.GetInputPanelDataSize());
                device.TestBenchManager.ReadInputPanelDataFromBuffer(connection.Reader);
            }
            // Writes run only after both reads, so a failed write still leaves the freshly read
            // inputs stored.
            if (device.TestBenchManager.HasOutputData())
            {
                progressValue = 0.4f;
                progressText = Texts.WritingOuputData;
                connection.Prepare(this.device, MessageNumberEnum.IoOutput);
                device.TestBenchManager.WriteOutputDataToBuffer(connection.Writer);
                connection.Transfer(1);
                // The one-byte reply is a status code, and a nonzero value stops the job here.
                this.HandleResponse(connection.Reader.ReadByte());
            }
            if (device.TestBenchManager.HasOutputPanelData())
            {
                progressValue = 0.6f;
                progressText = Texts.WritingOutputPanel;
                connection.Prepare(this.device, MessageNumberEnum.IoOutputPanel);
                device.TestBenchManager.WriteOutputPanelDataToBuffer(connection.Writer);
                connection.Transfer(1);
                this.HandleResponse(connection.Reader.ReadByte());
            }
            if (device.TestBenchManager.HasOptionsData())
            {
                progressValue = 0.8f;
                progressText = Texts.WritingIoOptionData;
                connection.Prepare(this.device, MessageNumberEnum.IoOptions);
                device.TestBenchManager.WriteOptionsDataToBuffer(connection.Writer);
                connection.Transfer(1);
                this.HandleResponse(connection.Reader.ReadByte());
            }

            progressValue = 1f;
            progressText = Texts.TransferedTestBenchData;
        }


        /// <summary>
        /// Maps the write status codes: 0 returns normally, 1 throws the test-state error and 2
        /// throws the invalid-data-size error. Any other code, such as 7, throws the unknown-code
        /// text followed by the formatted code and a period.
        /// </summary>
        private void HandleResponse(byte response)
        {
            if (response == 0)
            {
                return; // Erfolgreich.
            }
            else 
            {
                if (response == 1)
                {
                    throw new UserException(Texts.TestStateError);
                }
                else if (response == 2)
                {
                    throw new UserException(Texts.ErrorInvalidDataSize);
                }
                else
                {
                    throw new UserException(Texts.ErrorDeviceSendUnknownErrorCode + response.Format() + ".");
                }
            }
        }
    }
}

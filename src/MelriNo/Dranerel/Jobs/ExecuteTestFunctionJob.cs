using MelriNo.Io;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der das Ausführen einer Testfunktion trägt.
    /// </summary>
    public class ExecuteTestFunctionJobClass : JobClass
    {
        private int functionNumber;
        private string functionParameter;
        private string functionResult;

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="device">Gerät</param>
        /// <param name="number">Nummer der Testfunktion, die ausgeführt werden soll</param>
        /// <param name="parameter">Testfunktionsparameter als Liste separiert mit Leerzeichen</param>
        public ExecuteTestFunctionJobClass(DeviceClass device, int number, string parameter)
            : base(device)
        {
            this.functionNumber = number;
            this.functionParameter = parameter;
        }

        /// <summary>
        /// Testfunktions-Nummer.
        /// </summary>
        public int FunctionNumber
        {
            get { return this.functionNumber; }
        }

        /// <summary>
        /// Testfunktionsparameter.
        /// </summary>
        public string FunctionParameter
        {
            get { return this.functionParameter; }
        }

        /// <summary>
        /// Testfunktions-Ergebnis nach erfolgreichem Ausführen.
        /// </summary>
        public string FunctionResult
        {
            get { return this.functionResult; }
        }

        /// <summary>
        /// Führt den BP zum Ausführen der Testfunktion aus.
        /// </summary>
        /// <param name="connection">
        /// Bp-Connection
        /// </param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.EtfRunningTestfunction;

            connection.Prepare(this.device, MessageNumberEnum.TestFunction);
            // Only the low 8 bits of the number are sent, so 300 goes out as 44.
            connection.Writer.WriteByte((byte)this.functionNumber);
            // An empty or null parameter sends no parameter bytes at all, so the message carries
            // only the function number.
            if (!string.IsNullOrEmpty(this.functionParameter))
            {
                connection.Writer.WriteString(this.functionParameter, StringStreamingEnum.FixedBinary);
            }
            connection.Transfer(0);

            functionResult = "";

            // An empty reply becomes the unknown-error text, not an empty result.
            if (connection.Reader.UnreadBytes == 0)
            {
                // no response
                functionResult = Texts.EtfUnknownError;
            }
            else if (connection.Reader.UnreadBytes == 1)
            {
                byte returnCode = connection.Reader.ReadByte();

                // A single byte below 32 is a return code: 0 leaves the result empty and 1 to 31
                // give "TF-Return-Code n". From 32 upward the byte is taken as a one-character
                // result, so 65 yields "A".
                if (returnCode < 32) // control characters 
                {
                    if (returnCode > 0)
                    {
                        functionResult = "TF-Return-Code " + returnCode;
                    }
                }
                else
                {
                    functionResult += ((char)returnCode).ToString();
                }
                
            }
            else
                functionResult = connection.Reader.ReadString(StringStreamingEnum.FixedBinary);

            progressValue = 1f;
            progressText = Texts.FinishedTestfunction;
        }
    }
}

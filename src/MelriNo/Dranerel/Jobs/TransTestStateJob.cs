/*
 * Switches the device's test mode on or off with one message carrying the target state as a
 * Boolean. The device's echoed Boolean counts as confirmation.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der den Testmodus setzen soll.
    /// </summary>
    public class TransmitTestStateJobClass : JobClass
    {
        /// <summary>
        /// Fixed at construction and exposed read-only through State.
        /// </summary>
        private bool state = false;

        /// <summary>CTor.</summary>
        /// <param name="device">Device object.</param>
        /// <param name="state">Ziel-Testmodus</param>
        public TransmitTestStateJobClass(DeviceClass device, bool state)
            : base(device)
        {
            this.state = state;
        }

        /// <summary>Ziel-Testmodus.</summary>
        public bool State { get { return state; } }
        
        /// <summary>
        /// Versenden des Testmodus
        /// </summary>
        /// <param name="connection">Bp-Connection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressValue = 0f;
            this.progressText = Texts.WritingTestState;

            connection.Prepare(this.device, MessageNumberEnum.TestState);
            connection.Writer.WriteBoolean(this.state);
            connection.Transfer(1);
            // An echo that differs from the requested state is treated as failure and thrown as a
            // UserException. Progress stays at 0 in that case.
            if (connection.Reader.ReadBoolean() != this.state)
            {
                throw new UserException(Texts.WritingTestStateError);
            }

            this.progressValue = 1f;
            this.progressText = Texts.FinishedWritingTestState;
        }
    }
}

using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der den Testmodus des Geräts liest.
    /// </summary>
    public class ReceiveTestStateJobClass : JobClass
    {
        /// <summary>CTor.</summary>
        /// <param name="device">Device object.</param>
        public ReceiveTestStateJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>Gelesener Testmodus.</summary>
        public bool TestState { get; private set; }

        /// <summary>
        /// Lesen des Testmodus
        /// </summary>
        /// <param name="connection">Bp-Connection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressValue = 0f;
            this.progressText = Texts.ReadingTestState;

            connection.Prepare(this.device, MessageNumberEnum.TestState);
            // No request data is written after Prepare, so the message number alone selects the
            // test state.
            connection.Transfer(1);
            // The whole response is taken as a single boolean.
            this.TestState = connection.Reader.ReadBoolean();

            this.progressValue = 1f;
            this.progressText = Texts.FinishedReadingTestState;
        }
    }
}

/*
 * Reads the device state in one exchange and builds a new StateClass from the reply. The reply
 * holds a mode byte, a 16-bit state code, then optional text and an optional 32-bit state key.
 * Texts are provided for the new state before it is assigned to the device. Any exception
 * therefore leaves the previous device.State in place.
 */
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der den Status des Geräts laden soll.
    /// </summary>
    public class ReceiveStateJobClass : JobClass
    {
        /// <summary>CTor.</summary>
        /// <param name="device">Gerätstyp.</param>
        public ReceiveStateJobClass(DeviceClass device)
            : base(device)
        {
        }

        /// <summary>
        /// Status lesen.
        /// </summary>
        /// <param name="connection">BpConnection.</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            this.progressValue = 0f;
            this.progressText = Texts.ReadingState;

            connection.Prepare(this.device, MessageNumberEnum.DeviceState);
            connection.Transfer(3);

            StateClass state = new StateClass();

            progressValue = 0.5f;
            progressText = Texts.PrepareState;

            // The reply order is fixed: first the mode byte, then the two-byte state code.
            state.DeviceMode = (DeviceModeEnum)connection.Reader.ReadByte();
            state.StateCode = connection.Reader.ReadUInt16();

            // All bytes after the first three are offered to the string reader as text.
            int textSize = connection.Reader.UnreadBytes;
            if (textSize > 0)
            {
                string text = connection.Reader.ReadString(StringStreamingEnum.FixedText, textSize);
                state.HasText = true;
                ushort textId;

                // When the text parses as a text ID, only the ID is kept and Text stays empty.
                // Otherwise the received text is stored literally with TextId 0.
                if (TextManagerClass.TryParseId(text, out textId))
                {
                    state.HasTextId = true;
                    state.TextId = textId;
                    state.Text = "";
                }
                else
                {
                    state.HasTextId = false;
                    state.TextId = 0;
                    state.Text = text;
                }
            }
            else
            {
                state.HasTextId = false;
                state.HasText = false;
                state.Text = "";
            }
            
            // The remaining length is measured again after the text read. A state key is taken
            // only if at least four bytes are left.
            textSize = connection.Reader.UnreadBytes;

            if (textSize >= 4)
            {
                state.HasStateKey = true;
                state.StateKey = connection.Reader.ReadUInt32();
            }
            else
            {
                state.HasStateKey = false;
                state.StateKey = 0;
            }

            // Texts are requested for the state while it is still local, before it becomes visible
            // on the device.
            this.ProvideText(connection, state);

            progressValue = 1;
            progressText = Texts.FinishedReadingState;
            device.State = state;
        }
    }
}

/*
 * Sends a command string and sorts the free-length reply into a text id, a plain result text or a
 * no-response text on the command data object, then calls ProvideText with it.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitCommandJobClass : JobClass
    {
        private CommandDataClass commandData;
        
        public TransmitCommandJobClass(
            DeviceClass device,
            CommandDataClass commandData) :
            base(device)
        {
            this.commandData = commandData;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.TransmittingCommand;
            connection.Prepare(device, MessageNumberEnum.Command);
            connection.Writer.WriteString(commandData.Command, StringStreamingEnum.ReadNonePaddingChars, commandData.Command.Length);
            // A length of 0 is given, and the reply is read by whatever byte count remains
            // afterwards.
            connection.Transfer(0);
            int n = connection.Reader.UnreadBytes;
            if (n > 0)
            {
                string s = connection.Reader.ReadString(StringStreamingEnum.ReadNoneZeroChars, n);
                ushort textId;
                // A reply that parses as a text id is stored as that id with an empty result text;
                // any other reply is kept verbatim.
                if (TextManagerClass.TryParseId(s, out textId))
                {
                    commandData.HasTextId = true;
                    commandData.TextId = textId;
                    commandData.ResultText = "";
                }
                else
                {
                    commandData.HasTextId = false;
                    commandData.TextId = 0;
                    commandData.ResultText = s;
                }
            }
            else
            {
                // With no reply bytes, TextId keeps its earlier value; only HasTextId and the
                // result text are set.
                commandData.HasTextId = false;
                commandData.ResultText = Texts.NoResponse;
            }
            // Called on every path, after the command data has been filled in.
            ProvideText(connection, commandData);
            progressValue = 1;
            progressText = Texts.CommandTransmitted;
        }
    }
}

using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;


namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der einen Wert in das HPG überträgt.
    /// </summary>
    public class TransmitHpgMenuDataJobClass : JobClass
    {
        private MenuItemClass item;
        private int entryId;

        /// <summary>CTor</summary>
        /// <param name="device">Device.</param>
        public TransmitHpgMenuDataJobClass(DeviceClass device, int entryId, MenuItemClass item)
            : base(device) 
        {
            this.item = item;
            this.entryId = entryId;
        }

        /// <summary>Text vom Gerät zurückgegebenes Paramter</summary>
        public int ResponseTextId {get; private set;}

        /// <summary>
        /// HPG - Wert an das Gerät übertragen.
        /// </summary>
        /// <param name="connection"></param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.WritingData;
            progressValue = 0f;

            connection.Prepare(this.device, MessageNumberEnum.HpgChangeValue);
            // Only the low 8 bits of the entry id are sent, followed by the item's value.
            connection.Writer.WriteByte((byte)entryId);
            item.WriteValueToBuffer(connection.Writer);
            connection.Transfer(1);
            // The one-byte reply (0 to 255) is stored as it is and is not checked here.
            ResponseTextId = connection.Reader.ReadByte();

            progressValue = 1;
            progressText = Texts.FinishedWritingData;
        }
    }
}

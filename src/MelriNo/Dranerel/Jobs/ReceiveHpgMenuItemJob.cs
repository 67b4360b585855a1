using MelriNo.Dranerel.Connection;
using MelriNo.Io;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Hpg;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job, der den Wert für ein bestimmtes Menu Item vom Gerät abholt.
    /// </summary>
    public class ReceiveHpgMenuItemJobClass : JobClass
    {
        private MenuEntryClass entry;

        /// <summary>CTor</summary>
        /// <param name="device">Gerät</param>
        /// <param name="entry">Menu Entry für das Item, dass abgeholt werden soll</param>
        public ReceiveHpgMenuItemJobClass(DeviceClass device, MenuEntryClass entry) 
            : base(device) 
        {
            this.entry = entry;
        }

        /// <summary>
        /// Entry Eigenschaft.
        /// </summary>
        public MenuEntryClass Entry { get { return entry; } }

        /// <summary>
        /// Hole den Wert eines MenuItems vom Gerät.
        /// </summary>
        /// <param name="connection">Bp-Connection</param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressText = Texts.ReadingMenuItems;
            progressValue = 0f;

            connection.Prepare(this.device, MessageNumberEnum.HpgMenuItem);
            // Only the low 8 bits of the entry id are sent.
            connection.Writer.WriteByte((byte)entry.EntryId);
            connection.Transfer(2);

            // Only the low five bits of the first byte carry the type, e.g. 0x23 gives 3. On a
            // mismatch the item is left unread and unchanged.
            if ((connection.Reader.ReadByte() & 0x1f) != entry.Item.TypeId)
            {
                throw new UserException(Texts.ReadingMenuItemsError);
            }

            entry.Item.ReadFromBuffer(connection.Reader);

            progressValue = 1;
            progressText = Texts.FinishedReadingMenuItmens;
        }
    }
}

/*
 * Requests information about one table by index and hands the 16-byte reply to the table manager,
 * tagged with that index.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveTableInformationsJobClass : JobClass
    {
        private byte tableIndex;
        
        public ReceiveTableInformationsJobClass(
            DeviceClass device,
            byte tableIndex) :
            base(device)
        {
            this.tableIndex = tableIndex;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.ReadingTableInformation;
            connection.Prepare(device, MessageNumberEnum.InternalTableInfos);
            // The single byte written here selects the table.
            connection.Writer.WriteByte(tableIndex);
            connection.Transfer(16);
            // The index is passed again so the manager can file the parsed information under the
            // same table.
            device.TableManager.ReadTableInformationFromBuffer(connection.Reader, tableIndex);
            progressValue = 1;
            progressText = Texts.FinishedReadingTableInformation;
        }
    }
}

/*
 * Reads one device table in two steps on the same connection: table information for the given
 * index, then the table data.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveCompleteTableJobClass : MultiJobClass
    {
        private byte tableIndex;
        
        public ReceiveCompleteTableJobClass(
            DeviceClass device,
            byte tableIndex) :
            base(device)
        {
            this.tableIndex = tableIndex;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            // Receive Informations
            embeddedJob = new ReceiveTableInformationsJobClass(device, tableIndex);
            // The data job takes no table index and sizes its transfer from
            // device.TableManager.RowDataSize, so it depends on the state the information job
            // leaves in the table manager.
            embeddedJob.ExecuteEmbeddedBp(connection);
            // Receive Data
            embeddedJob = new ReceiveTableDataJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
        }
    }
}

/*
 * Receives the device's table data as one multipacket sized by the table manager and lets the
 * manager parse it.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveTableDataJobClass : JobClass
    {
        public ReceiveTableDataJobClass(
            DeviceClass device) :
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.ReadingTableData;
            connection.Prepare(device, MessageNumberEnum.InternalTableToMaster);
            // The row data size from the table manager sets how many bytes the multipacket receive
            // expects.
            int size = device.TableManager.RowDataSize;
            connection.ReceiveMultipacket(size);
            device.TableManager.ReadDataFromBuffer(connection.Reader);
            progressValue = 1;
            progressText = Texts.FinishedReadingTableData;
        }
    }
}

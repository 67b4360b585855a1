/*
 * Serializes the table manager's data into the connection buffer and sends it as a multipacket; no
 * status byte is read afterwards.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class TransmitTableDataJobClass : JobClass
    {
        public TransmitTableDataJobClass(
            DeviceClass device) :
            base(device)
        {
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            progressText = Texts.ReadingTableData;
            connection.Prepare(device, MessageNumberEnum.InternalTableToSlave);
            // The payload is whatever table data the table manager currently holds.
            device.TableManager.WriteDataToBuffer(connection.Writer);
            connection.TransmitMultipacket();
            progressValue = 1;
            progressText = Texts.FinishedReadingTableData;
        }
    }
}

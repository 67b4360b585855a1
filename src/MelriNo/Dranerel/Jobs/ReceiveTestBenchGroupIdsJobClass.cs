using System.Collections.Generic;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Connection;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job der die GroupIds zum Konfigurieren der Anlage abholt.
    /// </summary>
    public class ReceiveTestBenchGroupIdsJobClass : JobClass
    {
        private System.Collections.Generic.List<int> configGroupIds;

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="device"></param>
        public ReceiveTestBenchGroupIdsJobClass(DeviceClass device)
            : base(device) 
        {
            // 5 is only the initial capacity, not a limit.
            configGroupIds = new System.Collections.Generic.List<int>(5);
        }

        /// <summary>
        /// Gibt die GroupIds der Konfigurations Sektionen als readonly Liste zurück.
        /// </summary>
        /// <returns></returns>
        public IList<int> GetConfigGroupIds()
        {
            // The read-only wrapper is a view of the list, so it shows ids added by later runs.
            return configGroupIds.AsReadOnly();
        }

        /// <summary>
        /// GroupIds des IO-Sektionen-Gruppe.
        /// </summary>
        public int IoGroupId { get; private set; }

        /// <summary>
        /// Holt die GroupIds für die Testdaten und Konfiguration vom Gerät ab.
        /// </summary>
        /// <param name="connection"></param>
        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0f;
            progressText = Texts.ReadingTestBenchGroupIds;

            connection.Prepare(this.device, MessageNumberEnum.IoGroupIds);
            connection.Transfer(2);

            // The first 16-bit value is the IO group. All further values are configuration group
            // ids.
            IoGroupId = connection.Reader.ReadUInt16();

            // Reads as long as a full 16-bit value remains, so an odd trailing byte is ignored.
            // E.g. 7 bytes give the IO id, two config ids, and one leftover byte.
            while (connection.Reader.UnreadBytes >= 2)
            {
                int newGroup = connection.Reader.ReadUInt16();
                configGroupIds.Add(newGroup);
            }

            progressValue = 1f;
            progressText = Texts.FinishedReadingTestBenchGroupIds;
        }


        #region private Methoden

        private ResultClass GetResponseResult(byte response)
        {
            if (response == 1)
            {
                return new ResultClass(Texts.TestStateError);
            }
            else if (response == 2)
            {
                return new ResultClass(Texts.ErrorInvalidDataSize);
            }
            else
            {
                return new ResultClass(Texts.ErrorDeviceSendUnknownErrorCode + " " + response.Format() + ".");
            }
        }

        #endregion

    }
}

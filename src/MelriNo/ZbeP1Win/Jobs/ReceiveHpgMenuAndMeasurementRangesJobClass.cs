/*
 * Runs the measurement range job and then the menu job on the same connection, in that order,
 * keeping each in embeddedJob while it runs.
 */
using MelriNo.Dranerel.Jobs;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel;

namespace MelriNo.ZbeP1Win.Jobs
{
    /// <summary>Empfängt Daten zur Ansteuerung des Menüs eines HPG.</summary>
    public class ReceiveHpgMenuAndMeasurementRangesJobClass : MultiJobClass
    {
        public ReceiveHpgMenuAndMeasurementRangesJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            embeddedJob = new ReceiveHpgMeasurementRangesJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);

            embeddedJob = new ReceiveHpgMenuJobClass(device);
            embeddedJob.ExecuteEmbeddedBp(connection);
        }
    }
}

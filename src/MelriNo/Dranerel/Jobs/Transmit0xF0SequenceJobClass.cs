/*
 * Passes a stored count and delay to the connection's 0xF0 sequence transmission; progress fields
 * are not touched.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
    public class Transmit0xF0SequenceJobClass : JobClass
    {
        private int count;

        private int delay;

        public Transmit0xF0SequenceJobClass(
            DeviceClass device,
            int count,
            int delay) :
            base(device)
        {
            this.count = count;
            this.delay = delay;
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            // Both values are given unchanged; the firmware update job uses 30 and 50.
            connection.Transmit0xF0Sequence(count, delay);
        }
    }
}

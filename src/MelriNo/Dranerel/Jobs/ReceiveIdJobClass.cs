/*
 * Reads the device id with one DeviceId request and a 16-byte reply, and parses it into an
 * IdClass. device.Id is cleared first and set only after a successful parse. A failed read or
 * parse therefore leaves it null and throws, with the parse result wrapped in a UserException.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
    public class ReceiveIdJobClass : JobClass
    {
        public ReceiveIdJobClass(DeviceClass device)
            : base(device)
        {
        }

        public override void ExecuteEmbeddedBp(BpConnectionClass connection)
        {
            progressValue = 0.0F;
            progressText = Texts.ReadingId;

            device.Id = null;

            connection.Prepare(device, MessageNumberEnum.DeviceId);
            connection.Transfer(16);
            var id = new IdClass();
            string str = connection.Reader.ReadString(StringStreamingEnum.Guess, 16);
            var result = id.Parse(str);
            if (!result)
            {
                throw new UserException(result);
            }

            progressValue = 1.0F;
            progressText = Texts.FinishedReadingId;

            device.Id = id;
        }
    }

}

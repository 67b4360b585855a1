/*
 * Asks the connection to send its escape sequence; nothing else is sent and progress is not
 * updated.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
	public class TransmitEscSequenceJobClass : JobClass
	{
	    public TransmitEscSequenceJobClass(
            DeviceClass device) :
            base(device)
		{
		}

	    public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
	    {
            connection.TransmitEscSequence();
        }
	}
}

/*
 * Sends the header of one parameter set in a single message and expects no reply data.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Writes the header of a parameter set into an HPG 3000.
	/// </summary>
	public class TransmitHpgParasetInformationsJobClass : JobClass
	{
		private HpgParasetClass hpgParaset;

		public TransmitHpgParasetInformationsJobClass(DeviceClass device, HpgParasetClass hpgParaset) : base(device)
		{
			this.hpgParaset = hpgParaset;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.ThpiStartProgress;
			progressValue = 0;

			connection.Prepare(device, MessageNumberEnum.HpgParasetInformationsToSlave);
			connection.Writer.WriteByte(hpgParaset.ParasetNumber);
			// The payload is the set number, then the used flag, material number, group number and
			// one byte per section id.
			hpgParaset.WriteToBuffer(connection.Writer);
			connection.Transfer(0);

			progressValue = 1;
			progressText = Texts.ThpiFinishProgress;
		}
	}
}

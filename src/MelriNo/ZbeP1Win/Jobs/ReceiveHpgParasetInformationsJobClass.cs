/*
 * Requests the header of one parameter set, selected by its number, and parses the reply into the
 * same HpgParasetClass.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Jobs;

namespace MelriNo.ZbeP1Win.Jobs
{
	/// <summary>
	/// Reads the header of a parameter set of an HPG 3000.
	/// </summary>
	public class ReceiveHpgParasetInformationsJobClass : JobClass
	{
		private HpgParasetClass hpgParaset;

		public ReceiveHpgParasetInformationsJobClass(DeviceClass device, HpgParasetClass hpgParaset) : base(device)
		{
			this.hpgParaset = hpgParaset;
		}

		public override void ExecuteEmbeddedBp(BpConnectionClass connection)
		{
			progressText = Texts.RhpiStartProgress;
			progressValue = 0;

			connection.Prepare(device, MessageNumberEnum.HpgParasetInformationsToMaster);
			// The set number is the request's only payload.
			connection.Writer.WriteByte(hpgParaset.ParasetNumber);
			connection.Transfer(7);
			// Section ids are read until the reply is exhausted, so their count comes from the
			// reply's length.
			hpgParaset.ReadFromBuffer(connection.Reader);

			progressValue = 1;
			progressText = Texts.RhpiFinishProgress;
		}
	}
}

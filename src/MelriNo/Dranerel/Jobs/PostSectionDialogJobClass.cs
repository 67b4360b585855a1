using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to send, retrieve section commands.
  /// </summary>
  public class PostSectionDialogJobClass : MultiJobClass
  {
     private int currentSectionId;
     private int nextSectionId;

     /// <summary>
     ///   Creates a new instance of <see cref="PostSectionDialogJobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     /// <param name="currentSectionId">Id of the current section</param>
     /// <param name="nextSectionId">Id of the section to retrieve</param>
     public PostSectionDialogJobClass(DeviceClass device, int currentSectionId, int nextSectionId)
       : base(device)
     {
       this.currentSectionId = currentSectionId;
       this.nextSectionId = nextSectionId;
     }
     
    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      //transmit current section data
      this.embeddedJob = new TransmitSectionDataJobClass(device, this.currentSectionId);
      // Current section data is sent before the next section is requested. If sending throws, the
      // next section is not retrieved.
      this.embeddedJob.ExecuteEmbeddedBp(connection);

      //retrieve new section
      this.embeddedJob = new ReceiveSectionJobClass(device, this.nextSectionId);
      // The next section is fetched over the same connection right after the transmit completes.
      this.embeddedJob.ExecuteEmbeddedBp(connection);
    }
  }
}

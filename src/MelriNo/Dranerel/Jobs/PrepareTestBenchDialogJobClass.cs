using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
   /// <summary>
   ///   Job to receive the testbench group id and the test state from the device, and transmit the device test state
   ///   if it is not set.
   /// </summary>
   public class PrepareTestBenchDialogJobClass : MultiJobClass
   {
      /// <summary>
      ///   Gets the replacement id of the io section
      /// </summary>
      public int IoGroupId { get; private set; }

      /// <summary>
      ///   Gets a value indicating whether a new test state was set
      /// </summary>
      public bool TestStateWasSet { get; private set; }

      /// <summary>
      ///   Creates a new instance of <see cref="PrepareTestBenchDialogJobClass"/>.
      /// </summary>
      /// <param name="device">The device</param>
      public PrepareTestBenchDialogJobClass(DeviceClass device)
         : base(device)
      {
         
      }

      /// <inheritdoc />
      public override void ExecuteEmbeddedBp(BpConnectionClass connection)
      {
         //receive tb group id
         this.embeddedJob = new ReceiveTestBenchGroupIdsJobClass(device);
         this.embeddedJob.ExecuteEmbeddedBp(connection);
         // The cast holds because embeddedJob was just set to this type. The id must be read
         // before embeddedJob is reassigned.
         IoGroupId = ((ReceiveTestBenchGroupIdsJobClass)this.embeddedJob).IoGroupId;

         //receive state
         this.embeddedJob = new ReceiveTestStateJobClass(device);
         this.embeddedJob.ExecuteEmbeddedBp(connection);
         // This holds the state received from the device. It is not updated after the transmit
         // below, so false means this job sent the state itself.
         TestStateWasSet = ((ReceiveTestStateJobClass)this.embeddedJob).TestState;

         //if test state is not set transmit test state
         if (!TestStateWasSet)
         {
            // The state is sent as true, and only when the device reported it as unset.
            this.embeddedJob = new TransmitTestStateJobClass(device, true);
            this.embeddedJob.ExecuteEmbeddedBp(connection);
         }
      }
   }
}

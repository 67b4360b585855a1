using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to transmit the io options of the device's test bench
  /// </summary>
  public class TransmitTestBenchOptionsJobClass : JobClass
  {
     /// <summary>
     ///   Creates a new instance of <see cref="TransmitTestBenchOptionsJobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     public TransmitTestBenchOptionsJobClass(DeviceClass device)
       : base(device)
     {
     }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      this.progressValue = 0.0f;

      //if there are valid options to transmit
      if (this.device.TestBenchManager.HasOptionsData())
      {
        // With no options data nothing is sent, and the job only sets its final progress.
        this.progressText = Texts.WritingIoOptionData;

        //prepare and transfer transmit request
        connection.Prepare(device, MessageNumberEnum.IoOptions);
        // Options are written after Prepare and before Transfer. A one-byte status is read back.
        device.TestBenchManager.WriteOptionsDataToBuffer(connection.Writer);
        connection.Transfer(1);

        //check the device's response
        HandleResponse(connection.Reader.ReadByte());

      }

      //set the final progress values
      this.progressValue = 1.0f;
      this.progressText = Texts.TransmitedTestBenchOptions;
    }

    //handles the response given by the device
    private void HandleResponse(byte response)
    {
      //error values see definition of the device
      if (response == 1) throw new UserException(Texts.TestStateError);
      // Code 0 means success. Codes 1 and 2 get specific messages.
      if (response == 2) throw new UserException(Texts.ErrorInvalidDataSize);
      // This catch-all must stay after the specific codes. Any other non-zero code is reported
      // with its value.
      if (response > 0) throw new UserException(Texts.ErrorDeviceSendUnknownErrorCode + response.Format() + ".");
    }
  }
}

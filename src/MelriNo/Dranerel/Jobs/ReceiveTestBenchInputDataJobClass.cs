using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to receive the io input data of the device's test bench
  /// </summary>
  public class ReceiveTestBenchInputDataJobClass : JobClass
  {
     /// <summary>
     ///   Creates a new instance of <see cref="ReceiveTestBenchInputDataJobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     public ReceiveTestBenchInputDataJobClass(DeviceClass device)
       : base(device)
     {
     }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      // progressText is only changed when a request is made. With no input data, the previous text
      // stays until the final update.
      this.progressValue = 0.0f;

      //if there is a valid input data size
      if (device.TestBenchManager.GetInputDataSize() > 0)
      {
        this.progressText = Texts.ReadingInputData;

        //prepare and transfer request
        connection.Prepare(device, MessageNumberEnum.IoInput);
        // The expected response length is the input data size, and the same size governs how much
        // is parsed from the reader.
        connection.Transfer(device.TestBenchManager.GetInputDataSize());

        //read input data
        device.TestBenchManager.ReadInputDataFromBuffer(connection.Reader);
      }

      //set the final progress values
      this.progressValue = 1.0f;
      this.progressText = Texts.ReceivedTestBenchInputData;
    }

    //handles the response given by the device
    private void HandleResponse(byte response)
    {
      //error values see definition of the device
      if (response == 1) throw new UserException(Texts.TestStateError);
      if (response == 2) throw new UserException(Texts.ErrorInvalidDataSize);
      if (response > 0) throw new UserException(Texts.ErrorDeviceSendUnknownErrorCode + response.Format() + ".");
    }
  }
}

using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to retrieve internal values information, internal parameters information and internal state information from 
  ///   the device.
  /// </summary>
  public class InitializeInternalValuesJobClass : MultiJobClass
  {
    private InternalValuesClass internalValues;

    /// <summary>
    ///   Creates a new instance of <see cref="InitializeInternalValuesJobClass"/>.
    /// </summary>
    /// <param name="device">The device</param>
    /// <param name="internalValues">The internal values</param>
    public InitializeInternalValuesJobClass(DeviceClass device, InternalValuesClass internalValues)
      : base(device)
    {
      // All four steps fill this same instance over one connection.
      this.internalValues = internalValues;
    }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      //internal read value information
      this.embeddedJob = new ReceiveInternalReadValuesInformationJobClass(device, this.internalValues);
      // The information jobs run before the value jobs. An exception from any step stops the ones
      // after it.
      this.embeddedJob.ExecuteEmbeddedBp(connection);

      //internal write value information
      this.embeddedJob = new ReceiveInternalWriteValuesInformationJobClass(device, this.internalValues);
      this.embeddedJob.ExecuteEmbeddedBp(connection);

      //internal read values
      this.embeddedJob = new ReceiveInternalReadValuesJobClass(device, this.internalValues);
      this.embeddedJob.ExecuteEmbeddedBp(connection);

      //internal write values
      this.embeddedJob = new ReceiveInternalWriteValuesJobClass(device, this.internalValues);
      // embeddedJob is replaced at each step, so afterwards it refers only to this last job.
      this.embeddedJob.ExecuteEmbeddedBp(connection);
    }
  }
}

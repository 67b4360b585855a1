using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to retrieve internal device identification, device identification, device information, device state and
  ///   device text support from the device.
  /// </summary>
  public class InitializeJobClass : MultiJobClass
  {
    /// <summary>
    /// This is false when the one-argument constructor is used.
    /// </summary>
    private bool receiveInternalDeviceId;

    /// <summary>
    ///   Creates a new instance of <see cref="InitializeJobClass"/>.
    /// </summary> 
    /// <param name="device">The device</param>
    public InitializeJobClass(DeviceClass device)
      : this(device, false)
    {
    }

    /// <summary>
    ///   Creates a new instance of <see cref="InitializeJobClass"/>.
    /// </summary> 
    /// <param name="device">The device</param>
    /// <param name="receiveInternalDeviceId">Whether the internal device id is retrieved as well</param>
    public InitializeJobClass(DeviceClass device, bool receiveInternalDeviceId)
      : base(device)
    {
      this.receiveInternalDeviceId = receiveInternalDeviceId;
    }

    //initializes the value of text support
    private void InitializeText(BpConnectionClass connection)
    {
      // Progress restarts at 0 for this sub-step, whatever the previous embedded job left.
      this.progressValue = 0.0f;
      this.progressText = Texts.IjReadingTextSupport;

      //prepare and transfer read request
      connection.Prepare(this.device, MessageNumberEnum.Text);
      connection.Writer.WriteUInt16(1); //language count
      connection.Writer.WriteByte(0); //language
      connection.Transfer(1); //response

      //initialize language
      try
      {
        // Any failure while reading or parsing the language string is reported as unexpected data,
        // with the original exception kept as the inner exception.
        var languageString = connection.Reader.ReadString(StringStreamingEnum.Compressed);
              
        this.device.TextManager.ParseLanguageString(languageString);
      }
      catch (Exception e)
      {
        throw new UserException(Texts.IjUnexpectedDataError, e);
      }

      this.progressValue = 1.0f;
      this.progressText = Texts.IjFinished;
    }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      //device id
      this.embeddedJob = new ReceiveIdJobClass(device);
      this.embeddedJob.ExecuteEmbeddedBp(connection);

      // The internal id is only requested when the job was constructed with true.
      if (this.receiveInternalDeviceId)
      {
        // device interna id
        this.embeddedJob = new ReceiveInternalIdJobClass(device);
        this.embeddedJob.ExecuteEmbeddedBp(connection);
      }

      //device information
      this.embeddedJob = new ReceiveInformationJobClass(device);
      try
      {
        // Any exception from the information request is treated as the device lacking it.
        // SensorInfo is then cleared and initialization carries on.
        this.embeddedJob.ExecuteEmbeddedBp(connection);
      }
      catch (Exception) //devices which does not support sensor information protocol (e.g. early btm versions)
      {
        device.SensorInfo = null;
      }

      //texts
      if (device.HasFeatures(FeaturesEnum.Texts))
      {
        // Text support is only requested when the device reports the Texts feature.
        this.InitializeText(connection);
      }

      //device state
      this.embeddedJob = new ReceiveStateJobClass(device);
      // The device state is always read last, after the optional steps.
      this.embeddedJob.ExecuteEmbeddedBp(connection);
    }
  }
}

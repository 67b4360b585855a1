using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to obtain the CRC16 from the device.
  /// </summary>
  public class ReceiveCrc16JobClass : JobClass
  {
     /// <summary>
     ///   Gets the CRC16
     /// </summary>
     public UInt16 Crc16 { get; private set; }

     /// <summary>
     ///   Creates a new instance of <see cref="ReceiveCrc16JobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     public ReceiveCrc16JobClass(DeviceClass device)
       : base(device)
     {
     }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      //set progress values
      this.progressValue = 0.0f;
      this.progressText = Texts.ObtainingPortCountForPassThoughMode;

      //prepare and transfer read request for the CRC16
      connection.Prepare(this.device, MessageNumberEnum.DeviceId);
      // The CRC16 is requested through the DeviceId message with this single argument byte.
      connection.Writer.WriteByte(99);
      connection.Transfer(2);

      // Exactly two bytes are required. A shorter or longer response is rejected before any value
      // is read.
      if (connection.Reader.UnreadBytes != 2)
      {
         throw new UserException(Texts.NoCrc16Received);
      }

      //read the CRC16
      Crc16 = connection.Reader.ReadUInt16();


      //set progress values
      this.progressValue = 1.0f;
      this.progressText = Texts.PortCountForPassThoughModeObtained;
   }
  }
}

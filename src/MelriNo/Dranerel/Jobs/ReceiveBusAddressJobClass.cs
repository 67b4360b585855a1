using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to obtain the BUS address from the device.
  /// </summary>
  public class ReceiveBusAddressJobClass : JobClass
  {
     /// <summary>
     ///   Gets the bus address
     /// </summary>
     public char BusAddress { get; private set; }

     /// <summary>
     ///   Creates a new instance of <see cref="ReceiveBusAddressJobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     public ReceiveBusAddressJobClass(DeviceClass device)
       : base(device)
     {
     }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      //set progress values
      this.progressValue = 0.0f;
      this.progressText = Texts.ObtainingBusAddress;

      //prepare and transfer read request
      connection.Prepare(this.device, MessageNumberEnum.Busaddress);
      // The request has no payload. One byte is read back as the address.
      connection.Transfer(1);

      //read bus address
      BusAddress = Convert.ToChar(connection.Reader.ReadByte());

      //set progress values
      this.progressValue = 1.0f;
      // Convert.ToChar maps the byte to the char with the same code, 0 to 255, and never throws
      // for a byte.
      this.progressText = Texts.BusAddressObtained;
    }
  }
}

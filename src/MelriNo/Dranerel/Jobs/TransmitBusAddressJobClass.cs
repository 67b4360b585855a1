using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to set the BUS address of the device; the device answers with its new address.
  /// </summary>
  public class TransmitBusAddressJobClass : JobClass
  {
    private char address;

    /// <summary>
    ///   Creates a new instance of <see cref="TransmitBusAddressJobClass"/>.
    /// </summary>
    /// <param name="device">The device</param>
    /// <param name="address">The new bus address</param>
    public TransmitBusAddressJobClass(DeviceClass device, char address)
      : base(device)
    {
      this.address = address;
    }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      this.progressValue = 0.0f;
      this.progressText = Texts.TransmittingBusAddress;

      connection.Prepare(this.device, MessageNumberEnum.Busaddress);
      // The char is sent as its low byte, so only addresses up to U+00FF can match the echo.
      // Higher ones lose their upper byte and fail the check.
      connection.Writer.WriteByte((byte)this.address);
      connection.Transfer(1);
      // The device echoes the address it took, and any other value counts as not applied.
      if (Convert.ToChar(connection.Reader.ReadByte()) != this.address)
      {
        throw new UserException(Texts.BusAddressError);
      }

      this.progressValue = 1.0f;
      this.progressText = Texts.BusAddressTransmitted;
    }
  }
}

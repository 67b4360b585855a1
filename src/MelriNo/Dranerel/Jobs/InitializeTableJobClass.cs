using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;

namespace MelriNo.Dranerel.Jobs
{
  /// <summary>
  ///   Job to retrieve internal table information from the device.
  /// </summary>
  public class InitializeTableJobClass : JobClass
  {

     /// <summary>
     ///   Creates a new instance of <see cref="InitializeTableJobClass"/>.
     /// </summary>
     /// <param name="device">The device</param>
     public InitializeTableJobClass(DeviceClass device)
       : base(device)
     {
     }

    /// <inheritdoc />
    public override void ExecuteEmbeddedBp(BpConnectionClass connection)
    {
      this.progressValue = 0.0f;
      this.progressText = Texts.ItjReadingTableInformation;

      //prepare transfer request
      connection.Prepare(device, MessageNumberEnum.InternalTableInfos);
      // The request carries no payload.
      connection.Transfer(0); //tables response

      //initialize table manager
      device.TableManager = new TableManagerClass();
      // The new manager is assigned to the device before it is filled. If parsing throws, the
      // device keeps this partly filled instance, not the previous one.
      device.TableManager.InitFromBuffer(connection.Reader);

      this.progressValue = 1.0f;
      this.progressText = Texts.ItjFinished;
    }
  }
}

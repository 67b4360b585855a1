using System;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;

namespace MelriNo.Dranerel.Jobs
{
   /// <summary>
   ///   Job to retrieve device information and the number of pass through ports from the device.
   /// </summary>
   public class InitializePassThroughJobClass : MultiJobClass
   {
      /// <summary>
      ///   Gets the number of pass through ports
      /// </summary>
      public byte PortCount { get; private set; }

      /// <summary>
      ///   Creates a new instance of <see cref="InitializePassThroughJobClass"/>.
      /// </summary> 
      /// <param name="device">The device</param>
      public InitializePassThroughJobClass(DeviceClass device)
         : base(device)
      {
      }

      /// <inheritdoc />
      public override void ExecuteEmbeddedBp(BpConnectionClass connection)
      {
         //device information
         this.embeddedJob = new ReceiveInformationJobClass(device);
         try
         {
            // Device information is read first, because the class and feature check below depends
            // on it.
            this.embeddedJob.ExecuteEmbeddedBp(connection);

            // if it is a ble device with passthrough mode, receive passthrough port count, otherwise set to zero
            if (device.ClassNumber == 2 && (device.Features & FeaturesEnum.PassThroughMode) != 0)
            {
               // The port count is requested only from class 2 devices that report
               // PassThroughMode.
               this.embeddedJob = new ReceivePassThroughModePortCountJobClass (device);
               this.embeddedJob.ExecuteEmbeddedBp (connection);

               ReceivePassThroughModePortCountJobClass job = this.embeddedJob as ReceivePassThroughModePortCountJobClass;
               this.PortCount = job.PortCount;
            }
            else
            {
               this.PortCount = 0;
            }

         }
         catch (Exception) //devices which does not support sensor information protocol (e.g. early btm versions)
         {
            // Any failure, including one in the port count request, leaves SensorInfo null.
            // PortCount then keeps whatever value it had before.
            device.SensorInfo = null;
         }
      }
   }
}

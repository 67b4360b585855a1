using System.Collections.Generic;
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Io;

namespace MelriNo.Dranerel.Jobs
{
   /// <summary>
   ///   Job to delete files from the device
   /// </summary>
   public class DeleteFilesJobClass : JobClass
   {
      /// <summary>
      /// Entries are processed in list order, and each one is identified to the device by its Tag.
      /// </summary>
      private IList<FileEntryClass> deleteList;
      /// <summary>
      /// A list entry is removed from here only after the device confirms that entry's deletion.
      /// </summary>
      private IList<FileEntryClass> directory;

      /// <summary>
      ///   Creates a new instance of <see cref="DeleteFilesJobClass"/>
      /// </summary>
      /// <param name="device">The device</param>
      /// <param name="deleteList">List of files to delete</param>
      /// <param name="directory">The device filesystem directory</param>
      public DeleteFilesJobClass(DeviceClass device, IList<FileEntryClass> deleteList, IList<FileEntryClass> directory)
         : base(device)
      {
         this.deleteList = deleteList;
         this.directory = directory;
      }

      /// <inheritdoc />
      public override void ExecuteEmbeddedBp(BpConnectionClass connection)
      {
         this.progressValue = 0.0f;
         this.progressText = Texts.DeletingFiles;

         //loop over all files to delete
         var count = this.deleteList.Count;
         // The first failure ends the loop, so later files are never attempted. With an empty list
         // nothing is sent and progress goes straight to 1.
         for (var n = 0; n < count; n++)
         {
            //read tag
            var tag = (short) this.deleteList[n].Tag;

            //prepare and transfer request
            connection.Prepare(device, MessageNumberEnum.DeleteFile);
            // Tag is cast to short and sent as a 16-bit value.
            connection.Writer.WriteInt16(tag);
            connection.Transfer(1);

            //set progress value
            this.progressValue = (float) (n + 1) / count;

            //get the devices response
            var errorCode = connection.Reader.ReadByte();
            // A non-zero byte means the deletion failed. Progress has already been advanced for
            // this file.
            if (errorCode != 0)
            {
               //deletion of file failed. Throw exception containing file name
               var fileName = this.deleteList[n].Name;
               var fileNumber = this.deleteList[n].Number;

               //Create Exception message are genaric
               string exceptionMessage = string.Format(Texts.DeleteFileErrorWithState, fileName, fileNumber, errorCode);

               // Throwing here skips the Remove below, so the failed entry stays in the directory.
               // Files deleted before it are already gone.
               throw new UserException(exceptionMessage);
            }

            //Remove the file from directory list 
            this.directory.Remove(this.deleteList[n]);
         }

         //set final progress value
         this.progressValue = 1.0f;
         this.progressText = Texts.DeletedFiles;
      }
   }
}

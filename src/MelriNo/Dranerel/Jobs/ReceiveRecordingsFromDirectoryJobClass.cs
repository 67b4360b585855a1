/*
 * Fetches each file listed in the save manager from the device, using a header request followed by
 * a data request, converts it into a RecordingClass, and then either saves it to its target path
 * or keeps it in memory. The openRecordings flag picks between those two outcomes, and it also
 * decides whether target-path conflict handling runs. Progress grows by an even step per file.
 */
using MelriNo.Dranerel.Connection;
using MelriNo.Dranerel.Device;
using MelriNo.Dranerel.Device.Service;
using MelriNo.Io;
using MelriNo.Recording;
using System.Collections.Generic;
using System.IO;

namespace MelriNo.Dranerel.Jobs
{
    /// <summary>
    /// Job zum Einlesen der ausgewählten AmplitudoFiles
    /// </summary>
    public class ReceiveRecordingsFromDirectoryJobClass : MultiJobClass
    {
        /// <summary>
        /// False means recordings are written to files; true means they are collected in recordings
        /// and no file is written.
        /// </summary>
        private bool openRecordings;

        private SaveToFileManagerClass saveToFileManager;

        /// <summary>
        /// Filled only when openRecordings is true; exposed through Recordings as a read-only
        /// wrapper.
        /// </summary>
        private List<RecordingClass> recordings = new List<RecordingClass>();

        public ReceiveRecordingsFromDirectoryJobClass(
            DeviceClass device,
            SaveToFileManagerClass saveToFileManager)
            : base(device)
        {
            // This constructor always saves to files.
            openRecordings = false;
            this.saveToFileManager = saveToFileManager;
        }

        public ReceiveRecordingsFromDirectoryJobClass(
            DeviceClass device,
            SaveToFileManagerClass saveToFileManager,
            bool openRecordings) :
            base(device)
        {
            this.openRecordings = openRecordings;
            this.saveToFileManager = saveToFileManager;
        }

        public bool OpenRecording
        {
            get
            {
                return openRecordings;
            }
        }

        public IList<RecordingClass> Recordings
        {
            get
            {
                return recordings.AsReadOnly();
            }
        }

        public override void ExecuteEmbeddedBp(
            BpConnectionClass connection)
        {
            progressValue = 0;
            // With three entries the step is 0.25, giving 0.25, 0.5 and 0.75 after each file, and
            // the final assignment sets 1. With no entries, the loop is skipped and progress goes
            // straight to 1.
            float progressStep = 1.0F / (saveToFileManager.FileEntries.Count + 1);
            for (int i = 0; i < saveToFileManager.FileEntries.Count; i++)
            {
                // In open mode this temporary path is never used, because only the saving branch
                // reads filePath.
                PathClass filePath = FileUtilities.GetTempPath();
                if (!openRecordings)
                {
                  filePath = saveToFileManager.NewFileNames[i];
                  // On a conflict, Overwrite keeps the planned name, Abort ends the loop without
                  // an exception, and any other choice renames the path to avoid the collision.
                  if (saveToFileManager.NewFileNameHasConflict(i) && saveToFileManager.ResolveConflict != ConflictResolvementEnum.Overwrite)
                  {
                    if (saveToFileManager.ResolveConflict == ConflictResolvementEnum.Abort)
                    {
                      // Files already saved stay on disk, and the job still finishes with progress
                      // 1 and the finished text.
                      break;
                    }
                    else if (saveToFileManager.NewFileNameHasConflict(i))
                    {
                      filePath = FileUtilities.RenameBecauseOfCollision(filePath);
                    }
                  }
                }
                FileEntryClass fileEntry = saveToFileManager.FileEntries[i];
                // The number is zero-padded to five digits, so name "Log" with number 42 gives
                // "Log-00042".
                string completeName = string.Format("{0}-{1:d5}", fileEntry.Name, fileEntry.Number);
                progressText = string.Format(Texts.ReadingFileMask, completeName);
                connection.Prepare(device, MessageNumberEnum.RequestFile);
                connection.Writer.WriteInt16((short)fileEntry.Tag);
                // Part selector 0 requests the header; the same request with 1 follows for the
                // data.
                connection.Writer.WriteInt16(0);
                connection.Transfer(1);
                byte state = connection.Reader.ReadByte();
                // A non-zero status byte aborts the job, with the file name and status in the
                // message.
                if (state != 0)
                {
                    throw new UserException(string.Format(Texts.ReadFileErrorWithState, completeName, state));
                }
                connection.Prepare(device, MessageNumberEnum.FileToMaster);
                // The header is received as 50 bytes; the data length for the second request comes
                // from the parsed header as RecordingDataSize, so the header must be read first.
                connection.ReceiveMultipacket(50);
                DranerelLogClass file = new DranerelLogClass();
                file.StartTime = fileEntry.Timestamp;
                file.Name = fileEntry.Name;
                file.Number = fileEntry.Number;
                // Metadata comes from the directory entry and the device, not from the received
                // header.
                file.SensorId = device.Id.Value;
                ResultClass readResult = file.ReadHeaderFromBuffer(connection.Reader);
                if (!(bool)(readResult))
                {
                    throw new UserException(readResult);
                }
                connection.Prepare(device, MessageNumberEnum.RequestFile);
                connection.Writer.WriteInt16((short)fileEntry.Tag);
                connection.Writer.WriteInt16(1);
                connection.Transfer(1);
                state = connection.Reader.ReadByte();
                if (state != 0)
                {
                    throw new UserException(string.Format(Texts.ReadFileErrorWithState, completeName, state));
                }
                connection.Prepare(device, MessageNumberEnum.FileToMaster);
                connection.ReceiveMultipacket(file.RecordingDataSize);
                readResult = file.ReadDataFromBuffer(connection.Reader);
                if (!(bool)(readResult))
                {
                    throw new UserException(readResult);
                }
                // The device log is converted through a binary stream into a RecordingClass before
                // saving or keeping it.
                Stream binaryStream = new MemoryStream();
                file.SaveToBinaryStream(binaryStream);
                RecordingClass recording = new RecordingClass();
                recording.ImportBinary(binaryStream);
                if (!openRecordings)
                {
                    recording.FilePath = filePath;
                    readResult = recording.SaveToFile();
                    if (!(bool)(readResult))
                    {
                        throw new UserException(readResult);
                    }
                }
                else
                {
                    recordings.Add(recording);
                }
                // A file only counts toward progress once it has been fully received and handled.
                progressValue = progressValue + progressStep;
            }
            progressValue = 1;
            progressText = Texts.FinishedReadingFile;
        }

        public override float ProgressValue
        {
            get
            {
                return progressValue;
            }
        }

        public override string ProgressText
        {
            get
            {
                return progressText;
            }
        }
    }
}

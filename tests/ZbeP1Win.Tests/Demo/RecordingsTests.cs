using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MelriNo.Document.Forms;
using MelriNo.Dranerel.Device.Forms;
using MelriNo.Dranerel.Jobs;
using MelriNo.Io;
using MelriNo.Recording;
using Xunit;
using ZbeP1Win.Tests.App;
using ZbeP1Win.Tests.Forms;
using ZbeP1Win.Tests.Library;

namespace ZbeP1Win.Tests.Demo
{
	/// <summary>
	/// The recordings of the stand-in's DRANEREL device: directory, download into files, delete; and the recording
	/// documents of the service window.
	/// </summary>
	[Collection("Forms")]
	[ClosesWindows]
	public class RecordingsTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid().ToString("N"));

		public RecordingsTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>connects, reads the directory and downloads every recording into the folder</summary>
		private IList<PathClass> Download(DeviceJobCallsTests.Line line)
		{
			line.Run(new InitializeJobClass(line.Device));
			line.Run(new ReceiveRecordingDirectoryJobClass(line.Device));
			// The destination needs its trailing separator. The manager builds the names from the
			// directory entries the previous job stored on the device.
			SaveToFileManagerClass files = new SaveToFileManagerClass { FileEntries = line.Device.RecordingDirectoryEntries, DestinationFolder = folder + Path.DirectorySeparatorChar, Extension = "hrd" };
			// New file names must exist before the receive job, which is handed this manager and
			// writes into those names.
			files.UpdateNewFileNames();
			line.Run(new ReceiveRecordingsFromDirectoryJobClass(line.Device, files));
			return files.NewFileNames;
		}

		[Fact]
		public void RecordingsAreListedDownloadedIntoFilesAndDeleted()
		{
			using (DeviceJobCallsTests.Line line = new DeviceJobCallsTests.Line("dranerel"))
			{
				IList<PathClass> files = Download(line);
				List<FileEntryClass> directory = line.Device.RecordingDirectoryEntries;
				Assert.Equal(new[] { "Pressure-00001.hrd", "Pressure-00002.hrd" }, files.Select(f => Path.GetFileName(f)));
				Assert.Equal(new DateTime(2025, 1, 1, 1, 0, 0), directory[1].Timestamp);
				// the second recording is a minute longer: 60 samples of 2 bytes more
				Assert.Equal(120, new FileInfo(files[1]).Length - new FileInfo(files[0]).Length);
				// The downloaded file must load as a recording, not just exist with the right
				// size.
				Assert.True(new RecordingClass { FilePath = files[1] }.LoadFromFile());

				FileEntryClass[] first = { directory[0] };
				// The job removes the deleted entry from the directory list it is given, as the
				// next assertion shows.
				line.Run(new DeleteFilesJobClass(line.Device, first, directory));
				Assert.Equal(new[] { 2 }, directory.Select(e => e.Number));
				// Deleting the same entry again fails. The expected message is the job's
				// DeleteFileErrorWithState text filled with "Pressure", 1 and 1.
				Assert.Equal(string.Format(DeviceJobCallsTests.Text("MelriNo.Dranerel.Jobs", "DeleteFileErrorWithState"), "Pressure", 1, 1), line.Fail(new DeleteFilesJobClass(line.Device, first, directory)));
				// Reading the directory afresh checks that the device itself no longer lists
				// recording 1, beyond the local list.
				line.Run(new ReceiveRecordingDirectoryJobClass(line.Device));
				Assert.Equal(new[] { 2 }, line.Device.RecordingDirectoryEntries.Select(e => e.Number));
			}
		}

		[Fact]
		public void ServiceWindowDocumentManagerMakesOpensAndSavesRecordings()
		{
			IList<PathClass> files;
			using (DeviceJobCallsTests.Line line = new DeviceJobCallsTests.Line("dranerel"))
			{
				files = Download(line);
			}
			DemoDialogClass demo = new DemoDialogClass();
			// The document manager is a private field of DemoDialogClass, so reflection is the
			// only way to reach it without showing the window.
			FormsDocumentManagerClass documents = (FormsDocumentManagerClass)typeof(DemoDialogClass).GetField("documentManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(demo);

			Assert.True(documents.New());
			string empty = Path.Combine(folder, "new.hrd");
			// ShownForm.Then registers a handler for the Save dialog that the next call opens, so
			// the file name is chosen without user input.
			ShownForm.Then(save => MainFormDriver.ChooseFile(save, empty, "Save"));
			Assert.True(documents.Save());
			Assert.True(File.Exists(empty));
			// the empty file is no recording: it is opened only if the user keeps it
			MainFormDriver.Then(question => ShownForm.Find<System.Windows.Forms.Button>(question, b => b.Text == "No") != null, question => ShownForm.Click(question, "No"));
			ShownForm.Then(open => MainFormDriver.ChooseFile(open, empty, "Open"));
			// Open reports false because the question about the empty file is answered "No".
			Assert.False(documents.Open());

			ShownForm.Then(open => MainFormDriver.ChooseFile(open, files[0], "Open"));
			Assert.True(documents.Open());
			string copy = Path.Combine(folder, "copy.hrd");
			// Repointing FilePath makes Save write a copy. Equal bytes show that open and save do
			// not change a recording.
			documents.Document.FilePath = copy;
			Assert.True(documents.Save());
			Assert.Equal(File.ReadAllBytes(files[0]), File.ReadAllBytes(copy));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MelriNo.Forms;

namespace ZbeP1Win.Tests.App
{
	/// <summary>
	/// Runs the ZBE P1 stand-in (stubs/zbe-p1/zbe_p1_sim.py) on a pty of its own for one test.
	/// </summary>
	internal sealed class DeviceStandIn : IDisposable
	{
		private readonly Process process;

		public DeviceStandIn(string arguments)
		{
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the output folder until a folder holding stubs/zbe-p1 is found.
			while (!Directory.Exists(Path.Combine(root, "stubs", "zbe-p1")))
			{
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			}
			// Each test gets a pty name of its own from eight characters of a GUID.
			PortName = Path.Combine(Path.GetTempPath(), "ttyZBE-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			process = Process.Start(new ProcessStartInfo("python3", Path.Combine(root, "stubs", "zbe-p1", "zbe_p1_sim.py") + " " + arguments + " --port " + PortName)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			});
			// the stand-in's start takes long on a fresh or busy machine too
			for (DateTime end = DateTime.Now.AddMinutes(2); !File.Exists(PortName) && !process.HasExited && DateTime.Now < end; )
			{
				Thread.Sleep(50);
			}
		}

		public string PortName { get; private set; }

		/// <summary>
		/// Lets the jobs of the open device dialogs end while the device still answers: a job that fails once the stand-in
		/// has gone would be reported by its dialog's progress timer in a later test.
		/// </summary>
		public static void LetJobsEnd()
		{
			IDictionary<string, ManagedDialogClass> dialogs = (IDictionary<string, ManagedDialogClass>)typeof(DialogManager).GetField("dialogs", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			MainFormDriver.Pump(() => dialogs.Values.All(dialog => !Library.DeviceDialogsTests.Progress(dialog).Active));
		}

		public void Dispose()
		{
			// This must run before the kill, while the device still answers.
			LetJobsEnd();
			if (!process.HasExited)
			{
				process.Kill();
			}
			process.WaitForExit();
		}
	}
}

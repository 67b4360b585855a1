using System.Collections.Generic;
using MelriNo.Ports.Ipc;
using Xunit;

namespace ZbeP1Win.Tests.Library
{
	/// <summary>
	/// The pipe service's remote object, called directly: under Mono the IPC channel cannot be registered
	/// securely, as PipeServiceClass and PipePortClass ask (see the README).
	/// </summary>
	public class IpcTests
	{
		[Fact]
		public void RemoteHandsWrittenDataToTheOtherApplicationsOfThePipe()
		{
			RemoteClass remote = new RemoteClass();
			List<string> events = new List<string>();
			remote.Registered += (sender, e) => events.Add("+" + e.ApplicationName);
			remote.Unregistered += (sender, e) => events.Add("-" + e.ApplicationName);
			remote.Register("Sensor", "Bus", 16);
			remote.Register("Tool", "Bus", 16);
			remote.Register("Logger", "Other", 16);

			remote.Write("Tool", "Bus", new byte[] { 1, 2, 3 }, 3);
			byte[] sensor = new byte[3];
			byte[] tool = new byte[3];
			byte[] logger = new byte[3];
			remote.Read("Sensor", "Bus", sensor, 3);
			remote.Read("Tool", "Bus", tool, 3);
			remote.Read("Logger", "Other", logger, 3);
			Assert.Equal(new byte[] { 1, 2, 3 }, sensor);
			Assert.Equal(new byte[3], tool);
			Assert.Equal(new byte[3], logger);

			remote.Unregister("Tool", "Bus");
			remote.Unregister("Sensor", "Bus");
			Assert.Equal(new[] { "Other" }, remote.GetPipeNames());
			Assert.Equal(new[] { "+Sensor", "+Tool", "+Logger", "-Tool", "-Sensor" }, events);
		}
	}
}

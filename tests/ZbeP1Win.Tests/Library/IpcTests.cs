using System;
using MelriNo.Ports.Ipc;
using Xunit;

namespace ZbeP1Win.Tests.Library
{
	public class IpcTests
	{
		/// <summary>
		/// The other end of the pipe, in an application domain of its own.
		/// </summary>
		public class RemoteEnd : MarshalByRefObject
		{
			private PipePortClass port;

			public void Open(string applicationName, string pipeName)
			{
				port = new PipePortClass(applicationName, pipeName);
				port.Open(16);
			}

			public void Write(byte[] data)
			{
				port.Write(data, data.Length);
			}

			public void Close()
			{
				port.Dispose();
			}

			public byte[] Read(int count)
			{
				byte[] data = new byte[count];
				port.Read(data, count);
				return data;
			}
		}

		private static RemoteEnd Start(AppDomain domain, string applicationName)
		{
			RemoteEnd end = (RemoteEnd)domain.CreateInstanceAndUnwrap(typeof(RemoteEnd).Assembly.FullName, typeof(RemoteEnd).FullName);
			end.Open(applicationName, "Bus");
			return end;
		}

		[Fact]
		public void PipePortsOfTwoApplicationsExchangeDataThroughThePipeService()
		{
			PipeServiceClass service = new PipeServiceClass();
			AppDomain sensorDomain = AppDomain.CreateDomain("Sensor", null, AppDomain.CurrentDomain.SetupInformation);
			AppDomain toolDomain = AppDomain.CreateDomain("Tool", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				RemoteEnd sensor = Start(sensorDomain, "Sensor");
				RemoteEnd tool = Start(toolDomain, "Tool");
				Assert.Equal(new[] { "Sensor", "Tool" }, service.GetApplicationNames("Bus"));

				tool.Write(new byte[] { 1, 2, 3 });
				Assert.Equal(new byte[] { 1, 2, 3 }, sensor.Read(3));
				tool.Close();
				Assert.Equal(new[] { "Sensor" }, service.GetApplicationNames("Bus"));
			}
			finally
			{
				AppDomain.Unload(sensorDomain);
				AppDomain.Unload(toolDomain);
			}
		}
	}
}

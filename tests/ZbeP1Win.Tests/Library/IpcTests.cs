/*
 * Runs two pipe ports in separate application domains, each registered under its application name
 * on the pipe "Bus". PipeServiceClass reports which applications are registered, and bytes written
 * at one end are read at the other. Ports the service refuses are then left to the collector, and
 * their finalizing must throw nothing from the clean-up.
 */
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
			/// <summary>
			/// As a MarshalByRefObject, RemoteEnd is called from the test through a proxy, so this
			/// port is created and used inside the other domain.
			/// </summary>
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
				// Fills a buffer of exactly count bytes and returns it across the domain boundary.
				byte[] data = new byte[count];
				port.Read(data, count);
				return data;
			}
		}

		/// <summary>
		/// A port that keeps what its clean-up throws when the collector finalizes it.
		/// </summary>
		private class FinalizedPort : PipePortClass
		{
			public static Exception Thrown;

			public FinalizedPort(string applicationName, string pipeName)
				: base(applicationName, pipeName)
			{
			}

			protected override void CleanUpUnmanagedResources()
			{
				try
				{
					// Any exception from the base clean-up is kept in Thrown instead of leaving
					// the finalizer; the test expects Thrown to stay null.
					base.CleanUpUnmanagedResources();
				}
				catch (Exception exception)
				{
					Thrown = exception;
				}
			}
		}

		private static RemoteEnd Start(AppDomain domain, string applicationName)
		{
			// Creates the RemoteEnd inside the given domain, then opens its port on "Bus" under
			// applicationName.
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
				// Closing the tool's port removes its name from the service.
				Assert.Equal(new[] { "Sensor" }, service.GetApplicationNames("Bus"));

				// a refused port, and one refused beside the service's channel: finalized, they leave alone the channel they did not register
				Exception[] refused = new Exception[2];
				System.Threading.Thread refuse = new System.Threading.Thread(() =>
				{
					refused[0] = Record.Exception(() => new FinalizedPort("", "Line7"));
					refused[1] = Record.Exception(() => new FinalizedPort("Tool", "Line7"));
				});
				refuse.Start();
				refuse.Join();
				// Both constructors threw, so the half-built ports are unreachable. Collecting and
				// waiting for pending finalizers runs their clean-up before Thrown is checked.
				GC.Collect();
				GC.WaitForPendingFinalizers();
				Assert.IsType<ArgumentException>(refused[0]);
				Assert.IsType<System.Runtime.Remoting.RemotingException>(refused[1]);
				Assert.Null(FinalizedPort.Thrown);
			}
			finally
			{
				AppDomain.Unload(sensorDomain);
				AppDomain.Unload(toolDomain);
			}
		}
	}
}

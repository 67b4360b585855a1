using System.ComponentModel;
using System.IO.Ports;
using MelriNo;
using MelriNo.Ports;
using MelriNo.ZbeP1Win;
using Xunit;
using ZbeP1Win.Tests.Forms;

namespace ZbeP1Win.Tests.App
{
	[Collection("Forms")]
	[ClosesWindows]
	public class ConnectionTests
	{
		private static ConnectionHandlerClass Connect(DeviceStandIn standIn, out ResultClass result, bool useZbeP1 = true)
		{
			SupportedDeviceManagerClass supportedDevices = new SupportedDeviceManagerClass();
			Assert.True(supportedDevices.InitFromFiles());
			PortSettingsClass settings = new PortSettingsClass { PortName = standIn.PortName, BaudRate = 38400, Parity = Parity.None, DataBits = 8, StopBits = StopBits.One };
			SerialPortClass port = PortManager.CreatePort<ComPortClass>();
			ConnectionHandlerClass handler = new ConnectionHandlerClass(supportedDevices, port);
			result = handler.Connect(settings, new BackgroundWorker { WorkerReportsProgress = true }, useZbeP1);
			return handler;
		}

		[Theory]
		[InlineData("hpg", ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode, DeviceKindEnum.KnownHpgConfigurableDevice)]
		[InlineData("hpg --device unknown", ConnectionHandlerClass.ConnectionStateEnum.HpgConfigurableDeviceMode, DeviceKindEnum.UnknownHpgConfigurableDevice)]
		[InlineData("eds81x", ConnectionHandlerClass.ConnectionStateEnum.IoLinkOnlyMode, DeviceKindEnum.Eds81xDevice)]
		public void ConnectIdentifiesTheConfigurableSensor(string sensor, ConnectionHandlerClass.ConnectionStateEnum state, DeviceKindEnum kind)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				ResultClass result;
				ConnectionHandlerClass handler = Connect(standIn, out result);
				// Details is the message xUnit shows if the result converts to false.
				Assert.True(result, result.Details);
				Assert.Equal(state, handler.ConnectionState);
				Assert.Equal(kind, handler.ConfigurableDevice.DeviceKind);
				handler.Disconnect();
				// Disconnect must bring the state back to NotConnected from either configurable
				// mode.
				Assert.Equal(ConnectionHandlerClass.ConnectionStateEnum.NotConnected, handler.ConnectionState);
			}
		}

		[Theory]
		[InlineData("hpg3000", true, ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)]
		[InlineData("hpg3000 --passthrough", false, ConnectionHandlerClass.ConnectionStateEnum.HpgDirectMode)]
		[InlineData("eds4000", true, ConnectionHandlerClass.ConnectionStateEnum.I2cMode)]
		public void ConnectReachesTheModeOfTheSensor(string sensor, bool useZbeP1, ConnectionHandlerClass.ConnectionStateEnum state)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				ResultClass result;
				ConnectionHandlerClass handler = Connect(standIn, out result, useZbeP1);
				Assert.True(result, result.Details);
				Assert.Equal(state, handler.ConnectionState);
				handler.Disconnect();
			}
		}

		[Theory]
		[InlineData("none")]
		[InlineData("none --no-adapter")]
		public void ConnectWithoutSensorOrAdapterEndsInAnError(string sensor)
		{
			using (DeviceStandIn standIn = new DeviceStandIn(sensor))
			{
				ResultClass result;
				ConnectionHandlerClass handler = Connect(standIn, out result);
				// Neither "none" row may throw; both must leave the handler in Error with a false
				// result.
				Assert.False(result);
				Assert.Equal(ConnectionHandlerClass.ConnectionStateEnum.Error, handler.ConnectionState);
			}
		}
	}
}

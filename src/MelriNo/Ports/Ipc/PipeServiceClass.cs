/*
 * Hosts the pipe broker. The constructor opens a server IPC channel on the fixed port name
 * ServerName, publishes RemoteClass as a singleton under RemoteName, and keeps a local proxy to
 * it. Through that proxy this process can list pipes and their applications and subscribe to the
 * broker's events. PipePortClass builds the same URL from these two constants to connect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
namespace MelriNo.Ports.Ipc
{

	public class PipeServiceClass
	{
		public const string ServerName = "§HeIpcServer";
		public const string RemoteName = "§HeIpcObject";
		private IChannel channel;
		private RemoteClass remote;
		private string url;
		
		public RemoteClass Remote
		{
			get { return this.remote; }
		}
		
		public string Url
		{
			get { return this.url; }
		}
		
		public IList<string> GetPipeNames()
		{
			return this.remote.GetPipeNames();
		}

		public IList<string> GetApplicationNames(string pipeName)
		{
			return this.remote.GetApplicationNames(pipeName);
		}

		public PipeServiceClass()
		{
			IDictionary properties = GetProperties();
			IClientChannelSinkProvider clientProvider = GetClientProvider();
			IServerChannelSinkProvider serverProvider = GetServerProvider();

			this.channel = new IpcChannel(properties, clientProvider, serverProvider);
			ChannelServices.RegisterChannel(this.channel, this.channel is ISecurableChannel);
			// Singleton mode makes every client, this process's own proxy included, share one
			// RemoteClass and so one set of buffers.
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteClass), RemoteName, WellKnownObjectMode.Singleton);

			this.url = string.Format("ipc://{0}/{1}", ServerName, RemoteName);

			this.remote = Activator.GetObject(typeof(RemoteClass), this.url) as RemoteClass;
		}

		private IDictionary GetProperties()
		{
			Hashtable hash = new System.Collections.Hashtable();
			hash["portName"] = ServerName;

			return hash;
		}

		private IServerChannelSinkProvider GetServerProvider()
		{
			// The Low filter level limits which types the binary formatter will deserialize from
			// clients.
			return new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
		}

		private IClientChannelSinkProvider GetClientProvider()
		{
			return new BinaryClientFormatterSinkProvider();
		}

		public override string ToString()
		{
			return this.url;
		}
	}

}

/*
 * Client end of a named byte pipe shared between processes. Each instance registers its own IPC
 * channel and reaches the RemoteClass singleton published by PipeServiceClass through a remoting
 * proxy. Open registers this application on the pipe with a buffer capacity. Write hands bytes to
 * the other participants, and Read takes bytes from this participant's own buffer. Close or
 * Dispose unregisters, and after Dispose every public method throws ObjectDisposedException.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
namespace MelriNo.Ports.Ipc
{

	public class PipePortClass : IDisposable
	{
		string applicationName;
		string pipeName;
		IChannel channel;
		IRemote remote;
        bool registered;
        bool disposed;

        public PipePortClass(string applicationName, string pipeName)
		{
			if (string.IsNullOrEmpty(applicationName))
			{
				throw new ArgumentException("applicationName");
			}

			if (pipeName == null || pipeName == string.Empty)
			{
				throw new ArgumentException("pipeName");
			}

			this.applicationName = applicationName;
			this.pipeName = pipeName;
			// Each instance in a process needs a distinct applicationName and pipeName pair,
			// because ChannelServices rejects a second channel with the same name.
			IChannel channel = new System.Runtime.Remoting.Channels.Ipc.IpcChannel(applicationName + pipeName);
			ChannelServices.RegisterChannel(channel, channel is ISecurableChannel);
			this.channel = channel;

			string url = string.Format("ipc://{0}/{1}", PipeServiceClass.ServerName, PipeServiceClass.RemoteName);

			// GetObject only builds a proxy, so a missing service first shows up as an exception
			// from Open, Write or Read.
			this.remote = Activator.GetObject(typeof(IRemote), url) as IRemote;
		}

		public string ApplicationName
		{
			get { return this.applicationName; }
		}

		public string PipeName
		{
			get { return this.pipeName; }
		}

		public void Open(int capacity)
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(this.GetType().FullName);
			}

			this.remote.Register(this.applicationName, this.pipeName, capacity);
			// Lets cleanup unregister only a participant that was really registered.
			this.registered = true;
		}

		public void Close()
		{
			if (this.disposed)
			{
				throw new ObjectDisposedException(this.GetType().FullName);
			}

			this.remote.Unregister(this.applicationName, this.pipeName);
			this.registered = false;
		}

        public void Dispose()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            // Cleanup runs before disposed is set, so if it throws, the object is not marked
            // disposed and Dispose can be called again.
            this.CleanUpUnmanagedResources();
            GC.SuppressFinalize(this);
            this.disposed = true;
        }
        
        protected virtual void CleanUpUnmanagedResources()
        {
            if (this.registered)
            {
                this.remote.Unregister(this.applicationName, this.pipeName);
                this.registered = false;
            }

			if (this.channel != null)
			{
				ChannelServices.UnregisterChannel(this.channel);
			}
        }

		public void Write(byte[] data, int count)
		{
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

			this.remote.Write(this.applicationName, this.pipeName, data, count);
		}

		public void Read(byte[] data, int count)
		{
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

			this.remote.Read(this.applicationName, this.pipeName, data, count);
		}

		public override string ToString ()
		{
            return string.Format("P{0}C{1}", applicationName, pipeName);
		}
        
        // finalizer to finalize unmanaged resources if the client forgot to call Dispose
        ~PipePortClass()
        {
            // Exceptions are swallowed because an exception thrown on the finalizer thread would
            // end the process.
            try
            {
                this.CleanUpUnmanagedResources();
            }
            catch (Exception)
            {
            }
        }

	}

}

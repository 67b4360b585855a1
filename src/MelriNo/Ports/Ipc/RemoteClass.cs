/*
 * Holds each pipe as a map from pipe name to participant name to a circular buffer, and serializes
 * all access by locking the outer dictionary. Register adds a buffer, and Write copies a sender's
 * bytes into every other participant's buffer. Read drains the caller's own buffer. Unregister
 * removes the participant and drops the pipe once it is empty. Registered and Unregistered are
 * raised after the lock is released.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MelriNo.Io;
namespace MelriNo.Ports.Ipc
{

	public sealed class RemoteClass : MarshalByRefObject, IRemote
	{

		private Dictionary<string, Dictionary<string, CircularBufferClass>> pipes;

		public event ConnectionEventHandler Registered;

		public event ConnectionEventHandler Unregistered;

		public RemoteClass()
		{
			this.pipes = new Dictionary<string, Dictionary<string, CircularBufferClass>>();
		}

		public override object InitializeLifetimeService()
		{
			// A null lease keeps the singleton alive for the life of the hosting process instead
			// of letting remoting collect it while idle.
			return null;
		}

		public IList<string> GetPipeNames()
		{
			List<string> pipeNames = new List<string>();
			lock (this.pipes)
			{
				if (this.pipes.Count > 0)
				{
					pipeNames.AddRange(this.pipes.Keys);
				}
			}

			return pipeNames;
		}
	
		public IList<string> GetApplicationNames(string pipeName)
		{
			List<string> applicationNames = new List<string>();
			lock (this.pipes)
			{
				if (this.pipes.Count > 0 && this.pipes.ContainsKey(pipeName))
				{
					applicationNames.AddRange(this.pipes[pipeName].Keys);
				}
			}

			return applicationNames;
		}

		public void Register(string applicationName, string pipeName, int capacity)
		{
			lock (this.pipes)
			{
				if (!this.pipes.ContainsKey(pipeName))
				{
					this.pipes[pipeName] = new Dictionary<string, CircularBufferClass>();
				}

				// Dictionary.Add throws ArgumentException when this application is already on this
				// pipe, and the Registered event is then skipped.
				this.pipes[pipeName].Add(applicationName, new CircularBufferClass(capacity));
			}
			this.OnRegistered(new ConnectionEventArgs(pipeName, applicationName));
		}

		private void OnRegistered(ConnectionEventArgs e)
		{
			if (Registered != null) Registered(this, e);
		}

		public void Unregister(string applicationName, string pipeName)
		{
			bool removed = false;
			lock (this.pipes)
			{
				if (this.pipes.ContainsKey(pipeName))
				{
					if (this.pipes[pipeName].Remove(applicationName))
					{
						if (this.pipes[pipeName].Count == 0)
						{
							this.pipes.Remove(pipeName);
						}

						removed = true;
					}
				}
			}

			if (removed)
			{
				// Raised only when a participant was actually removed, so unknown names produce no
				// event.
				this.OnUnregistered(new ConnectionEventArgs(pipeName, applicationName));
			}
		}

		private void OnUnregistered(ConnectionEventArgs e)
		{
			if (Unregistered != null) Unregistered(this, e);
		}

		public void Write(string applicationName, string pipeName, [In] Byte[] data, int count)
		{
			lock (this.pipes)
			{
				if (this.pipes.ContainsKey(pipeName))
				{
					if (this.pipes[pipeName].ContainsKey(applicationName))
					{
						// Example: with A, B and C on one pipe, a write from A lands in B's and
						// C's buffers and never in A's. A sender that is not registered writes
						// nowhere.
						foreach (string receiver in this.pipes[pipeName].Keys)
						{
							if (applicationName != receiver)
							{
								this.pipes[pipeName][receiver].Write(data, count);
							}
						}
					}
				}
			}
		}

		public void Read(string applicationName, string pipeName, [In, Out] Byte[] data, int count)
		{
			lock (this.pipes)
			{
				if (this.pipes.ContainsKey(pipeName))
				{
					if (this.pipes[pipeName].ContainsKey(applicationName))
					{
						// Unknown pipes or participants return without touching data.
						this.pipes[pipeName][applicationName].Read(data, count);
					}
				}
			}
		}
	}

}

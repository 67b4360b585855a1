using System.Runtime.InteropServices;

namespace MelriNo.Ports.Ipc
{
	/// <summary>
	/// The remote object of the pipe service, reached by the pipe ports over the IPC channel.
	/// </summary>
	public interface IRemote
	{
		void Register(string applicationName, string pipeName, int capacity);

		void Unregister(string applicationName, string pipeName);

		void Write(string applicationName, string pipeName, [In] byte[] data, int count);

		/// <summary>
		/// The service fills data; [In, Out] marshals the filled array back to the caller.
		/// </summary>
		void Read(string applicationName, string pipeName, [In, Out] byte[] data, int count);
	}
}

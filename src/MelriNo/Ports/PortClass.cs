/*
 * Base of every port. The public Open, Close, ReOpen, TransmitData and ReceiveData methods track
 * IsOpen and the last settings text, and hand the actual I/O to the Internal hooks each port type
 * overrides. Open must run once before ReOpen, which restarts a closed port without new settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelriNo.Ports
{

	public abstract class PortClass : IDisposable
	{
		AsyncLauncherClass launcher = new AsyncLauncherClass();

		// ReSharper disable once UnusedMember.Global
		public AsyncLauncherClass Launcher
		{
			get { return this.launcher; }
		}

		#region members

		private string settingsString;

		public abstract int ReadWriteTimeout { get; set; }

		#endregion

		#region internals

		protected abstract ResultClass InternalOpen(PortSettingsClass settings);

		protected abstract void InternalClose();

		protected abstract void InternalReOpen();

		protected abstract void InternalTransmitData(byte[] data, int offset, int count);

		protected abstract int InternalReceiveData(byte[] data, int offset, int count);
		#endregion

		internal PortClass()
		{
		}

		public bool IsOpen { get; private set; }

		public ResultClass Open(PortSettingsClass settings)
		{
			if (this.IsOpen)
			{
				// A port that is already open is closed through the hook first, and IsOpen then
				// follows the new result.
				InternalClose();
			}

			// Stored before InternalOpen runs, so ReOpen is permitted even after a failed open.
			settingsString = settings.ToString();
			ResultClass result = InternalOpen(settings);

			// A failed ResultClass leaves IsOpen false, so Close will not call InternalClose.
			this.IsOpen = (bool)result;

			return result;
		}

        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
        public void Close()
		{
			if (this.IsOpen)
			{
				InternalClose();
				this.IsOpen = false;
			}
		}

		public void ReOpen()
		{
			if (settingsString == null)
			{
				throw new InvalidOperationException("Can't reopen port, no settings exists. Use open instead");
			}

			if (!this.IsOpen)
			{
				InternalReOpen();
				this.IsOpen = true;
			}
		}

		#region events

		public event EventHandler DataTransmitted;

		public event EventHandler DataReceived;

		protected virtual void OnDataTransmitted()
		{
			if (DataTransmitted != null) DataTransmitted(this, EventArgs.Empty);
		}

		protected virtual void OnDataReceived()
		{
			if (DataReceived != null) DataReceived(this, EventArgs.Empty);
		}

		#endregion

		public void TransmitData(byte[] data, int offset, int count)
		{
			InternalTransmitData(data, offset, count);
			OnDataTransmitted();
		}

		public void ReceiveData(byte[] data, int offset, int count)
		{
			int restCount = count;
			do
			{
				// Loops until count bytes have arrived. For example, count 10 with a first read of
				// 4 leaves restCount 6, and the next read starts at offset + 4. Only an exception
				// from the hook ends the loop early.
				int res = InternalReceiveData(data, offset + count - restCount, restCount);
				restCount -= res;
			} while (restCount > 0);
			 
			OnDataReceived();
		}

		public virtual void Dispose()
		{
			this.Close();
		}

		public override string ToString()
		{
			if (this.settingsString == null)
			{
				return string.Empty;
			}

			return this.settingsString;
		}

	}

}

using System.IO;

namespace MelriNo.Io {

	#region class BufferClass

	/// <summary>
	/// Class for storing buffers independent of file system.
	/// </summary>
	public class BufferClass {

		#region public fields

		/// <summary>
		/// The stdream that actual stores buffer data
		/// </summary>
		protected MemoryStream stream;
		
		/// <summary>
		/// The object to read buffer from
		/// </summary>
		protected BufferReaderClass reader;

		/// <summary>
		/// The object to write data to buffer
		/// </summary>
		protected BufferWriterClass writer;

		#endregion

		#region public methods

		/// <summary>
		/// Creates a buffer whose size is 0 bytes
		/// </summary>
		public BufferClass() : base() {
			this.stream = new MemoryStream();
			this.reader = new BufferReaderClass(this.stream);
			this.writer = new BufferWriterClass(this.stream);
		}

		/// <summary>
		/// Creates a buffer whithin a specific capacity.
		/// </summary>
		/// <param name="capacity">The positive capacity</param>
		public BufferClass(int capacity) : base() {
			// Preallocates capacity only; the length stays 0.
			this.stream = new MemoryStream(capacity);
			this.reader = new BufferReaderClass(this.stream);
			this.writer = new BufferWriterClass(this.stream);
		}

		/// <summary>
		/// Creates a buffer whose content is the provided data.
		/// </summary>
		/// <param name="data">The data to copy</param>
		public BufferClass(byte[] data) : base() {
			// Copies the given bytes. A null array throws when Length is read.
			this.stream = new MemoryStream();
			this.stream.Write(data, 0, data.Length);
			// Rewinds after the copy so the reader starts at the first byte instead of at the end.
			this.stream.Position = 0L;
			this.reader = new BufferReaderClass(this.stream);
			this.writer = new BufferWriterClass(this.stream);
		}
		
		/// <summary>
		/// Clears all contents
		/// </summary>
		public void Clear() {
			// Drops all contents. The reader and writer keep working on the same stream.
			this.stream.SetLength(0L);
		}

		/// <summary>
		/// Resets the holders position of the current buffer.
		/// </summary>
		public void ResetPosition() {
			this.stream.Position = 0L;
		}

		#endregion

		#region public properties

		/// <summary>
		/// Gets the base stream object.
		/// </summary>
		public MemoryStream Stream {
			get {
				return this.stream;
			}
		}

		/// <summary>
		/// Gets the buffer reader object.
		/// </summary>
		public BufferReaderClass Reader {
			get {
				return this.reader;
			}
		}

		/// <summary>
		/// Gets the buffer writer object.
		/// </summary>
		public BufferWriterClass Writer {
			get {
				return this.writer;
			}
		}

		/// <summary>
		/// Gets the current buffer length.
		/// </summary>
		public int Length {
			get {
				return (int) this.stream.Length;
			}
		}

		/// <summary>
		/// Gets or sets the current buffer position.
		/// </summary>
		public int Position {
			get {
				return (int) this.stream.Position;
			}
			set {
				this.stream.Position = value;
			}
		}

		#endregion
	}

	#endregion

}

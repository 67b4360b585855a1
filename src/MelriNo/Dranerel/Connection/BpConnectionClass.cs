/*
 * Runs a framed request and reply exchange over a serial port, where each frame is Stx, a length
 * byte, the device address, the message number, the data bytes, an inverted checksum and Etx. A
 * caller runs Prepare to pick device, message number and timeout, fills Writer, then calls
 * Transfer for one frame, or TransmitMultipacket and ReceiveMultipacket for data split into
 * offset-tagged packets, and reads the reply from Reader. One 256-byte scratch buffer holds each
 * outgoing and then each incoming frame. Failures are stored in transmitError and receiveError,
 * and HandleErrors turns them into a UserException at the end of each public exchange.
 */
using System;
using System.Threading;
using MelriNo.Collections;
using MelriNo.Dranerel;
using MelriNo.Dranerel.Device;
using MelriNo.Io;
using MelriNo.Ports;

namespace MelriNo.Dranerel.Connection
{
public sealed class BpConnectionClass : ConnectionClass
{
	/// <summary>
	/// Outcome codes of the latest transmit and receive steps; HandleErrors maps a few to their own
	/// messages and appends the name of any other to a generic invalid-answer message.
	/// </summary>
	enum ErrorEnum
	{
		None,
		TransmitTimeout,
		ResponseTimeout,
		StxError,
		EtxError,
		ReceiveTimeout,
		ChecksumError,
		SizeError,
		AdressError,
		NumberError,
		EchoError,
		ApplicationAborted,
		UnexpectedException,
        NotAcknowledged,
        InvalidAcknowledgeSize,

		InsufficientData
	}


	/// <summary>
	/// TransmitMessage builds each frame here and the receive code overwrites it with the incoming
	/// frame, so a frame is at most 256 bytes and carries at most 250 data bytes.
	/// </summary>
	byte[] buffer = new Byte[256];
	MessageNumberEnum messageNumber;
	/// <summary>
	/// Set by Prepare; sent in byte 2 of every frame and compared with byte 2 of a reply, where '*'
	/// is also accepted.
	/// </summary>
	char deviceAddress;
	SerialPortClass serialPort;

	/// <summary>
	/// Each step resets its own field to None before it runs, and HandleErrors reads both
	/// afterwards.
	/// </summary>
	ErrorEnum receiveError;
	ErrorEnum transmitError;
	Exception unexpectedException;

	int transmittedSize;
	float progressValue;



	public BpConnectionClass(SerialPortClass serialPort)
	{
		this.serialPort=serialPort;

		this.receiveBuffer=new BufferClass(256);
		this.transmitBuffer=new BufferClass(256);

		return;
	}


    /// <summary>
    /// Most payload bytes TransmitMultipacket puts in one packet; Prepare copies it from the device
    /// and uses 0xF0 (240) when the device reports zero or less.
    /// </summary>
    public int SupportedPacketSize {get; set;}


	public void Prepare(DeviceClass device, MessageNumberEnum messageNumber)
    {
        Prepare(device, messageNumber, TimeSpan.FromSeconds(2));

		return;
	}

	public void Prepare(DeviceClass device, MessageNumberEnum messageNumber, TimeSpan responseTimeout)
	{
		// Both buffers are emptied here, so Prepare must run before the data for the next exchange
		// is written to Writer.
		receiveBuffer.Clear();
		transmitBuffer.Clear();

		deviceAddress=device.Address;

        this.SupportedPacketSize = device.SupportedPacketSize;

        if(this.SupportedPacketSize <= 0)
		{
            this.SupportedPacketSize = 0xF0;
		}

        this.messageNumber=messageNumber;
        this.ResponseTimeout = responseTimeout;

		return;
	}


	public override sealed PortClass Port
	{
		get {return serialPort;}
	}


	/// <summary>
	/// Sleeps about as long as count bytes take to send: ByteTime times count times 1000 gives
	/// milliseconds, so ByteTime 0.001 and count 9 sleep 9 ms, and anything below 1 ms is raised to
	/// 1 ms.
	/// </summary>
	void WaitForBytes(int count)
	{
		int sleepTime=(int)(serialPort.ByteTime*(double)count*1000.0);

		if(sleepTime<1)
		{
			sleepTime=1;
		}

		Thread.Sleep(sleepTime);

		return;
	}


	/// <summary>
	/// Frames every unread byte of reader and sends it; a timeout or other exception is stored in
	/// transmitError rather than thrown, and only a pending abort throws here.
	/// </summary>
	private void TransmitMessage(BufferReaderClass reader)
	{
		if(HasAbortRequest())
		{
			throw new UserException(Texts.MsgUserAbort);
		}

		this.transmitError=ErrorEnum.None;

		int dataSize=reader.UnreadBytes;
		byte checkSum=0;


		buffer[0]=(byte)StandardCharEnum.Stx;
		// The length byte is the data count plus two; 3 data bytes give length 5 and a 9-byte
		// frame.
		buffer[1]=(byte)(dataSize+2);
		checkSum+=buffer[1];

		buffer[2]=(byte)deviceAddress;
		checkSum+=buffer[2];

		buffer[3]=(byte)this.messageNumber;
		checkSum+=buffer[3];

		int dataIdx=4;

		for(int n=0; n<dataSize; n++)
		{
			byte data=reader.ReadByte();

			buffer[dataIdx]=data;
			checkSum+=data;

			dataIdx+=1;
		}

		// The checksum is the byte-wrapped sum of length, address, number and data, sent inverted:
		// a sum of 0x2A is sent as 0xD5, and a receiver adding all those bytes plus the checksum
		// gets 0xFF.
		buffer[dataIdx]=(byte)~checkSum;
		buffer[dataIdx+1]=(byte)StandardCharEnum.Etx;

		this.transmittedSize=dataSize+6;

		try
		{
			serialPort.TransmitData(buffer, 0, this.transmittedSize);
		}
		catch(System.TimeoutException)
		{
			this.transmitError=ErrorEnum.TransmitTimeout;
		}
		catch(Exception e)
		{
			this.unexpectedException=e;
			this.transmitError=ErrorEnum.UnexpectedException;
		}

		if(this.transmitError!=ErrorEnum.None)
		{
			tracer.Trace(transmitError.ToString(), buffer, this.transmittedSize);
		}
		else
		{
			tracer.Trace("Transmit", buffer, this.transmittedSize);
		}

		return;
	}


	/// <summary>
	/// Waits for the reply to the frame just sent and copies its data bytes to writer; the outcome
	/// goes to receiveError, and minDataSize is the fewest data bytes accepted.
	/// </summary>
	private void ReceiveMessage(BufferWriterClass writer, int minDataSize)
	{
		if(HasAbortRequest())
		{
			throw new UserException(Texts.MsgUserAbort);
		}


		this.receiveError=ErrorEnum.None;

		int dataSize=0;
		int readSize=0;
		int echoCount=0;

		bool isEcho;

		// A frame with this device's own address is taken as the echo of the frame sent; one such
		// echo is skipped and the loop reads again for the real reply, with a fresh timeout.
		do
		{
			isEcho=false;

			byte checkSum=0;
			this.receiveError=ErrorEnum.None;


			DateTime nextTimeout=DateTime.Now+ResponseTimeout;

			this.WaitForBytes(this.transmittedSize);

			{
				int stxCount=0;

				// Discards bytes until Stx arrives, tracing each as Ignored, and gives up on
				// abort, on timeout or after more than 300 bytes.
				while(true)
				{
					if(this.HasAbortRequest())
					{
						this.receiveError=ErrorEnum.ApplicationAborted;

						break;
					}

					// Scheitert die Suche nach dem STX?

					if(DateTime.Now>nextTimeout)
					{
						this.receiveError=ErrorEnum.ResponseTimeout;

						break;
					}

					if(stxCount>300)
					{
						this.receiveError=ErrorEnum.StxError;

						break;
					}

					if(this.serialPort.UnreadBytes>0)
					{
						this.serialPort.ReceiveData(buffer, 0, 1); stxCount++;

						if(buffer[0]==(byte)StandardCharEnum.Stx)
						{
							break;
						}

						this.tracer.Trace("Ignored", buffer, 1);
					}
					else
					{
						Thread.Sleep(1);
					}
				}

				readSize=1;

				if(this.receiveError!=ErrorEnum.None)
				{
					break;
				}
			}

			try
			{
				serialPort.ReceiveData(buffer, 1, 3);
				readSize=4;
			}
			catch(System.TimeoutException)
			{
				receiveError=ErrorEnum.ReceiveTimeout;

				break;
			}
			catch(Exception e)
			{
				this.unexpectedException=e;

				receiveError=ErrorEnum.UnexpectedException;

				break;
			}


			checkSum+=buffer[1];

			// The length byte counts data, checksum and Etx; adding Stx, length, address and
			// number gives totalCount, so length 5 means a 9-byte frame.
			int remainCount=(int)buffer[1];
			dataSize=remainCount-2;

			int totalCount=remainCount+4;

			checkSum+=buffer[2];

			char deviceId=(char)buffer[2];

			// Replies carry '*' here, and any address other than '*' or this device's own is an
			// address error.
			if(deviceId!='*')
			{
				if(deviceId==deviceAddress)
				{
					// A second echo, or one whose length differs from the frame sent, gives
					// EchoError.
					if(echoCount>0 || totalCount!=this.transmittedSize)
					{
						receiveError=ErrorEnum.EchoError;

						break;
					}

					isEcho=true;

					echoCount++;
				}
				else
				{
					receiveError=ErrorEnum.AdressError;

					break;
				}
			}

			if((byte)this.messageNumber!=buffer[3])
			{
				receiveError=ErrorEnum.NumberError;

				break;
			}

			checkSum+=buffer[3];

			// Rejects length bytes 0 and 1 and frames over 255 bytes, so the next read stays
			// inside buffer.
			if(dataSize<0 || totalCount>255)
			{
				receiveError=ErrorEnum.SizeError;

				break;
			}


			try
			{
				serialPort.ReceiveData(buffer, 4, remainCount);
				readSize=4+remainCount;
			}
			catch(System.TimeoutException)
			{
				receiveError=ErrorEnum.ReceiveTimeout;

				break;
			}
			catch(Exception e)
			{
				this.unexpectedException=e;

				receiveError=ErrorEnum.UnexpectedException;

				break;
			}


			// Adds the data bytes and the checksum byte; a correct frame totals 0xFF.
			for(int n=0; n<remainCount-1; n++)
			{
				checkSum+=buffer[4+n];
			}

			if(checkSum!=255)
			{
				receiveError=ErrorEnum.ChecksumError;

				break;
			}


			if(buffer[totalCount-1]!=(byte)StandardCharEnum.Etx)
			{
				receiveError=ErrorEnum.EtxError;

				break;
			}

			if(isEcho)
			{
				this.tracer.Trace("Echo    ", buffer, readSize);
			}
        }
		while(isEcho);



		if(this.receiveError==ErrorEnum.None && dataSize<minDataSize)
		{
			receiveError=ErrorEnum.InsufficientData;
		}


		if(this.receiveError!=ErrorEnum.None)
		{
			this.tracer.Trace(this.receiveError.ToString(), buffer, readSize);
		}
		else
		{
			this.tracer.Trace("Receive ", buffer, readSize);

			// Data starts at index 4, after Stx, length, address and number.
			writer.WriteData(buffer, 4, dataSize);
		}

		return;
	}


	/// <summary>
	/// Waits for a frame without sending one and with no echo skipping; PrepareTransfer first drops
	/// any bytes already waiting on the port, and failures are thrown through HandleErrors.
	/// </summary>
	public void ReceiveMessage(int minDataSize)
	{
		this.PrepareTransfer();

		BufferWriterClass writer=this.receiveBuffer.Writer;

		
		this.receiveError=ErrorEnum.None;

		int readSize=0;
		int remainCount=0;
		int dataSize=0;
		byte checkSum=0;


		this.receiveError=ErrorEnum.None;


		DateTime nextTimeout=DateTime.Now+ResponseTimeout;

		int stxCount=0;

		while(true)
		{
			if(this.HasAbortRequest())
			{
				this.receiveError=ErrorEnum.ApplicationAborted;

				break;
			}

			// Scheitert die Suche nach dem STX?

			if(DateTime.Now>nextTimeout)
			{
				this.receiveError=ErrorEnum.ResponseTimeout;

				break;
			}

			if(stxCount>300)
			{
				this.receiveError=ErrorEnum.StxError;

				break;
			}

			if(this.serialPort.UnreadBytes>0)
			{
				this.serialPort.ReceiveData(this.buffer, 0, 1); stxCount++;

				if(buffer[0]==(byte)StandardCharEnum.Stx)
				{
					break;
				}

				this.tracer.Trace("Ignored", buffer, 1);
			}
			else
			{
				Thread.Sleep(1);
			}
		}

		readSize=1;

		

		if(this.receiveError==ErrorEnum.None)
		{
			try
			{
				serialPort.ReceiveData(buffer, 1, 1);
				readSize=2;
			}
			catch(TimeoutException)
			{
				receiveError=ErrorEnum.ReceiveTimeout;

				goto exitReceive;
			}
			catch(Exception e)
			{
				this.unexpectedException=e;

				receiveError=ErrorEnum.UnexpectedException;

				goto exitReceive;
			}


			remainCount=(int)buffer[1];
			checkSum+=(byte)remainCount;

			dataSize=remainCount-2;

			// totalCount covers address, number, data, checksum and Etx, so length 5 reads 7 more
			// bytes and makes readSize 9, the full frame.
			int totalCount=remainCount+2;

			if(dataSize<0 || readSize+totalCount>255)
			{
				this.receiveError=ErrorEnum.SizeError;

				goto exitReceive;
			}

			try
			{
				serialPort.ReceiveData(buffer, 2, totalCount);
				readSize+=totalCount;
			}
			catch(TimeoutException)
			{
				this.receiveError=ErrorEnum.ReceiveTimeout;

				goto exitReceive;
			}
			catch(Exception e)
			{
				this.unexpectedException=e;

				receiveError=ErrorEnum.UnexpectedException;

				goto exitReceive;
			}


			checkSum+=buffer[2];


			if((char)buffer[2]!='*' && (char)buffer[2]!=this.deviceAddress)
			{
				this.receiveError=ErrorEnum.AdressError;

				goto exitReceive;
			}


			if((byte)messageNumber!=buffer[3])
			{
				this.receiveError=ErrorEnum.NumberError;

				goto exitReceive;
			}

			checkSum+=buffer[3];


			if(dataSize<0 || readSize>255)
			{
				this.receiveError=ErrorEnum.SizeError;

				goto exitReceive;
			}


			for(int n=0; n<remainCount-1; n++)
			{
				checkSum+=buffer[4+n];
			}

			if(checkSum!=0xFF)
			{
				this.receiveError=ErrorEnum.ChecksumError;

				goto exitReceive;
			}


			if(buffer[readSize-1]!=(byte)StandardCharEnum.Etx)
			{
				this.receiveError=ErrorEnum.EtxError;

				goto exitReceive;
			}
		}

// Every failure jumps here so the size check, tracing and HandleErrors run in one place.
exitReceive:

		if(this.receiveError==ErrorEnum.None && dataSize<minDataSize)
		{
			this.receiveError=ErrorEnum.InsufficientData;
		}


		if(this.receiveError!=ErrorEnum.None)
		{
			this.tracer.Trace(this.receiveError.ToString(), buffer, readSize);
		}
		else
		{
			this.tracer.Trace("Receive ", buffer, readSize);

			writer.WriteData(buffer, 4, dataSize);
            this.receiveBuffer.ResetPosition();
		}

		this.HandleErrors();

		return;
	}



	/// <summary>
	/// Starts each public exchange: it throws on a pending abort, drops unread port bytes so an old
	/// reply is not read as the new one, rewinds the transmit buffer so all its data is sent from
	/// the start, and empties the receive buffer.
	/// </summary>
	private void PrepareTransfer()
	{
		if(HasAbortRequest())
		{
			throw new UserException(Texts.MsgUserAbort);
		}


		this.serialPort.DiscardAll();
		this.transmitBuffer.ResetPosition();
		this.receiveBuffer.Clear();
	}



	/// <summary>
	/// Throws for the first failure found, checking transmit before receive, and returns without
	/// effect when both fields are None.
	/// </summary>
	private void HandleErrors()
	{
		if(this.transmitError==ErrorEnum.UnexpectedException)
		{
			throw new UserException(Texts.TransmitErrUnknown, this.unexpectedException);
		}

		if(this.transmitError!=ErrorEnum.None)
		{
			throw new UserException(Texts.TransmitErrTimeoutDeviceNotAvailable);
		}

		if(this.receiveError==ErrorEnum.UnexpectedException)
		{
			throw new UserException(Texts.ReceiveErrUnexpected, this.unexpectedException);
		}

		if(this.receiveError==ErrorEnum.ResponseTimeout)
		{
			throw new UserException(Texts.ReceiveErrTimeout);
		}

		if(this.receiveError==ErrorEnum.ApplicationAborted)
		{
			throw new UserException(Texts.MsgUserAbort);
		}

        if(this.receiveError!=ErrorEnum.None)
		{
			throw new UserException(Texts.ReceiveErrNoValidAnswer+this.receiveError.ToString());
		}
	}



	/// <summary>
	/// Sends the whole transmit buffer as one frame and reads one reply with at least length data
	/// bytes; no reply is awaited when sending failed, and Reader is rewound before errors are
	/// thrown.
	/// </summary>
	public void Transfer(int length)
	{
		this.PrepareTransfer();

		this.progressValue=0;

		this.TransmitMessage(transmitBuffer.Reader);

		if(this.transmitError==ErrorEnum.None)
		{
		    this.ReceiveMessage(this.receiveBuffer.Writer, length);
		}

		this.progressValue=1;

		this.receiveBuffer.ResetPosition();

		this.HandleErrors();

		return;
	}


	/// <summary>
	/// Splits the transmit buffer into packets of at most SupportedPacketSize bytes, each led by
	/// its start offset written with WriteInt32, and expects a one-byte reply of 0 for each. After
	/// the data an empty packet holding only the offset ends the loop: 500 bytes at 240 per packet
	/// go out as 240 at offset 0, 240 at 240, 20 at 480, then 0 at 500.
	/// </summary>
	public void TransmitMultipacket()
	{
		BufferClass packet=new BufferClass(256);

		PrepareTransfer();

		int unsentBytes=this.transmitBuffer.Length;
		int sentBytes=0;
        int readSize=0;

        progressValue=0;

        int totalTransmitSize=unsentBytes;

		do
		{
			readSize=unsentBytes;

			if(readSize>this.SupportedPacketSize)
			{
				readSize=this.SupportedPacketSize;
			}

			unsentBytes-=readSize;

			packet.Clear();
            packet.Writer.WriteInt32(sentBytes);

			for(int n=0; n<readSize; n++)
			{
				packet.Writer.WriteByte(transmitBuffer.Reader.ReadByte());
			}

			packet.ResetPosition();

			this.TransmitMessage(packet.Reader);

			if(this.transmitError!=ErrorEnum.None)
			{
				break;
			}

            sentBytes += readSize;

			packet.Clear();
			this.ReceiveMessage(packet.Writer, 0);

			if(this.receiveError!=ErrorEnum.None)
			{
				break;
			}

			packet.ResetPosition();

			if(packet.Reader.UnreadBytes!=1)
			{
				receiveError=ErrorEnum.InvalidAcknowledgeSize;
				break;
			}

			// A nonzero reply byte fails only packets that carried data; the closing empty packet
			// is not checked.
			if(packet.Reader.ReadByte()!=0 && readSize>0)
			{	
				receiveError=ErrorEnum.NotAcknowledged;
				break;
			}

            // Progress is sentBytes over the total, so 240 of 500 gives 0.48; with nothing to send
            // it stays 0.
            if (totalTransmitSize != 0)
            {
                float unitValue = (float)totalTransmitSize / (float)sentBytes;
                progressValue = 1 / unitValue;
            }
        }
		while(readSize!=0);

		HandleErrors();

		return;
	}


	/// <summary>
	/// Requests data packet by packet, each request holding the offset received so far, and appends
	/// each reply's data to the receive buffer; an empty reply ends the loop, and fewer than
	/// minReceiveSize bytes in total gives InsufficientData.
	/// </summary>
	public void ReceiveMultipacket(int minReceiveSize)
	{
		BufferClass packet=new BufferClass(256);

		this.PrepareTransfer();

        int receiveOffset = 0;

		int readSize=0;

		this.progressValue=0;

		do
		{
			packet.Clear();
            packet.Writer.WriteInt32(receiveOffset);
			packet.ResetPosition();

			this.TransmitMessage(packet.Reader);

			if(this.transmitError!=ErrorEnum.None)
			{
				break;
			}

			packet.Clear();
			this.ReceiveMessage(packet.Writer, 0);

			if(this.receiveError!=ErrorEnum.None)
			{
				break;
			}

			packet.ResetPosition();

			readSize=packet.Length;

			for(int n=0; n<readSize; n++)
			{
				receiveBuffer.Writer.WriteByte(packet.Reader.ReadByte());
			}

            receiveOffset += readSize;

            // Progress is received bytes over minReceiveSize, so 240 of 1000 gives 0.24; it passes
            // 1 when more than the minimum arrives.
            if (minReceiveSize != 0 && receiveOffset != 0)
            {
                float unitValue = (float)minReceiveSize / (float)receiveOffset;
                progressValue = 1 / unitValue;
            }
        }
		while(readSize!=0);


        if (receiveOffset < minReceiveSize)
            receiveError = ErrorEnum.InsufficientData;

        receiveBuffer.ResetPosition();

        HandleErrors();

		return;
	}


	/// <summary>
	/// Fills all 256 buffer bytes with 27 and sends them unframed, overwriting any frame held
	/// there; receiveError is cleared so HandleErrors reports only the send.
	/// </summary>
	public void TransmitEscSequence()
	{
		for(int n=0; n<buffer.Length; n++)
			buffer[n]=27;

		this.transmitError=ErrorEnum.None;

		try
		{
			serialPort.TransmitData(buffer, 0, buffer.Length);
		}
		catch(System.TimeoutException)
		{
			this.transmitError=ErrorEnum.TransmitTimeout;
		}
		catch(Exception e)
		{
			this.unexpectedException=e;

			this.transmitError=ErrorEnum.UnexpectedException;
		}


		if(this.transmitError!=ErrorEnum.None)
		{
			this.tracer.Trace(transmitError.ToString(), buffer, this.transmittedSize);
		}
		else
		{
			this.tracer.Trace("EscSequenz", buffer, buffer.Length);
		}

		this.receiveError=ErrorEnum.None;

		this.HandleErrors();

		return;
	}



	public void Transmit0xF0Sequence()
	{
		this.Transmit0xF0Sequence(30, 50);

		return;
	}

	/// <summary>
	/// Sends count single 0xF0 bytes with a sleep of delay milliseconds after each, the last
	/// included; count stays within 1 to 256 because each byte is stored at buffer index n.
	/// </summary>
	public void Transmit0xF0Sequence(int count, int delay)
	{
		if(count<1 || count>256)
		{
			throw new ArgumentOutOfRangeException("count");
		}

		this.transmitError=ErrorEnum.None;

		try
		{
			for(int n=0; n<count; n++)
			{
				buffer[n]=0xF0;

				serialPort.TransmitData(buffer, 0, 1);

				System.Threading.Thread.Sleep(delay);
			}
		}
		catch(System.TimeoutException)
		{
			transmitError=ErrorEnum.TransmitTimeout;
		}
		catch(Exception e)
		{
			this.unexpectedException=e;

			this.transmitError=ErrorEnum.UnexpectedException;
		}


		if(this.transmitError!=ErrorEnum.None)
		{
			this.tracer.Trace(transmitError.ToString(), buffer, this.transmittedSize);
		}
		else
		{
			this.tracer.Trace("0xF0-Sequenz", buffer, count);
		}

		this.receiveError=ErrorEnum.None;

		this.HandleErrors();


		return;
	}


	/// <summary>
	/// Set to 0 when Transfer or a multipacket transfer starts; Transfer sets it to 1 when done.
	/// </summary>
	public float ProgressValue
	{
		get {return this.progressValue;}
	}
}
}

/*
 * Base for connections: a volatile abort flag lets a request made on another thread reach a
 * running exchange, a tracer logs frames, and Writer fills the transmit buffer while Reader reads
 * the receive buffer, both of which a derived class must create.
 */
using System;

using MelriNo.Io;
using MelriNo.Ports;

namespace MelriNo.Dranerel.Connection
{
public abstract class ConnectionClass
{
	volatile bool abortRequested;

	protected TracerClass tracer=new TracerClass();

	protected BufferClass receiveBuffer;
	protected BufferClass transmitBuffer;



	protected ConnectionClass()
	{
		return;
	}


	public abstract PortClass Port
	{
		get;
	}

	public TracerClass Tracer
	{
		get {return this.tracer;}
	}



	public bool HasAbortRequest()
	{
		return this.abortRequested;
	}

	public void RequestAbort()
	{
		this.abortRequested=true;

		return;
	}

	public void ResetAbortRequest()
	{
		this.abortRequested=false;

		return;
	}



    public TimeSpan ResponseTimeout { get; protected set; }



	public BufferReaderClass Reader
	{
		get {return this.receiveBuffer.Reader;}
	}


	public BufferWriterClass Writer
	{
		get {return this.transmitBuffer.Writer;}
	}
}
}

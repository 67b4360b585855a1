/*
 * One recorded trace entry holding a time offset, a caption and a private copy of the traced
 * bytes; ToString gives one line of formatted time, caption and each byte via Format(2, true)
 * followed by a space.
 */
using System;
using System.Text;


namespace MelriNo.Dranerel.Connection
{
public sealed class TraceItem
{
	public double Timestamp
	{
		get;
		private set;
	}


	public string Caption
	{
		get;
		private set;
	}


	private byte[] data;

	public byte[] Data
	{
		get {return this.data;}
	}



	internal TraceItem(double timestamp, string caption, byte[] data, int count)
	{
		if(data==null)
		{
			this.data=new Byte[0];
		}
		else
		{
			// Copying count bytes keeps the entry fixed when the caller reuses its buffer, as
			// BpConnectionClass does for every frame.
			this.data=new byte[count];

			Array.Copy(data, this.data, count);
		}


		this.Caption=caption;

		this.Timestamp=timestamp;

		return;
	}
	
	
	
	public override string ToString()
	{
		StringBuilder text=new StringBuilder(data.Length*3+50);

		text.Append(FormatExtensions.FormatTimeSpan(this.Timestamp, TimeSpanFormatEnum.hhmmssff, 4));
		text.Append("  ");
		text.Append(this.Caption);
		text.Append("  ");

		for(int n=0; n<data.Length; n++)
		{
			text.Append(data[n].Format(2, true));
			text.Append(' ');
		}

		return text.ToString();
	}
}
}

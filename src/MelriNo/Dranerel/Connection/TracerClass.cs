using System;
using System.Collections.Generic;


namespace MelriNo.Dranerel.Connection
{
/// <summary>
/// Nachrichten-Aufzeichnung
/// </summary>
public class TracerClass
{
	private   bool enabled;
	private   List<TraceItem> items=new List<TraceItem>();
	protected DateTime traceStart=new DateTime(0);



	/// <summary>
	/// Wert, der angibt, ob die Nachrichten aufgezeichnet werden.
	/// </summary>
	public bool Enabled
	{
		get {return this.enabled;}
		set
		{
                // Only a real change adds a marker, so setting the same value twice records
                // nothing.
                if (enabled != value)
                {
                    // Add takes this lock again. C# locks are reentrant for the same thread, so
                    // this does not block.
                    lock (this.items)
                    {
                        enabled = value;

                        if (enabled)
                        {
                            this.Add("TraceEnabled", null, 0);
                        }
                        else
                        {
                            this.Add("TraceDisabled", null, 0);
                        }
                    }
                }
		}
	}



	/// <summary>
	/// Löscht alle Nachrichten aus dem Kommunikationstrace.
	/// </summary>
	public void Clear()
	{
		lock (this.items)
		{
			// Clearing resets traceStart, so the next item starts the time scale at 0 again.
			if(items.Count>0)
			{
				items.Clear();

				this.traceStart=new DateTime(0);
			}
		}

		return;
	}



	/// <summary>
	/// Fügt eine neue Nachricht ohne Daten zum Kommunikationstrace hinzu.
	/// </summary>
	public void Trace(string caption)
	{
		Trace(caption, null, 0);
	}

	/// <summary>
	/// Fügt eine neue Nachricht zum Kommunikationstrace hinzu.
	/// </summary>
	public void Trace(string caption, byte[] data, int count)
	{
		// Trace records only while enabled. The enable and disable markers go straight to Add and
		// are always recorded.
		if(enabled)
		{
			Add(caption, data, count);
		}
	}



	/// <summary>
	/// Ermittelt die Anzahl der im Trace gespeicherten Nachrichten.
	/// </summary>
	public int Count
	{
		get
		{
			int number;

			lock(this.items)
			{
				number=this.items.Count;
			}

			return number;
		}
	}



	/// <summary>
	/// Ermittelt eine Nachricht des Kommunikationstrace.
	/// </summary>
	public TraceItem this[int index]
	{
		get
		{
			TraceItem item;

			lock(this.items)
			{
				item=this.items[index];
			}

			return item;
		}
	}



	private void Add(string caption, byte[] data, int count)
	{
		double refTime;
		DateTime now=DateTime.Now;

		// A start time with 0 ticks means no item has been recorded yet. The first item gets time
		// 0, and later items are measured from it.
		if(this.traceStart.Ticks==0)
		{
		    this.traceStart=now;
            refTime=0;
		}
		else
		{
		    refTime=this.traceStart.GetTimeSpan(now);
		}


		TraceItem item=new TraceItem(refTime, caption, data, count);

		lock(items)
		{
			items.Add(item);
		}

		return;
	}
}
}

/*
 * Sends periodic status requests for a list of modelers onto a shared status queue, spreading them
 * evenly over a total interval. Construction enqueues one "flood" request per modeler, then starts
 * a timer that ticks every interval divided by the modeler count. Each tick calls the tick
 * handler, then walks the list round-robin from a saved index and enqueues at most one "timer"
 * request. Pause stops the timer and remembers the next modeler by name, and Resume looks that
 * name up again before restarting with the same tick length.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;
using ModelServerTypes;

public class StatusTimer: IDisposable
{
	/// <summary>
	/// Shared by all instances; each constructor increments it, so the first timer is #1 in trace
	/// output.
	/// </summary>
	private static int _numinst= 0;
	/// <summary>
	/// Shared across instances; Tick raises it on entry and lowers it on exit, so it counts ticks
	/// in progress.
	/// </summary>
	private static int _numInProcess= 0;

	private TraceSource _trace;
	private int _inst;
	private String _name;
	private ModelersByName _modelerList;
	private StatusQueue _queue;
	private StatusPriority _priority;
	private ModelerStatusHandler _statusDelegate;
	private TimerTickHandler _tickDelegate;

	private TimeSpan _interval;
	private Timer _timer;
	private TimeSpan _tickInterval;
	private int _nextModelerIndex;
	/// <summary>
	/// Name, not index, so that Resume can locate the modeler even if its position in the list has
	/// moved.
	/// </summary>
	private String _nextModelerAfterResume;

	public StatusTimer(	ModelersByName list, StatusQueue queue, StatusPriority priority, 
		ModelerStatusHandler statusHandler, TimerTickHandler tickHandler,
		TimeSpan interval, String name)
	{
		_numinst++;
		_inst= _numinst;
		_trace= new TraceSource("TraceMSTimer", SourceLevels.Error);
		int thn= Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Verbose,"MS: [" +
			Convert.ToString(thn) + "] StatusTimer::StatusTimer() constructor # " +
			Convert.ToString(_inst));
		// A null or empty list throws, and so does a null status handler; the tick handler is not
		// checked here.
		if(list != null && list.Count > 0)
		{
			if(statusHandler == null)
			{
				throw new ApplicationException("No status handler specified for StatusTimer");
			}

			_name= name;
			_modelerList= list;
			_queue= queue;
			_priority= priority;
			_statusDelegate= statusHandler;
			_tickDelegate= tickHandler;
			_interval= interval;

			// Flood the status queue with requests
			FloodQueue(_priority);

			TimerCallback tc;
			// The total is split evenly across modelers using integer milliseconds, e.g. 60 s over
			// 4 modelers gives 15000 ms ticks, and 1000 ms over 3 gives 333 ms.
			TimeSpan tickInterval= TimeSpan.FromMilliseconds((int)interval.TotalMilliseconds /
				list.Count);
			_tickInterval= tickInterval;
			MSTrace.WriteLine(_trace, TraceEventType.Verbose,"MS: [" + 
				Convert.ToString(thn) + "] Timer construction, list count=" +
				Convert.ToString(list.Count));
			MSTrace.WriteLine(_trace, TraceEventType.Verbose,"MS: [" + 
				Convert.ToString(thn) + "] Timer construction, total interval=" +
				Convert.ToString(interval.TotalSeconds) + "sec, timer tick=" +
				Convert.ToString(_tickInterval.TotalSeconds) + "sec");

			// Start timer with specified intervals so that we go through all the modelers
			// at equal intervals over the total
			_nextModelerIndex= 0;
			tc= new TimerCallback(Tick);
			// The first tick comes one tick interval after construction, not at once, since the
			// flood has already queued every modeler.
			_timer= new Timer(tc, null, _tickInterval, _tickInterval);
		}
		else
		{
			throw new ApplicationException("Can't set up StatusTimer with empty list");
		}
	}

	// IDisposable methods
	protected virtual void Dispose(Boolean disposing)
	{
	   if (disposing)
	   {
		   int thn= Thread.CurrentThread.ManagedThreadId;
		   StringBuilder sb= new StringBuilder();
		   sb.AppendFormat("MS: [{0}] ->StatusTimer::Dispose(bool) #{1}",
			   Convert.ToString(thn), Convert.ToString(_inst));
		   MSTrace.WriteLine(_trace, TraceEventType.Verbose, sb.ToString());

		   try
		   {
			   MSTrace.WriteLine(_trace, TraceEventType.Verbose, "MS: [" +
				   Convert.ToString(thn) + "] StatusTimer::Dispose(bool), disposing=true");
			   _name= null;
			   // The list is disposed only if it implements IDisposable, while the queue is cast
			   // directly; any exception stops the remaining steps and is only traced.
			   IDisposable modelerListDisposable= _modelerList as IDisposable;
			   if(modelerListDisposable != null) modelerListDisposable.Dispose();
			   _modelerList= null;
			   if(_queue != null) ((IDisposable)_queue).Dispose();
			   _queue= null;
			   _statusDelegate= null;
			   if(_timer != null) _timer.Dispose();
			   _timer= null;
		   }
		   catch(Exception ex)
		   {
			   MSTrace.WriteLine(_trace, TraceEventType.Error,
				   "MS: ***** Exception in StatusTimer::Dispose: [" +
				   ex.Message + "]");
		   }
	   }
   }

   public void Dispose()
   {
      Dispose(true);
      // The Boolean overload does nothing when disposing is false, and the class declares no
      // finalizer.
      GC.SuppressFinalize(this);
   }

	public int NumInProcess
	{
		get
		{
			return _numInProcess;
		}
	}

	public ModelersByName ModelerList
	{
		get
		{
			return _modelerList;
		}
	}

	/// <summary>
	/// Called from the constructor before the timer exists, and public so callers can re-flood with
	/// another priority.
	/// </summary>
	public void FloodQueue(StatusPriority priority)
	{
		int thn= Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
			Convert.ToString(thn) + "] ->StatusTimer::FloodQueue #" +
			Convert.ToString(_inst));
		try
		{
			if(_statusDelegate != null)
			{
				// Each modeler gets its own request object, and its request count rises even
				// though no per-queue limit is checked here, unlike in Tick.
				for(int i= 0; i < _modelerList.Count; i++)
				{
					Modeler mod= _modelerList.GetByIndex(i);
					StatusRequest sr= new StatusRequest();
					sr.ModelerName= mod.Name;
					sr.ModelerIP= mod.IPAddress;
					sr.Priority= priority;
					sr.StatusDelegate= _statusDelegate;
					// Specify source and modeler index
					// Modeler index may be used for stats keeping
					sr.ModelerIndex= -10;
					sr.Source= "flood";
					sr.StatusTimeoutMS= mod.StatusTimeoutMS;
					mod.NumStatusRequests++;
					// If an enqueue throws, requests already queued stay queued and the loop ends.
					_queue.Enqueue(sr, true);
				}
			}
		}
		catch(Exception ex)
		{
			MSTrace.WriteLine(_trace, TraceEventType.Error,"MS: [" +
				Convert.ToString(thn) + "] ***** Exception in FloodQueue: [" +
				ex.Message + "]");
		}
	}

	public void Pause()
	{
		int thn= Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
			Convert.ToString(thn) + "] ->StatusTimer::Pause #" +
			Convert.ToString(_inst));
		
		// Dispose existing
		if(_timer != null) _timer.Dispose();

		// Save off the name of the modeler after the current one
		String nextModNameAfterResume= _modelerList.GetByIndex(_nextModelerIndex).Name;
		// The index here has already been moved past the last modeler that was served, so Resume
		// continues with the one that would have been next.
		_nextModelerAfterResume= nextModNameAfterResume;
		MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
			Convert.ToString(thn) +
			"] In Pause, nextModInd=" + Convert.ToString(_nextModelerIndex) +
			", nextModAfterResume=" + nextModNameAfterResume);

		MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
			Convert.ToString(thn) + "] <-StatusTimer::Pause");
	}

	public void Resume()
	{
		int thn= Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
			Convert.ToString(thn) + "] ->StatusTimer::Resume #" +
			Convert.ToString(_inst));
		
		try
		{
			// Go find the saved modeler and set the next index to that
			// If not found, keep it where it was...
			int ind= _modelerList.IndexOfName(_nextModelerAfterResume);
			// A negative result from IndexOfName keeps the old index, which may point to a
			// different modeler if the list changed.
			if(ind >= 0) _nextModelerIndex= ind;
			MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
				Convert.ToString(thn) +
				"] Resume, nextModName=" + _nextModelerAfterResume +
				", ind=" + Convert.ToString(ind));

			TimerCallback tc;
			tc= new TimerCallback(Tick);
			// A new timer is created with the original tick interval, so the first tick after
			// resuming comes one full tick later.
			_timer= new Timer(tc, null, _tickInterval, _tickInterval);
			MSTrace.WriteLine(_trace, TraceEventType.Information,"MS: [" +
				Convert.ToString(thn) + "] <-StatusTimer::Resume");
		}
		catch(Exception ex)
		{
			MSTrace.WriteLine(_trace, TraceEventType.Error,"MS: [" +
				Convert.ToString(thn) + "] ***** Exception in StatusTimer::Resume, [" +
				ex.Message + "], nextMod=" + _nextModelerAfterResume);
		}
	}

	public void Tick(Object tickInfo)
	{
		StatusRequest sr= null;
		Modeler mod= null;
		// Flag to indicate a request was queued this tick
		bool tickFlag= false;

		_numInProcess++;
		StringBuilder sb= new StringBuilder();
		int thn= Thread.CurrentThread.ManagedThreadId;
		sb.AppendFormat("MS: [{0}] ->StatusTimer::Tick {1} #{2}",
			Convert.ToString(thn), _name, Convert.ToString(_inst));
		sb.AppendFormat(", inproc={0}, index={1}, interval={2}",
			Convert.ToString(_numInProcess),
			Convert.ToString(_nextModelerIndex),
			_tickInterval);
		MSTrace.WriteLine(_trace, TraceEventType.Information, sb.ToString());

		Boolean addedReq= false;
		int ind= 0;
		try
		{
			// The tick handler runs inside the try and before any request is built, so an
			// exception from it skips this tick's enqueue.
			_tickDelegate(_name);

			// Check out the status delegate
			int tickCount= 0;
			if(_statusDelegate != null)
			{
				// Get all the modelers off of the list to set off status requests
				// Only add a request while the modeler is in the queue fewer than 2 times
				//	This way the modeler being processed can get back into the queue
				Modeler m= null;
				// A single request object is reused for every candidate; its fields are
				// overwritten each pass and it is enqueued at most once, because the loop ends on
				// success.
				sr= new StatusRequest();
				sr.Priority= _priority;
				sr.StatusDelegate= _statusDelegate;
				sr.Source= "timer";
				// The loop stops after one enqueue or after checking every modeler once, so a tick
				// never queues more than one request and never loops forever.
				while(tickFlag == false && tickCount < _modelerList.Count)
				{
					// Very simple round-robin right now
					m= _modelerList.GetByIndex(_nextModelerIndex);
					sr.ModelerName= m.Name;
					sr.ModelerIP= m.IPAddress;
					sr.StatusTimeoutMS= m.StatusTimeoutMS;
					sr.ModelerIndex= _nextModelerIndex;
					// Skips modelers already queued twice or with an empty name or IP, e.g. if
					// modeler 2 is queued twice, a tick starting at 2 tries 3 next.
					if(_queue.NumTimesInQueue(sr) < 2 && m.Name.Length > 0 && m.IPAddress.Length > 0)
					{
						m.NumStatusRequests++;
						_queue.Enqueue(sr, true);
						tickFlag= true;
						addedReq= true;
						ind= sr.ModelerIndex;
					}
					tickCount++;
					// Next in row
					int last= _modelerList.Count - 1;
					// The index advances even after a successful enqueue, e.g. with 4 modelers,
					// index 3 wraps to 0 and the next tick starts there.
					if(_nextModelerIndex == last) _nextModelerIndex= 0;
					else _nextModelerIndex++;
				}
			}
		}
		catch(Exception ex)
		{
			MSTrace.WriteLine(_trace, TraceEventType.Error,"MS: [" +
				Convert.ToString(thn) + "] ***** Exception in StatusTimer::Tick: [" +
				ex.Message + "]");
		}

		// The counter is lowered after the catch as well, so a failing tick does not leave it
		// raised.
		_numInProcess--;
		sb.Length= 0;
		sb.AppendFormat("MS: [{0}] <-StatusTimer::Tick {1} #{2}",
			Convert.ToString(thn), _name, Convert.ToString(_inst));
		if(addedReq)
		{
			// The index logged is the list position of the modeler that was queued, not the
			// updated next index.
			sb.AppendFormat(", indadded={0}", ind);
		}
		else
		{
			sb.Append(", notadded");
		}
		MSTrace.WriteLine(_trace, TraceEventType.Information, sb.ToString());
	}

	public override String ToString()
	{
		return "Not yet implemented";
	}
}

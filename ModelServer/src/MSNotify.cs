/*
 * Keeps a mutex-guarded list of modeler status requests in priority order, along with the request
 * type and a holder for the thread and settings that drain the list. Producers call Enqueue, which
 * places each StatusRequest behind every entry of equal or higher Priority and sets a manual-reset
 * event when the list goes from empty to one item. A consumer blocks in WaitForNonEmpty and then
 * calls Dequeue, which takes the head and resets the event when the list drains. SetItemPriority
 * moves one queued request to its new place, and Empty discards everything. QueueUnloader holds a
 * queue, its settings and a thread that Dispose aborts.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using ModelServerTypes;

/// <summary>
/// Summary description for StatusRequest.
/// </summary>

	// StatusRequest class
	public class StatusRequest : IDisposable
		{
		#region Public

		/// <summary>
		/// Each instance takes the next value of the shared static counter as its InstIndex, so the
		/// first request created gets 1; Source starts as an empty string.
		/// </summary>
		public StatusRequest()
			{
			++_numinst;
			_inst = _numinst;
			_source = "";		// default source of request

			int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			}


		public int InstIndex
		{
			get { return _inst; }
		}


		public string ModelerName
		{
			get { return _modelerName; }
			set { _modelerName = value; }
		}


		public string ModelerIP
		{
			get { return _modelerIP; }
			set { _modelerIP = value; }
		}


		/// <summary>
		/// Decides queue position: StatusQueue keeps requests in descending Priority order and
		/// compares this value with &lt;= when inserting.
		/// </summary>
		public StatusPriority Priority	
		{
			get { return _priority; }
			set { _priority = value; }
		}


		/// <summary>
		/// Handler stored with the request; SetItemPriority replaces it along with the priority
		/// when a queued request is moved.
		/// </summary>
		public ModelServerTypes.ModelerStatusHandler StatusDelegate
		{
			get { return _statusDelegate; }
			set { _statusDelegate = value; }
		}


		public int ModelerIndex
		{
			get { return _modelerIndex; }
			set { _modelerIndex = value; }
		}


		public string Source
		{
			get { return _source; }
			set { _source = value; }
		}


		public int StatusTimeoutMS
		{
			get { return _statusTimeoutMS; }
			set { _statusTimeoutMS = value; }
		}


		/// <summary>
		/// Only the name and priority appear; StatusQueue uses this in its long dump and in its
		/// re-prioritization log.
		/// </summary>
		public override string ToString()
			{
			System.Text.StringBuilder Buffer = new System.Text.StringBuilder();
			Buffer.AppendFormat("ModelerName:{0}, Priority:{1}", _modelerName, _priority);
			return Buffer.ToString();
			}
		#endregion

		// Destructor
		private void Destructor()
			{
			int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			}


		#region Protected IDisposable members
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
			  Destructor();
			}
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		#endregion Protexted IDisposable Memebers


		#region Private Data Members
		/// <summary>
		/// Shared by all StatusRequest instances and only incremented, so InstIndex values are not
		/// reused within a process.
		/// </summary>
		static private int _numinst = 0;
		private int _inst;
		private string _modelerName;
		private string _modelerIP;
		private StatusPriority _priority;
		ModelServerTypes.ModelerStatusHandler _statusDelegate;
		private int _modelerIndex;
		/// <summary>
		/// Starts as null here, but the constructor sets it to an empty string, so a new request
		/// reports Source as empty.
		/// </summary>
		private string _source = null;			// IP address
		private int _statusTimeoutMS;
		#endregion
		}

// StatusQueue class
public class StatusQueue : IDisposable
	{ 
	private static int _numinst = 0;
	private int _inst;
	private TraceSource _trace = null;
	/// <summary>
	/// Guards _list and _isNonEmpty together; each queue method takes it and releases it in a
	/// finally block. A Mutex can be reacquired by the thread that owns it, which lets Enqueue,
	/// Dequeue, Empty and SetItemPriority call DumpDebug while already holding it.
	/// </summary>
	private System.Threading.Mutex _queueMutex = null;
	/// <summary>
	/// Set when Enqueue takes the list from 0 to 1 item, reset when Dequeue removes the last item
	/// or Empty clears the list.
	/// </summary>
	private System.Threading.ManualResetEvent _isNonEmpty = null;
	/// <summary>
	/// Holds StatusRequest objects with the head at index 0, in descending Priority order.
	/// </summary>
	private System.Collections.ArrayList _list = null;

	#region Constructor/Destructor
	public StatusQueue()
	{
		++_numinst;
		_inst = _numinst;
		_trace = new TraceSource("TraceMSTimer", SourceLevels.Error);

		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Verbose, String.Format("MS: [{0}] StatusQueue::StatusQueue() constructor # {1}", Convert.ToString(thread), Convert.ToString(_inst)));

		_queueMutex = new System.Threading.Mutex();
		_list = new System.Collections.ArrayList();
		_isNonEmpty = new System.Threading.ManualResetEvent(false);
	}


	// Destructor
	private void Destructor()
	{
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Verbose,
		  string.Format("MS: [{0}] ->StatusQueue::Dispose(bool) #{1}",
		  Convert.ToString(thread), Convert.ToString(_inst)));

		// Drops all queued requests; an exception here is logged instead of escaping Dispose.
		try 
		{ 
		MSTrace.WriteLine( _trace, TraceEventType.Verbose, String.Format("MS: [{0}] StatusQueue::Dispose(bool), disposing=true", Convert.ToString(thread)));

		// Give up our list of modelers
		_list.Clear();
		}

		catch (Exception e)
		{
		MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: ***** Exception in StatusQueue::Dispose: [{0}]", e.Message )); 
		}
	}
	#endregion

	#region Queue functions

	/// <summary>
	/// Inserts the request after every entry whose Priority is greater than or equal to its own, so
	/// higher priorities stay ahead and equal priorities keep arrival order. Example: with queued
	/// priority values 3, 2, 2, 1, a new 2 passes indexes 0 to 2 and is inserted at index 3, ahead
	/// of the 1.
	/// </summary>
	public void Enqueue(StatusRequest request, bool bDumpDebug)
	{
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] -> StatusQueue::Enqueue #{1}, {2}", Convert.ToString(thread), Convert.ToString(_inst), request.ModelerName));

		try
		{
			_queueMutex.WaitOne();

			// Insert at end of queue we we place in order by priority 
			int i = 0;
			while( (i < _list.Count) && (request.Priority <= ((StatusRequest)_list[i]).Priority) ) ++i;

			_list.Insert(i, request);	
			// Only the move from empty to one item has to wake waiters; with more items the event
			// is already set.
			if (_list.Count == 1)
				_isNonEmpty.Set();
			}

		finally
		{
			// bDumpDebug controls only the trace dump; the mutex is released whether or not the
			// insert succeeded.
			if (bDumpDebug) DumpDebug(true, "enq");
			_queueMutex.ReleaseMutex();
		}
				}

	/// <summary>
	/// Removes and returns the head, which is the highest-priority, earliest-queued request.
	/// Returns null when the list is empty, which can happen after WaitForNonEmpty if another
	/// consumer took the item first. Unlike Enqueue, it always writes a short dump.
	/// </summary>
	public StatusRequest Dequeue()
		{
		StatusRequest request = null;
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS: [{0}] -> StatusQueue::Dequeue #{1}", Convert.ToString(thread), Convert.ToString(_inst)));
		try
			{
			_queueMutex.WaitOne();
			if (_list.Count > 0)
				{
				// Get first item out of the queue
				request = (StatusRequest)_list[0];
				_list.RemoveAt(0);	// Take of of list
				// Resetting here makes the next WaitForNonEmpty block until another Enqueue.
				if (_list.Count == 0)
					_isNonEmpty.Reset();
				}
			}

		finally
			{
			DumpDebug(true, "deq");

			_queueMutex.ReleaseMutex();
			}
		return request;
		}

	/// <summary>
	/// Discards all pending requests and resets the event so consumers block again; its dump is
	/// labelled deq, the same as Dequeue's.
	/// </summary>
	public void Empty()		// Empty out our queue
		{ 
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS: [{0}] -> StatusQueue::Empty #{1}", Convert.ToString(thread), Convert.ToString(_inst)));
		try
			{
			MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS: [{0}] Empty waiting for queue mutex", Convert.ToString(thread)));
			_queueMutex.WaitOne();		// Empty list since we are aborting scanning
			MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS: [{0}] Empty got mutex", Convert.ToString(thread)));
			
			_list.Clear();
			DumpDebug(true, "deq");
			
			_isNonEmpty.Reset();
			}

		finally 
			{
			MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS: [{0}] Empty releasing mutex", Convert.ToString(thread)));
			_queueMutex.ReleaseMutex();	
			}
		}

	/// <summary>
	/// Blocks until the event is set, without taking the mutex or removing anything; callers still
	/// need Dequeue and must handle its null result.
	/// </summary>
	public void WaitForNonEmpty()
		{
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		_isNonEmpty.WaitOne();
		}
	#endregion


	#region Debugging functions

	/// <summary>
	/// Traces the queue contents while holding the mutex. The short form writes one line such as
	/// "MS:enq Q #1 [2]: A(H),B(L)," built from the header in Buffer2. The long form writes a start
	/// marker, one line per item through StatusRequest.ToString, and an end marker.
	/// </summary>
	public void DumpDebug(bool bShortDump, string sPrefix)
		{
		StringBuilder Buffer = null;
		StringBuilder Buffer2 = new StringBuilder();
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;


		Buffer2.AppendFormat("MS:{0} Q #{1} [{2}]: ", sPrefix, Convert.ToString(_inst), _list.Count);
		try
			{
			// Wait for exclusive access to the queue
			_queueMutex.WaitOne();

			// Can't dump if queue is empty
			if (_list.Count > 0)
				{
				// Dump the sorted time sorted queue
				if (!bShortDump)
					MSTrace.WriteLine( _trace, TraceEventType.Information, string.Format("MS:{0} [{1}] --- Queue dump start", sPrefix, Convert.ToString(thread)));

				// Iterate and ToString each item in the priority queue

				int j=0;
				foreach (object request in _list)
					{ 
					if (bShortDump)
						{
						StatusRequest r = request as StatusRequest;
						Buffer2.AppendFormat("{0}({1}),", r.ModelerName, ShortPriorityString(r.Priority)); 
						}
					else
						{
						Buffer = new System.Text.StringBuilder();
						// j numbers items from 0 in list order, so index 0 is the next request
						// Dequeue would return.
						Buffer.AppendFormat("MS:{0} [{1}] Queue item {2}:", sPrefix, Convert.ToString(thread), Convert.ToString(j++));
						Buffer.AppendFormat(" [{0}]", (request as StatusRequest).ToString() );
						MSTrace.WriteLine( _trace, TraceEventType.Information, Buffer.ToString() );
						}
					}

				if (!bShortDump)
					MSTrace.WriteLine( _trace, TraceEventType.Information, string.Format("MS:{0} [{1}] --- Queue dump end", sPrefix, Convert.ToString(thread)));
				else
					MSTrace.WriteLine( _trace, TraceEventType.Information, Buffer2.ToString() );
				}
			else
				{
				// When the list is empty, the short form still writes the header line, which then
				// ends right after the count.
				MSTrace.WriteLine( _trace, TraceEventType.Information, string.Format("MS: [{0}] * Queue is empty *", Convert.ToString(thread)));
				if (bShortDump) 
					MSTrace.WriteLine( _trace, TraceEventType.Information, Buffer2.ToString() );
				}
			}

		finally
		{
			_queueMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Counts queued requests whose ModelerName equals the given request's name, using ordinal
		/// string comparison; Priority and other fields are ignored. The request passed in does not
		/// have to be in the queue itself.
		/// </summary>
		public int NumTimesInQueue(StatusRequest request)
		{
			int count = 0;
			string sModelerName = request.ModelerName;
			try
				{
				_queueMutex.WaitOne();
				foreach (StatusRequest sr in _list)
					{
					if (sr.ModelerName.Equals(sModelerName))
						{
						++count;
						}
					}
				}
			finally
				{
				_queueMutex.ReleaseMutex();
				}
			return count;
		}

	/// <summary>
	/// Finds the first queued request with this ModelerName, removes it, gives it the new priority
	/// and delegate, and reinserts it by the same rule as Enqueue. The request therefore lands
	/// behind others of equal priority even if it was ahead of them before. Returns whether a match
	/// was found; an exception is logged, and the result still reflects bFound.
	/// </summary>
	public bool SetItemPriority(string sModelerName, StatusPriority priority, ModelServerTypes.ModelerStatusHandler statusDelegate)
	{
		int i,j;
		bool bFound = false;

		StatusRequest sr = null;

		try
		{
			_queueMutex.WaitOne();

			// For each item on the queue, find the ModelerName
			i=0;
			// bFound ends the scan after the first match, so later requests with the same name
			// keep their old priority and delegate.
			while( ( i < _list.Count ) && ( bFound == false ) )
			{
				sr = (StatusRequest)_list[i];
				if (sr.ModelerName.Equals(sModelerName))
					{ 
					bFound = true;

					// Now reset the priority of this request
					_list.RemoveAt(i);
					sr.Priority = priority;	     // Set the new priority
					sr.StatusDelegate = statusDelegate;  // Set the new delegate

					// Insert at end of queue we we place in order by priority 
					j = 0;
					while( (j < _list.Count) && (sr.Priority <= ((StatusRequest)_list[j]).Priority) ) ++j;
					_list.Insert(j, sr);	
					}
				i++;
				}
			}

		catch (Exception e)
			{
			MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS:chpri ***** Exception in requeue [{0}]", e.Message )); 
			}

		finally
		{
			// sr is only dereferenced when a match was found; otherwise it may be null or a
			// non-matching item.
			if (bFound)
				{
				MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS:chpri finally, sr={0}, found=TRUE", sr.ToString() ) ); 
				DumpDebug(true, "chpri" ); 
				}
			else 
				MSTrace.WriteLine( _trace, TraceEventType.Information, String.Format("MS:chpri finally, found=FALSE" ) ); 
			_queueMutex.ReleaseMutex();	
		}
	return bFound;
	}

	private string PriorityString(StatusPriority priority)
	{
		return priority.ToString();
	}

	/// <summary>
	/// Returns one letter for the short dump; any other StatusPriority value gives null, which
	/// AppendFormat writes as an empty string.
	/// </summary>
	private string ShortPriorityString(StatusPriority priority)
	{
		string s = null;
		switch( priority )
		{
			case StatusPriority.Low:
				s = "L";
				break;
			case StatusPriority.Medium:
				s = "M";
				break;
			case StatusPriority.High:
				s = "H";
				break;
		}
		return s;
	}
	#endregion

	#region Protected IDisposable members
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Destructor();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}

// QueueUnloader class
public partial class QueueUnloader : IDisposable
	{ 
	private static int _numinst = 0;
	private int _inst;
	private TraceSource _trace = null;
	/// <summary>
	/// Supplied from outside through the Queue property; Dispose does not dispose it.
	/// </summary>
	private StatusQueue m_Queue;
	/// <summary>
	/// Static, so a single settings collection is shared by every QueueUnloader; it starts null.
	/// </summary>
	public static System.Configuration.KeyValueConfigurationCollection AppSettings = null;
	private System.Threading.Thread _thStatus = null;
	private int _debugPause;
	private string _tempPath;
	private string _modelerTypes;
	private RemoteNotify.StatusNotification _statusNotify;


	#region Constructor/Destructor

	/// <summary>
	/// DebugPause starts at 0 and the modeler restriction list as empty; Queue, TempPath and
	/// StatusNotify stay unset until assigned.
	/// </summary>
	public QueueUnloader()
	{
		++_numinst;
		_inst = _numinst;
		_trace = new TraceSource("TraceMSTimer", SourceLevels.Error);
		_debugPause = 0;
		_modelerTypes = "";
		
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine( _trace, TraceEventType.Verbose, String.Format("MS: [{0}] QueueUnloader::QueueUnloader() constructor # {1}", Convert.ToString(thread), Convert.ToString(_inst)));
	}


	// Destructor
	private void Destructor()
	{
		int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
		MSTrace.WriteLine( _trace, TraceEventType.Verbose, String.Format("MS: [{0}] QueueUnloader::QueueUnloader() destructor #{1}", Convert.ToString(thread), Convert.ToString(_inst)));
		try 
		{ 
			// Kill our thread
			System.Threading.Thread t = _thStatus;
			// Aborts the stored status thread if there is one; the copy in t keeps the null check
			// and the call on the same reference.
			if (t != null) t.Abort();

			// Drops this object's reference to the notifier without disposing it.
			_statusNotify = null;
		}

		catch (Exception e)
		{
			MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: [{0}] ***** Exception in QueueUnloader destructor: [{1}]", Convert.ToString(thread), e.Message )); 
		}
	}
	#endregion


	#region Queue helper functions
	public StatusQueue Queue
	{
		get { return m_Queue; }
		set { m_Queue = value;}
	}

	public int DebugPause
	{
		get { return _debugPause; }
		set { _debugPause = value; }
	}


	public string TempPath
	{
		get { return _tempPath; }
		set { _tempPath = value; }
	}

	public RemoteNotify.StatusNotification StatusNotify
	{
		get { return _statusNotify; }
		set { _statusNotify = value; }
	}


	/// <summary>
	/// Write-only: the value is kept in _modelerTypes and has no getter.
	/// </summary>
	public string ModelerRestrictList
	{
		set { _modelerTypes = value; }
	}
	#endregion
	#region Debugging functions

	private string PriorityString(StatusPriority priority)
	{
		return priority.ToString();
	}
	#endregion
	#region Protected IDisposable members
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Destructor();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}

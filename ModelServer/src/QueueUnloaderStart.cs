using System;
using System.Diagnostics;
using System.Threading;
using ModelServerTypes;

/// <summary>
/// The worker loop of the QueueUnloader thread.
/// </summary>
public partial class QueueUnloader
{
	/// <summary>
	/// Waits for requests, takes them off the queue in priority order and runs a StatusWorker
	/// for each; the worker hands its result to the request's delegate. Runs until the thread is
	/// aborted.
	/// </summary>
	public void Start()
	{
		_thStatus = Thread.CurrentThread;
		int thread = _thStatus.ManagedThreadId;
		MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] -> QueueUnloader::Start #{1}", Convert.ToString(thread), Convert.ToString(_inst)));
		try
		{
			while (true)
			{
				m_Queue.WaitForNonEmpty();
				StatusRequest request = m_Queue.Dequeue();
				if (request == null)
					continue;

				StatusWorker worker = new StatusWorker();
				try
				{
					worker.ModelerName = request.ModelerName;
					worker.ModelerIP = request.ModelerIP;
					worker.Source = request.Source;
					worker.TempPath = _tempPath;
					worker.StatusNotify = _statusNotify;
					worker.ModelerRestrictList = _modelerTypes;
					if (request.StatusTimeoutMS > 0)
						worker.StatusTimeoutMS = request.StatusTimeoutMS;
					if (request.StatusDelegate != null)
						worker.ModelerStatus += request.StatusDelegate;
					MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] QueueUnloader working on [{1}] ({2})", Convert.ToString(thread), request.ToString(), PriorityString(request.Priority)));
					worker.GetStatusAsynch();
				}
				finally
				{
					worker.Dispose();
					request.Dispose();
				}

				if (_debugPause > 0)
					Thread.Sleep(_debugPause);
			}
		}
		catch (ThreadAbortException)
		{
			MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] QueueUnloader::Start ending", Convert.ToString(thread)));
		}
	}
}

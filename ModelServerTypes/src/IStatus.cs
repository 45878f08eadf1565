using System;

namespace ModelServerTypes
{
	/// <summary>
	/// Values rise with detail, from Off at 0 to Verbose at 4.
	/// </summary>
	public enum MSTLev
	{
		Off=0,
		Error=1,
		Warning=2,
		Info=3,
		Verbose=4
	};

	// Delegate defining the parameters of the asynchronous status event Modeler exposes. 
	public delegate void ModelerStatusHandler(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source);

	// Interface that gets implemented by all the Modeler Status servers
	public interface IStatus
	{
		// Synchronous Get Status method that either retrieves data from the specified file
		// or obtains a fresh set of data from the modeler.
		void GetXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength);

        // Returns true if a cache exists; False if no cache found. Caller may wish to follow up with GetXmlStatusSynch method.
        bool GetCachedXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength); 

		// Asynchronous get status method. Does not wait for modeler response.
		// Asynchronous event will receive results or error.
		void GetXmlStatusAsynch(string ModelerName, string ModelerIP);

		// Get cached data as quickly as possible based on user subscriptions
		void GetCachedStatusAsynchAll();

		// Called to clean up threads, closes sockets. After calling
		// DoDispose, do not call other methods.
		// A number of sockets are left open and
		// connections to the Modeler left hung if this method is not called.
		void DoDispose();

		// To fire the asynchronous modeler status event, you must broadcast the event
		// through a delegate.  Also listen for the status event after subscribing.
		event ModelerStatusHandler ModelerStatusEvent;

		// Subscriptions
		void Subscribe(string CurrentModeler, string ImmediateModeler);
		/// <summary>
		/// Overloads of the two-argument Subscribe above, taking fewer modeler names.
		/// </summary>
		void Subscribe(string CurrentModeler);
		void Subscribe();
		void Unsubscribe();
		void UnsubscribeSynch();
		void SubscriptionChangeCurrentModeler(string ModelerName);
		void SubscriptionReset(string CurrentModeler);

		/// <summary>
		/// Both intervals can be read and set on every implementation.
		/// </summary>
		System.TimeSpan SlowInterval{get; set;}
		System.TimeSpan FastInterval{get; set;}
		string Version {get;}

		// Notification
		void SetNotifySettings(NotifySettings settings);
		/// <summary>
		/// Error text comes back through ErrorString by reference, not as a return value.
		/// </summary>
		void TestNotify(string TestSubject, string TestMessage, NotifySettings Settings, ref string ErrorString);
		void SetDisplayUnits(string DisplayUnits);
	}//IStatus
}//ModelServerTypes

/*
 * Relays device add and remove notifications to subscribers of a remotable ModelerList through its
 * DeviceAdded and DeviceRemoved events, and wraps the Application event log. OnDeviceAdded and
 * OnDeviceRemoved write a debug line and then raise the matching event with the device string
 * unchanged.
 */
using System;
using System.Diagnostics;
using ModelServerTypes;

////////////////////////////////////////////////////////////////////////////////
// Delegates used by this assembly and NOT exported to unmanaged code.
////////////////////////////////////////////////////////////////////////////////
public delegate void delDeviceAddRemove(string sNotify);

/// <summary>
/// Wraps an EventLog bound to the Application log; EvtSource reads and changes the source name
/// attached to that log object.
/// </summary>
public class ModelServerIO
{
	public ModelServerIO()
	{
		m_Evt = new EventLog("Application");
		m_Evt.Source = "Model Server Service";
	}

	public string EvtSource
	{
		get { return m_Evt.Source; }
		set { m_Evt.Source = value; }
	}


	private EventLog m_Evt = null;
}


////////////////////////////////////////////////////////////////////////////////
// ModelerList class 
////////////////////////////////////////////////////////////////////////////////
public partial class ModelerList : MarshalByRefObject, IModelerList, IDisposable 
{
// Static / Global data
static public delDeviceAddRemove pdelOnDeviceAdded = null;
static public delDeviceAddRemove pdelOnDeviceRemoved = null;


	#region IModelerList members
	#region Delegate type for our OnDeviceAdded and OnDeviceRemoved events

	public virtual event DeviceAddRemoveHandler DeviceAdded = null;
	 [System.Runtime.CompilerServices.SpecialName]
	 protected virtual void raise_DeviceAdded(string sDevice) 
	 {
		  // Copying the event to a local before the null check means that a handler removed by
		  // another thread between the check and the call cannot cause a null invocation.
		  DeviceAddRemoveHandler handler = DeviceAdded;
		  if ((handler != null)) {
			  handler(sDevice);
		  }
	 }
	public virtual event DeviceAddRemoveHandler DeviceRemoved = null;
	 [System.Runtime.CompilerServices.SpecialName]
	 protected virtual void raise_DeviceRemoved(string sDevice) 
	 {
		  // Uses the same local-copy pattern as raise_DeviceAdded.
		  DeviceAddRemoveHandler handler = DeviceRemoved;
		  if ((handler != null)) {
			  handler(sDevice);
		  }
	 }
	 #endregion
	#endregion

#region Destructor
	private void Destructor() 
		{ 	
		System.Diagnostics.Debug.WriteLine("MS: ModelerList::ModerList() destructor");
		}
	#endregion
  
	#region Functions 
	/// <summary>
	/// Each call writes a debug line and then forces a full garbage collection of all generations.
	/// </summary>
	public void Ping() { System.Diagnostics.Debug.WriteLine("MS: -> ModelerList::Ping"); GC.Collect(); }

	#region OnIDspUpdate
	/// <summary>
	/// With no subscribers, nothing is raised beyond the debug line.
	/// </summary>
	public void OnDeviceAdded(string sDevice)
		{
		System.Diagnostics.Debug.WriteLine("MS: -> ModelerList::OnDeviceAdded() firing DeviceAdded event");
		raise_DeviceAdded(sDevice);
		}

	public void OnDeviceRemoved(string sDevice)
		{ 
		System.Diagnostics.Debug.WriteLine("MS: -> ModelerList::OnDeviceRemoved() firing DeviceRemoved event");
		raise_DeviceRemoved(sDevice);
		}
	#endregion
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

	#region Private Data Members
	private ModelServerIO msio = null;
	private bool bLogClientAPI;
	#endregion
	}

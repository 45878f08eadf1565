namespace ModelServerTypes
{
	/// <summary>
	/// One handler type serves both DeviceAdded and DeviceRemoved, passing the affected device
	/// string.
	/// </summary>
	public delegate void DeviceAddRemoveHandler (string sDevice);

	// The methods of communication by which external apps may communicate with
	// IModelerList implementations.
	public interface IModelerList
	{
		// Return the list of known modeler devices, see IDevSerializer for a specification of the device string.
		string GetDevices();

		// Return a particular device's IP, model and serial number
		void GetDeviceInfo(string ModelIdentifier, ref string IPAddress, ref string Model, ref string Serial);

		// Asynchronous event raised when a device is added to the list.
		event DeviceAddRemoveHandler DeviceAdded;

		// Asynchronous event raised when a device is removed from the list.
		event DeviceAddRemoveHandler DeviceRemoved;
	}
}

using System;
using System.Text;

/// <summary>
/// The printers found on the network, as the status engine (spdq) reports them.
/// </summary>
public partial class ModelerList
{
	/// <summary>
	/// "&lt;ModelerNames&gt;udn,udn,...&lt;/ModelerNames&gt;": the UDNs of the printers found, from
	/// the engine command "getDeviceList" (its reply is the comma-separated UDNs).
	/// </summary>
	public virtual string GetDevices()
	{
		StringBuilder sb = new StringBuilder(4096);
		Module1.doSpdqCmd("getDeviceList", sb, sb.Capacity);
		return string.Format("<ModelerNames>{0}</ModelerNames>", System.Security.SecurityElement.Escape(sb.ToString().Trim()));
	}

	/// <summary>
	/// The address, model and serial number of a printer found, from the engine command
	/// "getDeviceInfo {udn}" (reply: "ip model serial"). An unknown UDN leaves them empty.
	/// </summary>
	public virtual void GetDeviceInfo(string ModelIdentifier, ref string IPAddress, ref string Model, ref string Serial)
	{
		StringBuilder sb = new StringBuilder(512);
		Module1.doSpdqCmd(string.Format("getDeviceInfo {{{0}}}", ModelIdentifier), sb, sb.Capacity);
		string[] fields = sb.ToString().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		IPAddress = (fields.Length > 0) ? fields[0] : "";
		Model = (fields.Length > 1) ? fields[1] : "";
		Serial = (fields.Length > 2) ? fields[2] : "";
	}
}

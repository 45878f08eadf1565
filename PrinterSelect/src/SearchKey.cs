namespace PrinterSelect
{
	/// <summary>
	/// Which field of a modeler.setup entry a lookup or delete matches on; NONE matches nothing.
	/// </summary>
	public enum SearchKey
	{
		NONE,
		Name,
		IP,
		UDN
	}

	/// <summary>
	/// How ListViewItemComparer reads a column: as text, as a volume ("6.015 in³") or as a
	/// duration ("12:31", "1:05 (40%)").
	/// </summary>
	public enum NumType
	{
		NotNumber,
		Duration,
		Volume
	}
}

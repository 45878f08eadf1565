/// <summary>
/// Priority of a status request. StatusQueue keeps higher values first: High (a printer asked
/// for now), Medium (the current printer, fast timer), Low (the other printers, slow timer).
/// </summary>
public enum StatusPriority
{
	Low = 1,
	Medium = 2,
	High = 3
}

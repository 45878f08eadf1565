using System;

namespace ModelServerTypes
{
	// Delegate
	public delegate void TimerTickHandler(string TimerName);
}//ModelServerTypes

namespace commonnet {
	/// <summary>
	/// Values are implicit and sequential, so inserting or reordering a member shifts every later
	/// number noted in the trailing comments.
	/// </summary>
	public enum ModelerState {
		Connecting, Building, //0,1
		Pause, Disconnected, Upgrade, //2, 3, 4
		Rebooting, PartDone, PendingStart, //5, 6, 7
		AutoChangeover, CoolDown, OutOfMaterial, //8, 9, 10
		Idle, WaitingForPart, Calibrating, //11, 12, 13
		InvalidModeler, RecheckingModelerType, //14, 15
		ModelerNeedsSetup, Maintenance, Error, //16, 17, 18
		/// <summary>
		/// UNKNOWN stays last so existing numbers never move.
		/// </summary>
		UNKNOWN, //19

		// Spellings used by other parts for the same states (no new numbers).
		Build = Building,
		Unknown = UNKNOWN,
		Busy = Connecting,
		Abort = Error,
		InvalidConfiguration = InvalidModeler,
		InvalidConfig = InvalidModeler,
		Scanning = Upgrade
	}
}

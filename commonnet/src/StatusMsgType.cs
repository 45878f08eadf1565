namespace commonnet {
	/// <summary> The type of status messages that can be supplied to the StatusBarParts.StatusBarPartsProgress object </summary>
	public enum StatusMsgType {
		/// <summary> An informational message </summary>
		Info,
		/// <summary> A warning message indicating a possible problem </summary>
		Warning,
		/// <summary> An error message indicating that problem is occurring </summary>
		Error,

		// Spellings used by other parts for the same kinds
		Normal = Info,
		NORMAL = Info,
		NONE = Info,
		WARN = Warning,
		BAD = Error,
		ERR = Error
	}
}

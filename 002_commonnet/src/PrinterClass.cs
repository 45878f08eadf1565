namespace commonnet {
	/// <summary>
	/// Enumerator for all printer types
	/// </summary>
	public enum PrinterClass {
		/// <summary>
		/// Values default to 0, 1, 2 in declared order.
		/// </summary>
		DClass, PClass, TClass
	}
}

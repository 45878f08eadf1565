namespace commonnet {
	/// <summary>
	/// Enumerator for all printer types
	/// </summary>
	public enum PrinterClass {
		/// <summary>
		/// Values default to 0, 1, 2 in declared order.
		/// </summary>
		DClass, PClass, TClass,

		// Product-line names for the same classes: the desktop "bot" printers are P class,
		// Fortus printers are T class.
		Bot = PClass,
		Fortus = TClass
	}
}

namespace PrinterOptions
{
	/// <summary>
	/// The pack events of the General tab's options (PrinterOptionsControl, in the program's
	/// window): a layer resolution change asks whether parts are packed and whether they still fit
	/// it, and clears the pack when they don't. They live here, beside the packing control that
	/// answers them, because the window's assembly references this one and not the other way.
	/// </summary>
	public static class PrinterOptionsEvents
	{
		public delegate void ClearPackEventHandler();
		public static event ClearPackEventHandler ClearPackEvent;

		public delegate int PartsInPackEventHandler();
		public static event PartsInPackEventHandler PartsInPackEvent;

		public delegate bool PackCompatibleEventHandler();
		public static event PackCompatibleEventHandler PackCompatibleEvent;

		public static void raise_ClearPackEvent()
		{
			ClearPackEventHandler handler = ClearPackEvent;
			if (handler != null)
			{
				handler();
			}
		}

		/// <summary>With no packing control listening there are no parts.</summary>
		public static int raise_PartsInPackEvent()
		{
			PartsInPackEventHandler handler = PartsInPackEvent;
			return (handler != null) ? handler() : 0;
		}

		/// <summary>With no packing control listening the pack counts as compatible.</summary>
		public static bool raise_PackCompatibleEvent()
		{
			PackCompatibleEventHandler handler = PackCompatibleEvent;
			return (handler != null) ? handler() : true;
		}
	}
}

namespace ButtonPanel
{
	/// <summary>
	/// How far the current part has come towards a toolpath file. The order matters: the panel
	/// only ever moves its source back to an earlier stage (ButtonPanelControl.Source).
	/// </summary>
	public enum PrintSource
	{
		Stl,
		PartSlices,
		Slices,
		Toolpath,
		Cmb,
		SavedToolpath,

		// The spellings the main window uses: an open STL, or the toolpath files of the pack.
		STL = Stl,
		PACK = Cmb
	}

	/// <summary>
	/// Where the result of Print goes.
	/// </summary>
	public enum PrintDestination
	{
		Modeler,
		Pack,
		Process,
		Cmb,

		// The main window's spelling for the pack file.
		PACKFILE = Pack
	}

	/// <summary>
	/// What Print asks of the pack, and what the packing control is asked to do through
	/// ButtonPanelControl.PrinterPackingEvent. The packing control names sending the pack
	/// "Download", scheduling it "DownloadLater" and clearing it "Clear".
	/// </summary>
	public enum PackOperation
	{
		SendPack,
		AddToSchedule,
		ClearPack,
		SaveCmb,
		PreprintPack,
		ADDTOPACK,

		Download = SendPack,
		DOWNLOAD = SendPack,
		DownloadLater = AddToSchedule,
		Clear = ClearPack
	}

	/// <summary>
	/// The tab (or host control) the panel is working for.
	/// </summary>
	public enum CommandContext
	{
		General,
		Orient,
		Packing,
		Status,
		Schedule,
		Services,
		Events_Lite,

		// The main window's spellings.
		GENERAL = General,
		ORIENT = Orient,
		PACKING = Packing,
		STATUS = Status,
		SCHEDULE = Schedule,
		SERVICES = Services,
		// The packing control's spelling.
		Pack = Packing
	}
}

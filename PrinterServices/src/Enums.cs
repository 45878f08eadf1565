namespace PrinterServices
{
	/// <summary>
	/// What a file sent to the printer in upgrade mode installs: new printer software, or a
	/// licence file.
	/// </summary>
	public enum UpgradeType
	{
		Software,
		License
	}

	/// <summary>
	/// The pictures TClassInfoForm shows in place of a printer picture; the value is the index
	/// of the picture in its error image list.
	/// </summary>
	public enum ePictureErrorMessages
	{
		PictureNotAvailable = 0
	}
}

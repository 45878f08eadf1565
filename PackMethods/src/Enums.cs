namespace PackMethods
{
	/// <summary>
	/// Pixel format of a stored CMB image.
	/// </summary>
	public enum CmbImageType
	{
		cmbImgPbgra32
	}

	/// <summary>
	/// What a stored CMB image shows.
	/// </summary>
	public enum CmbImageContent
	{
		cmbImg2DComposite
	}

	/// <summary>
	/// How reading a CMB header went.
	/// </summary>
	public enum CmbInfoStatus
	{
		Success,
		FileNotFound,
		ReadFailed
	}

	/// <summary>
	/// The engine's slicerType of a CMB (getCmbInfo): 0 constant slice height, 1 adaptive.
	/// </summary>
	public enum SlicerType
	{
		slicerConst,
		CMB_IS_ADAPTIVE
	}

	/// <summary>
	/// The towerType of a CMB (getCmbInfo) and of a pack (makeSacrificeCMB): 0 is an ordinary part,
	/// so a pack with no tower; a sacrificial tower, or a purge tower (the options dialog's
	/// spelling INSTANCE).
	/// </summary>
	public enum CmbTowerType
	{
		cmbTowerNone,
		cmbIsSacrificialPart,
		cmbIsPurgePart,

		cmbNoSacPartPresent = cmbTowerNone,
		INSTANCE = cmbIsPurgePart
	}
}

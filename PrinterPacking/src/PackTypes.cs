using System;

namespace PrinterPacking
{
	/// <summary>
	/// The outcome of a pack operation (adding, copying, checking, saving or sending parts).
	/// PrinterPackingControl.reportPackErrors turns each into its message.
	/// </summary>
	public enum PackErrorCode
	{
		NO_ERROR = 0,
		MISSING_CMB,
		NO_CMB_FILE_OPEN,
		PRODUCT_TYPE_INCOMPATIBLE,
		PRODUCT_TYPE_MATERIAL_INCOMPATIBLE,
		LAYER_THICKNESS_INCOMPATIBLE,
		MATERIAL_INCOMPATIBLE,
		SUPPORT_MATERIAL_INCOMPATIBLE,
		PART_TIP_INCOMPATIBLE,
		SUPPORT_TIP_INCOMPATIBLE,
		BUILD_LMODE_INCOMPATIBLE,
		BUILD_STYLE_INCOMPATIBLE,
		Z_SHRINK_INCOMPATIBLE,
		SLICER_STYLE_INCOMPATIBLE,
		SLICER_STYLES_BOTH_ADAPTIVE,
		OLDER_INCOMPATIBLE,
		COMPATIBLE_VERSION_TOO_OLD,
		ADD_LOCK_CMB_TO_PACK,
		ADD_CMB_TO_LOCKED_PACK,
		OVERLAPS_PACKING_AREA,
		OVERLAPS_PACKING_VARIABLE_WIDTH,
		PACKING_INTERSECT,
		VARIABLE_HEIGHT_MAX,
		ABOVE_ENVELOPE,
		BELOW_ENVELOPE,
		LEFT_OF_ENVELOPE,
		RIGHT_OF_ENVELOPE,
		OUTSIDE_ENVELOPE,
		FILE_MOD_TIME_WRONG,
		SEND_REJECTED,
		SEND_FAILED,
		PRINT_CANCELED
	}

	/// <summary>
	/// What an overlap question is about: a part being added, or copies being made.
	/// </summary>
	public enum OverlapAction
	{
		AddCmb,
		CopyCmb
	}

	/// <summary>
	/// The result of a pack check with what the messages show: the value the pack (or printer)
	/// requires, the value the part has, and the part's size when it doesn't fit (CMBMismatch).
	/// </summary>
	public class PackCompatInfo
	{
		public PackErrorCode PackStatus = PackErrorCode.NO_ERROR;
		public bool PriorVersionCMB = false;
		public string ModelerPrereq = "";
		public string CMBPrereq = "";
		public string CMBActual = "";
		public bool CMBMismatch = false;
		public double CmbXSize = 0.0;
		public double CmbYSize = 0.0;
	}

	/// <summary>
	/// Asks the packing control whether a tower goes into the pack, how tall it is (inches) and
	/// whether it is full height.
	/// </summary>
	public delegate void SacPartParamDelegate(ref bool useFlag, ref double towerHeight, ref bool fullHeightFlag);

	/// <summary>
	/// Turns a CMB build mode ("fine", "draft", ...) into the text shown for it.
	/// </summary>
	public delegate string BuildModeStringHandler(string buildMode);

	/// <summary>
	/// Checks on CMB header values.
	/// </summary>
	public class cmbUtil
	{
		/// <summary>The room for a comment in a CMB header, in characters.</summary>
		public const int MaxCommentSize = 500;

		/// <summary>
		/// The comment as it fits in a CMB header: cut to the header's 499 characters (and its
		/// terminator). A null comment gives "".
		/// </summary>
		public static string CmbCheckCommentSize(string comment)
		{
			if (comment == null)
			{
				return "";
			}
			return comment.Length < MaxCommentSize ? comment : comment.Substring(0, MaxCommentSize - 1);
		}
	}
}

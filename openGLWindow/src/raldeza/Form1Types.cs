using System;
using System.Drawing;
using System.Windows.Forms;

namespace raldeza
{
    /// <summary>
    /// The commands of the command line (and of a command line handed on at run time, REBOOT),
    /// run by Form1.ProcessCommand.
    /// </summary>
    public enum CommandOpcode
    {
        ADD_TO_PACK,
        STL,
        SET_STL_UNITS,
        SCALE,
        ROTATE_X,
        ROTATE_Y,
        ROTATE_Z,
        COPIES,
        SET_3D_PRINTER,
        PRINT,
        EXIT,
        MINIMIZE,
        REBOOT,
        STL_LOG,
        SLICE_HEIGHT,
        PART_INTERIOR,
        SUPPORT_FILL,
        CMB_GENERAL,
        CMB_FILENAME,
        CMB_LIST,
        CMB_OVERWRITE,
        CMB_CL_RETAINTOWER,
        CMB_CL_TOWERHEIGHT
    }

    /// <summary>
    /// How an STL is opened: OPEN keeps the pack, INSERT (File > New) clears it first.
    /// </summary>
    public enum StlMode
    {
        OPEN,
        INSERT
    }

    /// <summary>
    /// How a file goes to the pack; the value is the number of copies added.
    /// </summary>
    public enum PrintMode
    {
        PRINT = 0,
        PACK = 1
    }

    /// <summary>
    /// SILENT: the check at start; MENU: Help > Check for Updates.
    /// </summary>
    public enum UpdateCheckType
    {
        SILENT,
        MENU
    }

    /// <summary>
    /// The main window's own section of the settings file.
    /// </summary>
    [Serializable]
    public class Form1Settings
    {
        public string DisplayUnits;
        public string[] MruNames;
        public Point Location;
        public Size WindowSize;
        public Size DocSize;
        public FormWindowState WindowState;
        public bool ShadeToolpaths;
        public bool DynamicHelp;
        /// <summary>"STL": CMB files go beside the STL; "DIR": into CmbSaveDirectory.</summary>
        public string CmbSaveLocation;
        public string CmbSaveDirectory;
        public bool AllowTClassDownload;
        public bool AllowPMDAcroSharing;
        public bool AllowVT2Sharing;
        public bool AllowNoneRequiredTower;
        public bool AllowUnknownMaterialDownload;

        /// <summary>The settings of a first run.</summary>
        public Form1Settings()
        {
            DisplayUnits = "";
            MruNames = new string[] { "", "", "", "" };
            Location = Point.Empty;
            WindowSize = Size.Empty;
            DocSize = Size.Empty;
            WindowState = FormWindowState.Normal;
            ShadeToolpaths = false;
            DynamicHelp = true;
            CmbSaveLocation = "STL";
            CmbSaveDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
    }

    /// <summary>
    /// The sizes the main window lays itself out with: the minimum sizes with and without the
    /// dynamic help (larger at 120 DPI), and the sizes remembered while help opens and closes.
    /// </summary>
    public class Form1Sizes
    {
        // These RGB color equivalents are in both Form1 and Form1Sizes
        public static readonly Color ColorDimension = Color.FromArgb(236, 27, 46);
        public static readonly Color ColorDesignjet = Color.FromArgb(79, 175, 0);

        private static readonly Size _minimum96 = new Size(900, 720);
        private static readonly Size _minimumHelp96 = new Size(1196, 720);
        private static readonly Size _minimum120 = new Size(1125, 900);
        private static readonly Size _minimumHelp120 = new Size(1495, 900);

        public bool Is120DPI;
        public Size ActualAutoScaleBase;
        public int WindowMargin;
        public Size RightSize;
        public int MaxContainerSize;
        public Size DocSize;

        public Form1Sizes()
        {
            RightSize = new Size(_minimumHelp96.Width - _minimum96.Width, 0);
            MaxContainerSize = 296;
        }

        /// <summary>Smallest window without the dynamic help.</summary>
        public Size MinimumSize
        {
            get { return Is120DPI ? _minimum120 : _minimum96; }
        }

        /// <summary>Smallest window with the dynamic help open.</summary>
        public Size MinimumSizeHelp
        {
            get { return Is120DPI ? _minimumHelp120 : _minimumHelp96; }
        }
    }
}

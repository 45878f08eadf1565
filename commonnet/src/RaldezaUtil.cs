using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Which product the program runs as. It is read from the appSettings key "ApplicationID"
    /// of the program's configuration (INSIGHT when not set).
    /// </summary>
    public enum ApplicationID
    {
        INSIGHT,
        OBDAVIA,
        CataView,
        CatalystEX,
        Designjet,
        Designjet3D,
        Designjet3DBrowser,
        Pelnodex3D,
        Melmedex,
        TopModelerTeam,
        WaveFrontClient
    }

    /// <summary>
    /// Global helpers of the program: its string tables, which product it runs as, its folders,
    /// and the localized forms of times.
    /// </summary>
    public class RaldezaUtil
    {
        private static ResourceManager _rmApp;
        private static ResourceManager _rmStr;
        private static ResourceManager _rmPucApp;
        private static bool _appIdRead;
        private static ApplicationID _appId = ApplicationID.INSIGHT;
        private static bool _cultureRead;
        private static CultureInfo _uiCultureOverride;
        private static bool _clExit;

        #region String tables

        /// <summary>Texts of the program's screens (captions, titles, messages).</summary>
        public static ResourceManager GetApplicationResources()
        {
            ApplyUICultureOverride();
            if (_rmApp == null)
            {
                _rmApp = new ResourceManager("commonnet.Resources.Application", typeof(RaldezaUtil).Assembly);
            }
            return _rmApp;
        }

        /// <summary>Shorter strings: status-bar messages, states, column headers, units.</summary>
        public static ResourceManager GetStringResources()
        {
            ApplyUICultureOverride();
            if (_rmStr == null)
            {
                _rmStr = new ResourceManager("commonnet.Resources.Strings", typeof(RaldezaUtil).Assembly);
            }
            return _rmStr;
        }

        /// <summary>Texts of the engines' messages and progress (keyed by the engine's message).</summary>
        public static ResourceManager GetPucApplicationResources()
        {
            ApplyUICultureOverride();
            if (_rmPucApp == null)
            {
                _rmPucApp = new ResourceManager("commonnet.Resources.PucApplication", typeof(RaldezaUtil).Assembly);
            }
            return _rmPucApp;
        }

        /// <summary>
        /// True when the configuration names a UI culture (appSettings "UICulture") that the
        /// string tables are to be read in, whatever the system's language.
        /// </summary>
        public static bool UseUICultureOverride
        {
            get { return UICultureOverride != null; }
        }

        public static CultureInfo UICultureOverride
        {
            get
            {
                if (!_cultureRead)
                {
                    _cultureRead = true;
                    string name = ReadSetting("UICulture");
                    if (!String.IsNullOrEmpty(name))
                    {
                        try
                        {
                            _uiCultureOverride = new CultureInfo(name);
                        }
                        catch (ArgumentException)
                        {
                            _uiCultureOverride = null;
                        }
                    }
                }
                return _uiCultureOverride;
            }
        }

        // The tables are read in the thread's UI culture, so the override is put on the calling
        // thread before a table is handed out.
        private static void ApplyUICultureOverride()
        {
            if (UseUICultureOverride && !Thread.CurrentThread.CurrentUICulture.Equals(UICultureOverride))
            {
                Thread.CurrentThread.CurrentUICulture = UICultureOverride;
            }
        }

        #endregion

        #region Product

        public static ApplicationID GetApplicationID()
        {
            if (!_appIdRead)
            {
                string id = ReadSetting("ApplicationID");
                if (!String.IsNullOrEmpty(id))
                {
                    try
                    {
                        _appId = (ApplicationID)Enum.Parse(typeof(ApplicationID), id.Trim(), true);
                    }
                    catch (ArgumentException)
                    {
                        _appId = ApplicationID.INSIGHT;
                    }
                }
                _appIdRead = true;
            }
            return _appId;
        }

        public static bool IsCatalystEX()
        {
            return GetApplicationID() == ApplicationID.CatalystEX;
        }

        public static bool IsDesignjet3D()
        {
            ApplicationID id = GetApplicationID();
            return id == ApplicationID.Designjet3D || id == ApplicationID.Designjet3DBrowser;
        }

        public static bool IsPelnodex3D()
        {
            return GetApplicationID() == ApplicationID.Pelnodex3D;
        }

        /// <summary>
        /// Set when the program was started with /exit (it ends once the command line's work is
        /// done).
        /// </summary>
        public static void SetCL_exit(bool exit)
        {
            _clExit = exit;
        }

        #endregion

        #region Folders

        /// <summary>
        /// The program's data folder (printer lists, job logs, reports): appSettings "DataDir",
        /// else "Raldeza" under the machine's application data.
        /// </summary>
        public static string StrataDatadir
        {
            get
            {
                string dir = ReadSetting("DataDir");
                if (String.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(MachineDataFolder()), "Raldeza");
                }
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>The folder the program is installed in.</summary>
        public static string Stratadir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/'); }
        }

        /// <summary>
        /// The folder of the user's settings ("Raldeza" under the user's application data); with
        /// allUsers, the one shared by every user. It is made when missing.
        /// </summary>
        public static string GetUserAppDataPath(bool allUsers)
        {
            Environment.SpecialFolder folder = allUsers ? MachineDataFolder() : Environment.SpecialFolder.ApplicationData;
            string dir = Path.Combine(Environment.GetFolderPath(folder), "Raldeza");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }

        // Off Windows the machine-wide folder (/usr/share) can't be written, so the user's own
        // local data folder stands for it.
        private static Environment.SpecialFolder MachineDataFolder()
        {
            return (Environment.OSVersion.Platform == PlatformID.Win32NT)
                ? Environment.SpecialFolder.CommonApplicationData
                : Environment.SpecialFolder.LocalApplicationData;
        }

        /// <summary>
        /// True when a file can be made (and removed) in dir.
        /// </summary>
        public static bool HasWriteAccessToDirectory(string dir)
        {
            try
            {
                string probe = Path.Combine(dir, Path.GetRandomFileName());
                using (FileStream fs = new FileStream(probe, FileMode.CreateNew, FileAccess.Write))
                {
                }
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int QueryDosDevice(string lpDeviceName, StringBuilder lpTargetPath, int ucchMax);

        /// <summary>
        /// Replaces a drive letter made with "subst" by the folder it stands for, so that the path
        /// also means something to a service that runs without the user's drives. Other paths
        /// come back as they are.
        /// </summary>
        public static string TranslatePathWithSubst(string path)
        {
            if (String.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':'
                || Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return path;
            }

            StringBuilder target = new StringBuilder(1024);
            if (QueryDosDevice(path.Substring(0, 2), target, target.Capacity) == 0)
            {
                return path;
            }
            // A subst drive maps to "\??\C:\folder"; real drives map to "\Device\..."
            string dev = target.ToString();
            if (!dev.StartsWith(@"\??\"))
            {
                return path;
            }
            return dev.Substring(4).TrimEnd('\\') + path.Substring(2);
        }

        #endregion

        #region Times

        /// <summary>
        /// "H:MM" or "H:MM:SS" from a printer as the localized "12 hour(s) 31 minutes". Text that
        /// is not such a time is returned as it is.
        /// </summary>
        public static string LocalizeTimeRemaining(string time)
        {
            return LocalizeTime(time);
        }

        /// <summary>
        /// A job's elapsed time, in the same forms as LocalizeTimeRemaining.
        /// </summary>
        public static string LocalizeElapsedTime(string time)
        {
            return LocalizeTime(time);
        }

        private static string LocalizeTime(string time)
        {
            if (String.IsNullOrEmpty(time))
            {
                return time;
            }
            string[] parts = time.Trim().Split(':');
            int hours, minutes;
            if (parts.Length < 2 || parts.Length > 3
                || !Int32.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out hours)
                || !Int32.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out minutes))
            {
                return time;
            }
            return String.Format(GetStringResources().GetString("TimeHoursMinutes"), hours, minutes);
        }

        #endregion

        #region Keyboard

        /// <summary>
        /// Keys that edit text in an entry field (and so must not act as the window's
        /// accelerators while one has the focus).
        /// </summary>
        public static bool IsEntryWidgetKey(Keys key)
        {
            switch (key & Keys.KeyCode)
            {
                case Keys.Delete:
                case Keys.Back:
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the control that has the keyboard focus is a text entry (text box, combo
        /// box, up-down) or a grid.
        /// </summary>
        public static bool IsEntryOrGridWidget()
        {
            Form form = Form.ActiveForm;
            if (form == null)
            {
                return false;
            }
            Control ctl = form.ActiveControl;
            while (ctl is ContainerControl && ((ContainerControl)ctl).ActiveControl != null
                && !(ctl is UpDownBase))
            {
                ctl = ((ContainerControl)ctl).ActiveControl;
            }
            return ctl is TextBoxBase || ctl is ComboBox || ctl is UpDownBase
                || ctl is DataGrid || ctl is DataGridView
                || (ctl != null && (ctl.Parent is DataGrid || ctl.Parent is DataGridView));
        }

        #endregion

        private static string ReadSetting(string key)
        {
            try
            {
                return ConfigurationManager.AppSettings[key];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }
    }
}

using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    /// <summary>
    /// The saved state of a FloatTabPage: docked as a tab (pinned) or floating, and where and how
    /// big its floating form was. Each page's settings class derives from this one.
    /// </summary>
    public class FloatTabPageSettings : OBDAVIA.Utilities.UserSettings
    {
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool TabPinned
        {
            get { return (bool)this["TabPinned"]; }
            set { this["TabPinned"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("CenterParent")]
        public FormStartPosition FloatFormStartPosition
        {
            get { return (FormStartPosition)this["FloatFormStartPosition"]; }
            set { this["FloatFormStartPosition"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("0, 0")]
        public Point FloatFormLocation
        {
            get { return (Point)this["FloatFormLocation"]; }
            set { this["FloatFormLocation"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("720, 640")]
        public Size FloatFormSize
        {
            get { return (Size)this["FloatFormSize"]; }
            set { this["FloatFormSize"] = value; }
        }
    }
}

/*
 * Hides a fixed list of form and control properties from the design-time property grid by removing
 * them, by name, from the property dictionary that ComponentDesigner hands to
 * PostFilterProperties, and then letting the base designer finish its own post-filtering.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;

namespace ILOG.Views.Windows.Forms.Design
{
  /// <summary>
  /// Private.
  /// </summary>
  internal class DialogDesigner : ComponentDesigner
  {
    /// <summary>
    /// Each entry must match a property name exactly, since the names are used as the dictionary
    /// keys to remove.
    /// </summary>
    static readonly string[] toRemove = new string[] {
      "UseWaitCursor",
      "AccessibleDescription", "AccessibleName", "AccessibleRole",
      "BackColor", "BackgroundImage", "BackgroundImageLayout",
      "RightToLeftLayout", "CanRemove",
      "AutoValidate", "ContextMenuStrip", "Padding", "AutoSize",
      "AutoSizeMode", "MainMenuStrip", "Cursor", "Font", "ForeColor",
      "FormBorderStyle", "RightToLeft", "AllowDrop", "ContextMenu",
      "Enabled", "ImeMode",
      "TabStop", "Visible", "CausesValidation", "Anchor", "AutoScale",
      "AutoScroll", "AutoScrollMargin", "AutoScrollMinSize", "Dock",
      "DockPadding", "Location", "MaximumSize", "MinimumSize", "Size",
      "WindowState", "AcceptButton", "CancelButton", "KeyPreview",
      "ControlBox", "HelpButton", "Icon", "IsMdiContainer", 
      "MaximizeBox",
      "Menu", "MinimizeBox", "Opacity", "ShowInTaskbar", "SizeGripStyle",
      "TopMost", "TransparencyKey"
    };

    /// <summary>
    /// Private.
    /// </summary>
    public DialogDesigner() :
      base()
    {
    }

    /// <summary>
    /// Private.
    /// </summary>
    protected override void PostFilterProperties(IDictionary props)
    {
      // The removals happen before the base call, so the base post-filtering only sees the reduced
      // property set.
      foreach (string str in toRemove)
        props.Remove(str);
      base.PostFilterProperties(props);
    }
  }
}

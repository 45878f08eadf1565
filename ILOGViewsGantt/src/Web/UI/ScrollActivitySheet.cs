namespace ILOG.Views.Gantt.Web.UI {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Web.UI;
  using System.Drawing;
  using System.Drawing.Design;

  using ILOG.Views;
  using ILOG.Views.Internal;
  using ILOG.Views.Gantt;
  using ILOG.Views.Gantt.Data;

  // Windows Forms types wrapped by this control
  using ScrollActivitySheetForm = ILOG.Views.Gantt.Windows.Forms.ScrollActivitySheet;
  using ConstraintLinkStyle = ILOG.Views.Gantt.Windows.Forms.ConstraintLinkStyle;
  using DrawConstraintLinkEventHandler = ILOG.Views.Gantt.Windows.Forms.DrawConstraintLinkEventHandler;
  using HitTestConstraintLinkEventHandler = ILOG.Views.Gantt.Windows.Forms.HitTestConstraintLinkEventHandler;

  // <summary>
  // Displays a TimeScale and a ActivitySheet synchronized in time in a Web page.
  // </summary>
  [LicenseProvider(typeof(ILOG.Views.Gantt.ILOGWinFormsLicenseProvider))]
  [ToolboxData("<{0}:ScrollActivitySheet runat=server></{0}:ScrollActivitySheet>")]
  [Designer("ILOG.Views.Gantt.Web.UI.Design.ScrollActivitySheetDesigner")]
  [Description("Displays a TimeScale and a ActivitySheet synchronized in time.")]
  public class ScrollActivitySheet : ScrollGanttSheet {
    /// <summary>
    /// The flag given to the Windows Forms sheet is passed as false for every web instance.
    /// </summary>
    public ScrollActivitySheet() : base(new ScrollActivitySheetForm (false)) { }

    internal new ScrollActivitySheetForm InnerControl {
      get {
        // The base class always holds the ScrollActivitySheetForm handed to it by the constructor,
        // so this cast holds for every instance.
        return (ScrollActivitySheetForm)base.InnerControl;
      }
    }

    #region Additional public properties (see ActivitySheet.cs)

    // <summary>
    // Indicates if the user will handle the painting of constraint
    // links.
    // </summary>
    [ViewStateProperty]
    [DefaultValue(false)]
    [Category("Behavior")]
    [Description("Indicates if the user will handle the painting of constraint links.")]
    public bool ConstraintsOwnerDraw {
      get {
        return InnerControl.ConstraintsOwnerDraw;
      }
      set {
        InnerControl.ConstraintsOwnerDraw = value;
      }
    }

    // <summary>
    // Occurs when the activity sheet draws constraint links in
    // owner draw mode.
    // </summary>
    [Category("Behavior")]
    [Description("Occurs when the activity sheet draws constraint links in owner draw mode.")]
    public event DrawConstraintLinkEventHandler DrawConstraintLink {
      add {
        InnerControl.DrawConstraintLink += value;
      }
      remove {
        InnerControl.DrawConstraintLink -= value;
      }
    }

    // <summary>
    // Occurs when the activity sheet does hit testing on
    // constraint links in owner draw mode.
    // </summary>
    [Category("Behavior")]
    [Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")]
    public event HitTestConstraintLinkEventHandler HitTestConstraintLink {
      add {
        InnerControl.HitTestConstraintLink += value;
      }
      remove {
        InnerControl.HitTestConstraintLink -= value;
      }
    }

    // <summary>
    // The style of constraint links between activities.
    // </summary>
    [ViewStateProperty]
    [DefaultValue(ConstraintLinkStyle.Direct)]
    [Category("Appearance")]
    [Description("The style of constraint links between activities.")]
    public ConstraintLinkStyle ConstraintLinkStyle {
      get {
        return InnerControl.ConstraintLinkStyle;
      }
      set {
        InnerControl.ConstraintLinkStyle = value;
      }
    }

    // <summary>
    // The color of constraint links.
    // </summary>
    [ViewStateProperty]
    [AmbientValue(typeof(Color), "")]
    [Category("Colors")]
    [Description("The color of constraint links.")]
    public Color ConstraintsColor {
      get {
        return InnerControl.ConstraintsColor;
      }
      set {
        InnerControl.ConstraintsColor = value;
      }
    }

    // <summary>
    // Indicates if the ConstraintsColor property should be serialized.
    // </summary>
    // <returns>
    // true if the ConstraintsColor property should be serialized.
    // </returns>
    private bool ShouldSerializeConstraintsColor() {
      // Serialization is decided by the wrapped Windows Forms control's own descriptor, so this
      // control keeps the same rule for when the color counts as set.
      PropertyDescriptor descr = TypeDescriptor.GetProperties(InnerControl)["ConstraintsColor"];
      return descr.ShouldSerializeValue(InnerControl);
    }

    // <summary>
    // Returns the bounds of an activity.
    // </summary>
    // Same as ActivitySheet.getActivityBounds() but offset
    // by Top so that the returned Y is in the referential of
    // the client area of the control.
    public RectangleF GetActivityBounds(IActivity activity) {
      RectangleF result = InnerControl.GanttSheet.GetActivityBounds(activity);
      // The sheet sits below the time scale, so its Top is added to move Y into the control's
      // client area; X is left as is. For example, a bar at Y 10 in a sheet with Top 30 is
      // returned at Y 40.
      result.Y += InnerControl.GanttSheet.Top;
      return result;
    }

    // <summary>
    // Returns the bounds of an activity's bar.
    // </summary>
    // Same as ActivitySheet.getActivityBarBounds() but offset
    // by Top so that the returned Y is in the referential of
    // the client area of the control.
    public RectangleF GetActivityBarBounds(IActivity activity) {
      RectangleF result = InnerControl.GanttSheet.GetActivityBarBounds(activity);
      result.Y += InnerControl.GanttSheet.Top;
      return result;
    }

    // <summary>
    // Returns the bounds of a constraint.
    // </summary>
    // Same as ActivitySheet.getConstraintBounds() but offset
    // by Top so that the returned Y is in the referential of
    // the client area of the control.
    public RectangleF GetConstraintBounds(IConstraint constraint) {
      RectangleF result = InnerControl.GanttSheet.GetConstraintBounds(constraint);
      result.Y += InnerControl.GanttSheet.Top;
      return result;
    }

    #endregion Additional public properties

    #region Additional base implementation

    // <summary>
    // Renders the activity sheet image map.
    // </summary>
    // <param name="writer">The HTML text writer.</param>
    protected override void RenderImageMapAreas(HtmlTextWriter writer) {
      int count = InnerControl.GanttSheet.RowCount;
      Rectangle clipRect = InnerControl.GanttSheet.TimeRectangle;
      // Rows from FirstVisibleRow onward are walked in order; the loop returns at the first row
      // whose top lies below the time area's bottom, since every later row is further down and
      // cannot be seen.
      for (int index = InnerControl.GanttSheet.FirstVisibleRow; index < count; index++) {
        Rectangle rowBounds = InnerControl.GanttSheet.GetRowBounds(index);
        if (rowBounds.Y > clipRect.Bottom) {
          return;
        }
        IActivity activity = InnerControl.GanttSheet.GetActivityAt(index);
        // Rows with no activity are passed over but do not end the loop.
        if (activity != null) {
          // Activities outside the visible time interval are skipped before any tooltip text or
          // bounds are computed.
          if (activity.TimeInterval.Overlaps(VisibleTimeInterval)) {
            string toolTipText = InnerControl.GanttSheet.GetActivityToolTip(activity);
            // An empty tooltip adds no map area, so activities without text produce no hover
            // region.
            if (toolTipText.Length != 0) {
              RectangleF activityBounds =
                  InnerControl.GanttSheet.GetActivityBarBounds(activity);
              Rectangle bounds =
                  Rectangle.Ceiling(activityBounds);
              // Rectangle.Ceiling rounds the float bar bounds up to whole pixels, and intersecting
              // with the time area trims bars that run past the visible region; a bar wholly
              // outside leaves an empty rectangle.
              bounds.Intersect(clipRect);
              // An empty intersection would give a map area of zero size, so such bars get no
              // area.
              if (bounds.Width != 0 && bounds.Height != 0) {
                // The offset is added only after clipping, because TimeRectangle and the bar
                // bounds share the sheet's frame, while the map area must be in the control's
                // client frame.
                bounds.Y += InnerControl.GanttSheet.Top;
                AddToolTipMapArea(writer, bounds, toolTipText, null);
              }
            }
          }
        }
      }
    }

    #endregion Additional base implementation
  }
}

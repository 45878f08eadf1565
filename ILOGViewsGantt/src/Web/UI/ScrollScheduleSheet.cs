/*
 * Hosts a Windows Forms schedule sheet inside a web control and turns its layout into HTML
 * image-map tooltips. The constructor subscribes to three layout events of the inner control, and
 * the handlers re-raise each one with this control as sender. Dispose removes the same handlers
 * before base disposal. Bounds reported by the inner GanttSheet are relative to that sheet, so
 * every rectangle handed out or written to the map is shifted down by the sheet's Top.
 * ActivityLayoutStyle has no storage of its own and reads and writes straight through to the inner
 * control.
 */
namespace ILOG.Views.Gantt.Web.UI {

  /// <summary>
  /// Displays a TimeScale and a ScheduleSheet synchronized in time.
  /// </summary>
  [System.ComponentModel.Designer(
    @"ILOG.Views.Gantt.Web.UI.Design.ScrollScheduleSheetDesigner")]
  [System.ComponentModel.LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [System.ComponentModel.Description("Displays a TimeScale and a ScheduleSheet synchronized in time.")]
  [System.Web.UI.ToolboxData("<{0}:ScrollScheduleSheet runat=server></{0}:ScrollScheduleSheet>")]
  public class ScrollScheduleSheet : ScrollGanttSheet {

    /// <summary>
    /// Constructs a <b>ScrollScheduleSheet</b>.
    /// </summary>
    public ScrollScheduleSheet()
      : base(new ILOG.Views.Gantt.Windows.Forms.ScrollScheduleSheet(false)) {
      // The inner control is built with false, and its events are hooked here so that subscribers
      // to this web control see them; each subscription is matched by a removal in Dispose.
      InnerControl.RowLayoutStyle +=
        new ILOG.Views.Gantt.Windows.Forms.RowLayoutStyleEventHandler(
          InnerControl_RowLayoutStyle);
      InnerControl.QueryReservationZOrder +=
        new ILOG.Views.Gantt.Windows.Forms.QueryReservationZOrderEventHandler(
          InnerControl_QueryReservationZOrder);
      InnerControl.LayoutReservations +=
        new ILOG.Views.Gantt.Windows.Forms.LayoutReservationsEventHandler(
          InnerControl_LayoutReservations);
    }

    /// <summary>
    /// Downcasts the base class's inner control to the Forms schedule sheet type so its
    /// schedule-specific members can be reached.
    /// </summary>
    internal ILOG.Views.Gantt.Windows.Forms.ScrollScheduleSheet InnerControl {
      get {
        return (ILOG.Views.Gantt.Windows.Forms.ScrollScheduleSheet)base.InnerControl;
      }
    }

    /// <summary>
    /// Releases all resources used by the control.
    /// </summary>
    public override void Dispose() {
      // A fresh delegate removes the earlier subscription because delegates compare equal by
      // target and method. The handlers are detached before base.Dispose runs.
      InnerControl.RowLayoutStyle -=
        new ILOG.Views.Gantt.Windows.Forms.RowLayoutStyleEventHandler(
          InnerControl_RowLayoutStyle);
      InnerControl.QueryReservationZOrder -=
        new ILOG.Views.Gantt.Windows.Forms.QueryReservationZOrderEventHandler(
          InnerControl_QueryReservationZOrder);
      InnerControl.LayoutReservations -=
        new ILOG.Views.Gantt.Windows.Forms.LayoutReservationsEventHandler(
          InnerControl_LayoutReservations);
      base.Dispose();
    }

    /// <summary>
    /// Nothing happens when no one has subscribed. The same args object is passed on, so anything a
    /// handler sets on it is visible on the object the inner control raised.
    /// </summary>
    private void InnerControl_RowLayoutStyle(object sender, ILOG.Views.Gantt.Windows.Forms.RowLayoutStyleEventArgs e) {
      if (RowLayoutStyle != null) {
        RowLayoutStyle(this, e);
      }
    }

    /// <summary>
    /// Same relay pattern as above, with this control substituted as sender.
    /// </summary>
    private void InnerControl_QueryReservationZOrder(object sender, ILOG.Views.Gantt.Windows.Forms.QueryReservationZOrderEventArgs e) {
      if (QueryReservationZOrder != null) {
        QueryReservationZOrder(this, e);
      }
    }

    /// <summary>
    /// Same relay pattern again, for the reservation layout event.
    /// </summary>
    private void InnerControl_LayoutReservations(object sender, ILOG.Views.Gantt.Windows.Forms.LayoutReservationsEventArgs args)
    {
        if ( LayoutReservations != null) {
            LayoutReservations(this, args);
        }
    }

    /// <summary>
    /// The style of layout for activities in a schedule sheet row.
    /// </summary>
    [ILOG.Views.Internal.ViewStateProperty]
    [System.ComponentModel.Description("The style of layout for activities in a schedule sheet row.")]
    [System.ComponentModel.DefaultValue(ILOG.Views.Gantt.Windows.Forms.ActivityLayoutStyle.Pretty)]
    [System.ComponentModel.Category("Appearance")]
    public ILOG.Views.Gantt.Windows.Forms.ActivityLayoutStyle ActivityLayoutStyle {
      get { return InnerControl.ActivityLayoutStyle; }
      set { InnerControl.ActivityLayoutStyle = value; }
    }

    /// <summary>
    /// Event fired to query the layout style that will be used to layout the
    /// reservation of a specified resource.
    /// </summary>
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
    public event ILOG.Views.Gantt.Windows.Forms.RowLayoutStyleEventHandler
      RowLayoutStyle;

    /// <summary>
    /// Event fired to query the z-order of a reservation in a row.
    /// </summary>
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Event fired to query the z-order of a reservation in a row.")]
    public event ILOG.Views.Gantt.Windows.Forms.QueryReservationZOrderEventHandler
      QueryReservationZOrder;

    /// <summary>
    /// Event fired to layout reservations in a row.
    /// </summary>
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Event fired to layout reservations in a row.")]
    public event ILOG.Views.Gantt.Windows.Forms.LayoutReservationsEventHandler
    LayoutReservations;

    /// <summary>
    /// Returns the bounding box of the activity bar and the symbols that make it up.
    /// </summary>
    public System.Drawing.RectangleF GetActivityBounds(ILOG.Views.Gantt.Data.IReservation reservation) {
      // The sheet reports Y relative to its own top edge, so Top is added. For example, a bar at Y
      // 10 in a sheet whose Top is 40 is returned at Y 50.
      System.Drawing.RectangleF bounds = InnerControl.GanttSheet.GetActivityBounds(reservation);
      bounds.Y += InnerControl.GanttSheet.Top;
      return bounds;
    }

    /// <summary>
    /// Returns the bounding box of the activity bar.
    /// </summary>
    public System.Drawing.RectangleF GetActivityBarBounds(ILOG.Views.Gantt.Data.IReservation reservation) {
      // Shifted by Top exactly as in GetActivityBounds.
      System.Drawing.RectangleF bounds = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
      bounds.Y += InnerControl.GanttSheet.Top;
      return bounds;
    }
    
    /// <summary>
    /// Writes HTML tags.
    /// </summary>
    /// <param name="writer">The <code>HtmlTextWriter</code>.</param>
    protected override void RenderImageMapAreas(System.Web.UI.HtmlTextWriter writer) {
      
      // Rows are walked from the first visible row, and the loop stops once a row's top lies below
      // the time rectangle. With rows 20 high starting at 0 and a bottom of 100, the row at Y 120
      // ends the loop.
      int rowCount = InnerControl.GanttSheet.RowCount;
      System.Drawing.Rectangle timeRect = InnerControl.GanttSheet.TimeRectangle;
      for (int i = InnerControl.GanttSheet.FirstVisibleRow; i < rowCount; i++) {
        System.Drawing.Rectangle rowBounds = InnerControl.GanttSheet.GetRowBounds(i);
        if (rowBounds.Y > timeRect.Bottom) break;
        ILOG.Views.Gantt.Data.IResource resource =
          InnerControl.GanttSheet.GetResourceAt(i);
        if (resource != null) {
          foreach (ILOG.Views.Gantt.Data.IReservation reservation in resource.Reservations) {
            ILOG.Views.Gantt.Data.IActivity activity =
              reservation.Activity;
            // With style tooltips on, each tooltip-enabled bar style of the reservation gets its
            // own area. Otherwise one area covers the whole bar and shows the activity's tooltip.
            if (EnableStyleToolTips) {
              using (System.Drawing.Graphics g = InnerControl.CreateGraphics()) {
                ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection styles =
                  InnerControl.GanttSheet.InternalGetActivityBarStyles(reservation);
                // Styles are copied and reversed, so areas are emitted from the last style to the
                // first. In an HTML image map the first area containing a point wins, so where
                // areas overlap the later style's tip is the one shown.
                System.Collections.ArrayList reversed =
                  new System.Collections.ArrayList(styles);
                reversed.Reverse();
                foreach (ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle style in reversed) {
                  if (style.ShowToolTip) {
                    System.Drawing.RectangleF bounds =
                      InnerControl.GanttSheet.GetActivityBarBounds(reservation);
                    System.Drawing.RectangleF symbolsBounds =
                      style.GetBarAndSymbolBounds(
                        g, reservation, InnerControl.GanttSheet, (int)bounds.Y);
                    // Ceiling rounds each coordinate up, and the rectangle is then clipped to the
                    // time area. A zero width or height means nothing is visible, so no area is
                    // written.
                    System.Drawing.Rectangle r =
                      System.Drawing.Rectangle.Ceiling(symbolsBounds);
                    r.Intersect(timeRect);
                    if (r.Width != 0 && r.Height != 0) {
                      string tip = InnerControl.GanttSheet.GetStyleToolTip(reservation, style);
                      // Styles that yield an empty tip produce no map area.
                      if (tip.Length != 0) {
                        // The Top shift is applied only after clipping, because timeRect is in
                        // sheet coordinates.
                        r.Y += InnerControl.GanttSheet.Top;
                        AddToolTipMapArea(writer, r, tip, null);
                      }
                    }
                  }
                }
              }
            } else {
              System.Drawing.RectangleF bounds =
                InnerControl.GanttSheet.GetActivityBarBounds(reservation);
              System.Drawing.Rectangle r =
                System.Drawing.Rectangle.Ceiling(bounds);
              // The area is clipped to the time rectangle here as well, and bars that fall wholly
              // outside it are skipped.
              r.Intersect(timeRect);
              if (r.Width != 0 && r.Height != 0) {
                string tip = InnerControl.GanttSheet.GetActivityToolTip(activity);
                if (tip.Length != 0) {
                  r.Y += InnerControl.GanttSheet.Top;
                  AddToolTipMapArea(writer, r, tip, null);
                }
              }
            }
          }
        }
      }
    }
  }
}

using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;

using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Web.UI {
  // DOC_BEGIN ScrollReservationSheet
  /// <summary>
  /// This web control displays a <see cref="ILOG.Views.Gantt.Web.UI.TimeScale"/> 
  /// and a <see cref="ILOG.Views.Gantt.Web.UI.ReservationSheet"/>, 
  /// synchronized in time. 
  /// The visible time intervals of the time scale is the same as the one of the 
  /// reservation sheet.
  /// When drawing the ReservationSheet's background using the 
  /// <see cref="ILOG.Views.Gantt.Web.UI.TimeScale"/> intervals, unlike 
  /// time scale intervals, ReservationSheet intervals are not horizontally 
  /// sized; they have always the same width under the time axe.
  /// </summary>
  [Description("Displays a TimeScale and a ReservationSheet synchronized in time.")]
  [ToolboxData("<{0}:ScrollReservationSheet runat=server></{0}:ScrollReservationSheet>")]
  [Designer("ILOG.Views.Gantt.Web.UI.Design.ScrollReservationSheetDesigner")]
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  // DOC_END ScrollReservationSheet
  public class ScrollReservationSheet : ScrollGanttSheet {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public ScrollReservationSheet() : base(new ILOG.Views.Gantt.Windows.Forms.ScrollReservationSheet(false))
    {}

    internal ILOG.Views.Gantt.Windows.Forms.ScrollReservationSheet InnerControl {
      get { return (ILOG.Views.Gantt.Windows.Forms.ScrollReservationSheet)base.InnerControl; }
    }
    
    // DOC_BEGIN GetActivityBounds
    /// <summary>
    /// Gets the rectangle in which an activity of a given reservation is drawn.
    /// </summary>
    /// <param name="reservation">
    /// The reservation whose activity shape you want to obtain.
    /// </param>
    /// <returns>
    /// The rectangle where the activity has been drawn, 
    /// or <see cref="System.Drawing.RectangleF.Empty"/> if it is not visible.
    /// </returns>
    // DOC_END GetActivityBounds
    public RectangleF GetActivityBounds(IReservation reservation) {
      // Sheet-relative Y is shifted by the sheet's Top, so the result is in the whole control's
      // coordinates.
      RectangleF r = InnerControl.GanttSheet.GetActivityBounds(reservation);
      r.Y += InnerControl.GanttSheet.Top;
      return r;
    }

    // DOC_BEGIN GetActivityBarBounds
    /// <summary>
    /// Gets the rectangle in which an activity bar of a given reservation 
    /// is drawn.
    /// </summary>
    /// <param name="reservation">
    /// The reservation whose activity bar shape you want to obtain.
    /// </param>
    /// <returns>
    /// The rectangle where the activity bar has been drawn, 
    /// or <see cref="System.Drawing.RectangleF.Empty"/> if it is not visible.
    /// </returns>
    // DOC_END GetActivityBarBounds
    public RectangleF GetActivityBarBounds(IReservation reservation) {
      RectangleF r = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
      r.Y += InnerControl.GanttSheet.Top;
      return r;
    }

    /// <summary>
    /// Rows are scanned from the first visible row. The scan stops at the first row whose top lies
    /// below the time area, since later rows are not shown.
    /// </summary>
    protected override void RenderImageMapAreas(HtmlTextWriter writer) {
      int rowCount = InnerControl.GanttSheet.RowCount;

      Rectangle timeRectangle = InnerControl.GanttSheet.TimeRectangle;

      for (int i = InnerControl.GanttSheet.FirstVisibleRow; i < rowCount; i++) {
        Rectangle r = InnerControl.GanttSheet.GetRowBounds(i);

        if (r.Y > timeRectangle.Bottom)
          return;

        IReservation reservation = InnerControl.GanttSheet.GetReservationAt(i);

        if (reservation != null) {
          IActivity activity = reservation.Activity;

          if (EnableStyleToolTips) {
            using (Graphics g = InnerControl.CreateGraphics()) {
              ActivityBarStyleCollection styles =
                InnerControl.GanttSheet.InternalGetActivityBarStyles(reservation);

              System.Collections.ArrayList list = new System.Collections.ArrayList(styles);
              // Reversed so the last style in the collection gets its map area written first. In
              // an HTML image map the first area containing the point wins.
              list.Reverse();

              foreach (ActivityBarStyle style in list) {
                if (style.ShowToolTip) {
                  RectangleF rf = style.GetBarAndSymbolBounds(g,
                                                              reservation,
                                                              InnerControl.GanttSheet,
                                                              r.Y);

                  // Rounded outward to whole pixels, then clipped to the time area. A bar with
                  // nothing left visible produces no area.
                  Rectangle tr = Rectangle.Ceiling(rf);

                  tr.Intersect(timeRectangle);

                  if (tr.Width != 0 && tr.Height != 0) {
                    string toolTip = InnerControl.GanttSheet.GetStyleToolTip(reservation,
                                                                             style);

                    // An empty tooltip produces no map area.
                    if (toolTip.Length != 0) {
                      // Map coordinates cover the whole control image, so the sheet's Top offset
                      // is added, as GetActivityBounds also does.
                      tr.Y += InnerControl.GanttSheet.Top;
                      AddToolTipMapArea(writer, tr, toolTip, (string)null);
                    }
                  }
                }
              }
            }
          } 
          else {
            // Without style tooltips there is one area per reservation, built from the activity
            // bar bounds and the activity's tooltip.
            RectangleF rf = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
            Rectangle tr = Rectangle.Ceiling(rf);

            tr.Intersect(timeRectangle);

            if (tr.Width != 0 && tr.Height != 0) {
              string toolTip = InnerControl.GanttSheet.GetActivityToolTip(activity);

              if (toolTip.Length != 0) {
                tr.Y += InnerControl.GanttSheet.Top;
                AddToolTipMapArea(writer, tr, toolTip, (string)null);
              }
            }
          }
        }
      }
    }
  }
}

using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Web.UI;
using System.Collections;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI {
  /// <summary>
  /// Web wrapper around the Windows Forms schedule chart. Members delegate to InnerControl, and the
  /// events are re-raised with this wrapper as the sender.
  /// </summary>
  [Description("Displays a resource oriented Gantt Chart.")]
  [ToolboxData("<{0}:ScheduleChart runat=server></{0}:ScheduleChart>")]
  [LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
  public class ScheduleChart
    : HierarchyChart, IResourceRowController, IGanttRowController {
    public ScheduleChart()
      : base(new ILOG.Views.Gantt.Windows.Forms.ScheduleChart(false)) {
      // These forwarders are detached again in Dispose; the two lists must stay matched.
      InnerControl.RowLayoutStyle += new RowLayoutStyleEventHandler(InnerControl_RowLayoutStyle);
      InnerControl.QueryReservationZOrder += new QueryReservationZOrderEventHandler(InnerControl_QueryReservationZOrder);
      InnerControl.LayoutReservations += new LayoutReservationsEventHandler(InnerControl_LayoutReservations);
    }
    new internal ILOG.Views.Gantt.Windows.Forms.ScheduleChart InnerControl {
      get {
	return (ILOG.Views.Gantt.Windows.Forms.ScheduleChart)base.InnerControl;
      }
    }
    public override void Dispose() {
      InnerControl.RowLayoutStyle -= new RowLayoutStyleEventHandler(InnerControl_RowLayoutStyle);
      InnerControl.QueryReservationZOrder -= new QueryReservationZOrderEventHandler(InnerControl_QueryReservationZOrder);
      InnerControl.LayoutReservations -= new LayoutReservationsEventHandler(InnerControl_LayoutReservations);
      // Handlers are detached before base.Dispose.
      base.Dispose();
    }

    private RowLayoutStyleEventHandler layoutRowStyleInvoker;
    private void InnerControl_RowLayoutStyle(
      object sender,
      RowLayoutStyleEventArgs e) {
      if (layoutRowStyleInvoker != null) {
        // Re-raised with this wrapper as the sender, so page handlers see the web control rather
        // than the inner chart.
        layoutRowStyleInvoker(this, e);
      }
    }
    private QueryReservationZOrderEventHandler queryActivityBarZOrderInvoker;
    private void InnerControl_QueryReservationZOrder(
      object sender,
      QueryReservationZOrderEventArgs e) {
      if (queryActivityBarZOrderInvoker != null) {
        queryActivityBarZOrderInvoker(this, e);
      }
    }
    private LayoutReservationsEventHandler arrangementInvoker;
    private void InnerControl_LayoutReservations(
      object sender,
      LayoutReservationsEventArgs args) {
      if (arrangementInvoker != null) {
        arrangementInvoker(this, args);
      }
    }

    /// <summary>
    /// The style of layout for activities in a schedule sheet row.
    /// </summary>
    [
    Category("Appearance"),
    Description("The style of layout for activities in a schedule sheet row."),
    DefaultValue(ActivityLayoutStyle.Pretty),
    Browsable(true),
    ILOG.Views.Internal.ViewStateProperty
    ]
    public ActivityLayoutStyle ActivityLayoutStyle {
      get {
	return InnerControl.ActivityLayoutStyle;
      }
      set {
	InnerControl.ActivityLayoutStyle = value;
      }
    }
    /// <summary>
    /// Handlers are kept in a private delegate that InnerControl_RowLayoutStyle invokes. The event
    /// is not forwarded to the inner chart's event.
    /// </summary>
    [
    Category("Appearance"),
    Description("Event fired to query the layout style that will be used to " +
                "layout the reservation of a specified resource.")
    ]
    new public event RowLayoutStyleEventHandler RowLayoutStyle {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        layoutRowStyleInvoker += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        layoutRowStyleInvoker -= value;
      }
    }
    /// <summary>
    /// Event fired to query the z-order of a reservation in a row.
    /// </summary>
    [
    Category("Appearance"),
    Description("Event fired to query the z-order of a reservation in a row.")
    ]
    new public event QueryReservationZOrderEventHandler QueryReservationZOrder {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        queryActivityBarZOrderInvoker += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        queryActivityBarZOrderInvoker -= value;
      }
    }
    /// <summary>
    /// Event fired to layout reservations in a row.
    /// </summary>
    [
    Category("Appearance"),
    Description("Event fired to layout reservations in a row.")
    ]
    new public event LayoutReservationsEventHandler LayoutReservations {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        arrangementInvoker += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        arrangementInvoker -= value;
      }
    }

    /// <summary>
    /// Gets the resource that corresponds to the specified row index.
    /// </summary>
    /// <param name="rowIndex">A row index.</param>
    /// <returns>The resource that corresponds to the specified index, or null if
    /// there is no resource displayed at that index (for example with a group 
    /// row).</returns>
    public IResource GetResourceAt(int rowIndex) {
      return InnerControl.GetResourceAt(rowIndex);
    }

    /// <summary>
    /// Gets the collection of selected resources.
    /// </summary>
    /// <returns>The resources that are selected.</returns>
    public IResource[] GetSelectedResources() {
      return InnerControl.GetSelectedResources();
    }

    /// <summary>
    /// Gets the resource that has the current index.
    /// </summary>
    /// <returns>The resource which has the current index.</returns>
    public IResource GetCurrentResource() {
      return InnerControl.GetCurrentResource();
    }

    /// <summary>
    /// Gets the height of the specified row.
    /// </summary>
    /// <param name="resource">The row resource.</param>
    /// <returns>The height of the row.</returns>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public int GetRowHeight(IResource resource) {
      return InnerControl.GetRowHeight(resource);
    }

    /// <summary>
    /// Sets the height of the specified row.
    /// </summary>
    /// <param name="resource">The row resource.</param>
    /// <param name="height">The height of the row.</param>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public void SetRowHeight(IResource resource, int height) {
      InnerControl.SetRowHeight(resource, height);
    }

    /// <summary>
    /// Returns the expand state of a row.
    /// </summary>
    /// <param name="resource">The resource.</param>
    /// <returns><code>true</code> if the specified row is expanded.</returns>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public bool IsExpanded(IResource resource) {
      return InnerControl.GanttTable.IsRowExpanded(resource);
    }

    /// <summary>
    /// Expands a row.
    /// </summary>
    /// <param name="resource">The resource.</param>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public void Expand(IResource resource) {
      InnerControl.GanttTable.ExpandRow(resource);
    }

    /// <summary>
    /// Collapses a row.
    /// </summary>
    /// <param name="resource">The resource to collapse.</param>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public void Collapse(IResource resource) {
      InnerControl.GanttTable.CollapseRow(resource);
    }

    /// <summary>
    /// Gets whether a given row is visible.
    /// </summary>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public bool IsRowVisible(IResource resource) {
      return InnerControl.GanttTable.IsRowVisible(resource);
    }

    /// <summary>
    /// Expands all descendants of a row, recursively.
    /// </summary>
    /// <param name="resource">The row resource.</param>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public void ExpandAll(IResource resource) {
      InnerControl.GanttTable.ExpandAll(resource);
    }
    /// <summary>
    /// Collapses all descendants of a row, recursively.
    /// </summary>
    /// <param name="resource">The row resource.</param>
    /// <exception cref="ArgumentException"> If the resource is not inserted.</exception>
    public void CollapseAll(IResource resource) {
      InnerControl.GanttTable.CollapseAll(resource);
    }

    /// <summary>
    /// Gets the bounds of the gauge of the activity associated with a reservation.
    /// </summary>
    /// <param name="reservation">The reservation.</param>
    /// <returns>The activity bounds.</returns>
    /// <exception cref="InvalidOperationException">If the reservation does
    /// not belong to the Gantt model.</exception>
    public RectangleF GetActivityBounds(IReservation reservation) {
      // Sheet-relative bounds are shifted by the sheet's left offset and top, which gives
      // coordinates on the rendered chart image.
      RectangleF bounds = InnerControl.GanttSheet.GetActivityBounds(reservation);
      bounds.X += InnerControl.ScrollGanttSheet.Left;
      bounds.Y += InnerControl.GanttSheet.Top;
      return bounds;
    }

    /// <summary>
    /// Gets the bounds of the bar of the activity associated with a reservation.
    /// </summary>
    /// <param name="reservation">The reservation.</param>
    /// <returns>The activity bar bounds.</returns>
    /// <exception cref="InvalidOperationException">If the reservation does
    /// not belong to the Gantt model.</exception>
    public RectangleF GetActivityBarBounds(IReservation reservation) {
      RectangleF bounds = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
      bounds.X += InnerControl.ScrollGanttSheet.Left;
      bounds.Y += InnerControl.GanttSheet.Top;
      return bounds;
    }

    /// <summary>
    /// Provides a resource data that should be inserted into the resource model.
    /// </summary>
    /// <param name="id">The identifier of the resource to insert.</param>
    /// <param name="name">The name of the resource to insert.</param>
    /// <returns>The index of the resource in the resource collection.
    /// If the resource cannot be inserted, the method returns -1.</returns>
    public int NewResource(string id, string name) {
      // A null name becomes empty before it reaches the inner chart; a null id is passed on
      // unchanged.
      if (name == null) {
        name = string.Empty;
      }
      return InnerControl.NewResource(id, name);
    }

    /// <summary>
    /// Resources are keyed by their ID, and group rows by a group ID, so a value can be looked up
    /// again from its ID.
    /// </summary>
    protected override string GetIDFromValue(object o) {
      IResource resource = o as IResource;
      if (resource != null) {
        return resource.ID;
      }
      return ILOG.Views.Internal.PropertyDescriptorUtil.GetGroupID(o);
    }

    /// <summary>
    /// A resource lookup is tried first, then the group lookup. With no model, null is returned.
    /// </summary>
    protected override object GetValueFromID(string id) {
      if (GanttModel == null) {
        return null;
      }
      object value = GanttModel.FindResource(id);
      if (value != null) {
        return value;
      }
      return InnerControl.GanttTable.TreeModelView.FindGroup(id);
    }

    protected override void RenderImageMapAreas(HtmlTextWriter writer) {
      base.RenderImageMapAreas(writer);

      int rows = InnerControl.GanttSheet.RowCount;
      Rectangle clientRect = InnerControl.GanttSheet.TimeRectangle;

      // Walks rows from the first visible one and stops once a row starts below the time area, so
      // only visible bars get map areas.
      for (int i = InnerControl.GanttSheet.FirstVisibleRow; i < rows; i++) {
        Rectangle rowBounds = InnerControl.GanttSheet.GetRowBounds(i);
        if (rowBounds.Y > clientRect.Bottom) {
          break;
        }
        IResource resource = InnerControl.GanttSheet.GetResourceAt(i);
        if (resource != null) {
	  foreach (IReservation reservation in resource.Reservations) {
            IActivity activity = reservation.Activity;
            if (EnableStyleToolTips) {
              // A single Graphics serves all styles of this reservation and is released when done.
              using(Graphics g = InnerControl.CreateGraphics()) {
                ActivityBarStyleCollection styles =
                  InnerControl.GanttSheet.InternalGetActivityBarStyles(reservation);
                ArrayList list = new ArrayList(styles);
                // Styles are walked in reverse, so the last style's area is written first.
                list.Reverse();
                foreach (ActivityBarStyle style in list) {
                  if (style.ShowToolTip) {
                    RectangleF barBounds = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
                    RectangleF boundsF = style.GetBarAndSymbolBounds(g, reservation,
                      InnerControl.GanttSheet, (int)barBounds.Y);
                    Rectangle bounds = Rectangle.Ceiling(boundsF);
                    // Clipping to the time area drops bars that are scrolled out of view. Empty
                    // results make no map area.
                    bounds.Intersect(clientRect);
                    if (bounds.Width != 0 && bounds.Height != 0) {
                      String toolTip = InnerControl.GanttSheet.GetStyleToolTip(reservation, style);
                      if (toolTip.Length != 0) {
                        // Offsets convert sheet coordinates into image coordinates, as in
                        // GetActivityBounds.
                        bounds.X += InnerControl.ScrollGanttSheet.Left;
                        bounds.Y += InnerControl.GanttSheet.Top;
                        AddToolTipMapArea(writer, bounds, toolTip, null);
                      }
                    }
                  }
                }
              }
            } else {
              RectangleF barBounds = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
              Rectangle bounds = Rectangle.Ceiling(barBounds);
              bounds.Intersect(clientRect);
              if (bounds.Width != 0 && bounds.Height != 0) {
                String toolTip = InnerControl.GanttSheet.GetActivityToolTip(activity);
                if (toolTip.Length != 0) {
                  bounds.X += InnerControl.ScrollGanttSheet.Left;
                  bounds.Y += InnerControl.GanttSheet.Top;
                  AddToolTipMapArea(writer, bounds, toolTip, null);
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Moves a resource in the schedule chart one level deeper in the resource hierarchy
    /// and update the resource model.
    /// </summary>
    /// <param name="resource">The resource to indent.</param>
    /// <exception cref="ArgumentException">If the specified resource is not displayed
    /// in the row table.</exception>
    public void IndentResource(IResource resource) {
      InnerControl.IndentResource(resource);
    }

    /// <summary>
    /// Moves a resource in the schedule chart one level shallower in the resource hierarchy
    /// and update the resource model.
    /// </summary>
    /// <param name="resource">The resource to outdent.</param>
    /// <exception cref="ArgumentException">If the specified resource is not
    /// displayed in the row table.</exception>
    public void OutdentResource(IResource resource) {
      InnerControl.OutdentResource(resource);
    }

    /// <summary>
    /// Moves a resource in the schedule chart one row up and update the resource
    /// model.
    /// </summary>
    /// <param name="resource">The resource to move.</param>
    /// <exception cref="ArgumentException">If the specified resource is not
    /// displayed in the row table.</exception>
    public void MoveResourceUp(IResource resource) {
      InnerControl.MoveResourceUp(resource);
    }

    /// <summary>
    /// Moves a resource in the schedule chart one row down and update the resource
    /// model.
    /// </summary>
    /// <param name="resource">The resource to move.</param>
    /// <exception cref="ArgumentException">If the specified resource is not
    /// displayed in the row table.</exception>
    public void MoveResourceDown(IResource resource) {
      InnerControl.MoveResourceDown(resource);
    }
  }
}

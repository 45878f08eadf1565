using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using ILOG.Views;
using Activity = ILOG.Views.Gantt.Data.IActivity;
using ConstraintType = ILOG.Views.Gantt.Data.IConstraint;

using ILOG.Views.Windows.Forms;
using GanttSheet = ILOG.Views.Gantt.Windows.Forms.GanttSheet;

// Add the Gantt activity controller interface.
using IActivityRowController = ILOG.Views.Gantt.Windows.Forms.IActivityRowController;
using ActivityBarStyle = ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle;
using ActivityBarStyleCollection = ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Web.UI
{
   /// <summary>
   /// GanttChart is a HierarchyChart that can show ActivityColumns. When an 
   /// ActivityColumn is visible, the GanttChart synchronizes it with the other
   /// visible columns of the chart: when a row is resized, or a column is sorted,
   /// the two views stay synchronized.
   /// </summary>
   [ToolboxData("<{0}:GanttChart runat=server></{0}:GanttChart>"),
   LicenseProvider(typeof(ILOGWinFormsLicenseProvider)),
   Description("Displays an activity-oriented Gantt Chart.")]
   public class GanttChart : HierarchyChart, ILOG.Views.Gantt.Windows.Forms.IActivityRowController
   {
      /// <summary>
      /// Gives access to the internal Windows Forms implementation. 
      /// For internal use only.
      /// </summary>
      internal new ILOG.Views.Gantt.Windows.Forms.GanttChart InnerControl
      {
         get
         {
            // The cast holds because the constructor always passes a Windows Forms GanttChart to
            // the base class.
            return (ILOG.Views.Gantt.Windows.Forms.GanttChart)base.InnerControl;
         }
      }

      /// <summary>
      /// Constructs a Gantt chart.
      /// </summary>
      public GanttChart()
         : base(new ILOG.Views.Gantt.Windows.Forms.GanttChart(false))
      {
      }

      /// <summary>
      /// Gets or sets a value indicating whether the user will handle the
      /// painting of constraint links. The default value of this property is false.
      /// </summary>
      [ViewStateProperty()]
      [Description("Indicates if the user will handle the painting of constraint links."),
      Category("Behavior"),
      DefaultValue(false)]
      public bool ConstraintsOwnerDraw
      {
         get { return InnerControl.ConstraintsOwnerDraw; }
         set { InnerControl.ConstraintsOwnerDraw = value; }
      }

      /// <summary>
      /// Occurs before a constraint link is painted by the activity sheet.
      /// The event is fired only after the property ConstraintsOwnerDraw
      /// has been set to true.
      /// </summary>
      [Description("Occurs when the activity sheet draws constraint links in owner draw mode."),
      Category("Behavior")]
      public event ILOG.Views.Gantt.Windows.Forms.DrawConstraintLinkEventHandler DrawConstraintLink
      {
         add { InnerControl.DrawConstraintLink += value; }
         remove { InnerControl.DrawConstraintLink -= value; }
      }

      /// <summary>
      /// Occurs when the activity sheet needs to know if a point is "on"
      /// a constraint link. The event is fired only after the property
      /// ConstraintsOwnerDraw has been set to true.
      /// </summary>
      [Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode."),
      Category("Behavior")]
      public event ILOG.Views.Gantt.Windows.Forms.HitTestConstraintLinkEventHandler HitTestConstraintLink
      {
         add { InnerControl.HitTestConstraintLink += value; }
         remove { InnerControl.HitTestConstraintLink -= value; }
      }

      /// <summary>
      /// Specifies the style of constraint links between activities.
      /// The default value of this property is ConstraintLinkStyle.Direct.
      /// </summary>
      [Category("Appearance"),
      DefaultValue(ILOG.Views.Gantt.Windows.Forms.ConstraintLinkStyle.Direct),
      Description("The style of constraint links between activities."),
      ViewStateProperty()]
      public ILOG.Views.Gantt.Windows.Forms.ConstraintLinkStyle
         ConstraintLinkStyle
      {
         get { return InnerControl.ConstraintLinkStyle; }
         set { InnerControl.ConstraintLinkStyle = value; }
      }

      /// <summary>
      /// Gets and sets the color of constraint links. By default, the value
      /// of this property is taken from the gantt chart color table, from
      /// the property ConstraintsColor.
      /// </summary>
      [Category("Colors"),
      AmbientValue(typeof(System.Drawing.Color), ""),
      Description("The color of constraint links."),
      ViewStateProperty()]
      public System.Drawing.Color ConstraintsColor
      {
         get { return InnerControl.ConstraintsColor; }
         set { InnerControl.ConstraintsColor = value; }
      }

      /// <summary>
      /// Serialization of the color is left to the inner control's descriptor, so an ambient color
      /// taken from the color table is not written out as an explicit value.
      /// </summary>
      private bool ShouldSerializeConstraintsColor()
      {
         System.ComponentModel.PropertyDescriptor descriptor;
         descriptor = System.ComponentModel.TypeDescriptor.GetProperties(
            InnerControl)["ConstraintsColor"];
         return descriptor.ShouldSerializeValue(InnerControl);
      }

      /// <summary>
      /// Retrieves the activity at the specified row index.
      /// If the row index is valid and a row exists for this index, the method
      /// returns the activity bound to the row. Otherwise it returns null.
      /// </summary>
      /// <param name="rowIndex">The row index.</param>
      /// <returns>The activity used to display data at this row in this column.</returns>
      public Activity GetActivityAt(int rowIndex)
      {
         return InnerControl.GetActivityAt(rowIndex);
      }

      /// <summary>
      /// Retrieves the selected activities in the GanttChart using a row controller.
      /// </summary>
      public ILOG.Views.Gantt.Data.IActivity[] GetSelectedActivities()
      {
         return InnerControl.GetSelectedActivities();
      }

      /// <summary>
      /// Retrieves the current activity in the GanttChart using a row controller,
      /// or null if there is no current activity.
      /// </summary>
      public ILOG.Views.Gantt.Data.IActivity GetCurrentActivity()
      {
         return InnerControl.GetCurrentActivity();
      }

      /// <summary>
      /// Retrieves the height of the row with the specified activity.
      /// If the activity is invalid or if the row controller cannot manage 
      /// it, this method returns -1.
      /// </summary>
      /// <param name="activity">The activity to retrieve the height for.</param>
      /// <returns>The height of the row.</returns>
      public int GetRowHeight(ILOG.Views.Gantt.Data.IActivity activity)
      {
         return InnerControl.GetRowHeight(activity);
      }

      /// <summary>
      /// Sets the height of the row with the given activity.
      /// If the row controller supports resizing rows and the activity is 
      /// valid, then the method resizes the row to the indicated height.
      /// </summary>
      /// <param name="activity">The activity to resize the row for.</param>
      /// <param name="height">The new height of that column.</param>
      public void SetRowHeight(ILOG.Views.Gantt.Data.IActivity activity,
         int height)
      {
         InnerControl.SetRowHeight(activity, height);
      }

      /// <summary>
      /// Tests whether a row is expanded.
      /// </summary>
      /// <param name="activity">The row to test for.</param>
      /// <returns>Whether the row is expanded.</returns>
      public bool IsExpanded(ILOG.Views.Gantt.Data.IActivity activity)
      {
         return InnerControl.GanttTable.IsRowExpanded(activity);
      }

      /// <summary>
      /// Expands a row.
      /// </summary>
      /// <param name="activity">The row to expand.</param>
      public void Expand(Activity activity)
      {
         InnerControl.GanttTable.ExpandRow(activity);
      }

      /// <summary>
      /// Collapses a row.
      /// </summary>
      /// <param name="activity">The row to collapse.</param>
      public void Collapse(Activity activity)
      {
         InnerControl.GanttTable.CollapseRow(activity);
      }

      /// <summary>
      /// Checks whether a row is visible.
      /// </summary>
      /// <param name="activity">The activity to check for.</param>
      /// <returns>Whether the activity row is visible.</returns>
      public bool IsRowVisible(Activity activity)
      {
         return InnerControl.IsRowVisible(activity);
      }

      /// <summary>
      /// Expands a row and all its descendants.
      /// </summary>
      /// <param name="activity">The activity to expand.</param>
      public void ExpandAll(Activity activity)
      {
         InnerControl.ExpandAll(activity);
      }

      /// <summary>
      /// Collapses a row and all its descendants.
      /// </summary>
      /// <param name="activity">The activity to collapse.</param>
      public void CollapseAll(Activity activity)
      {
         InnerControl.CollapseAll(activity);
      }

      /// <summary>
      /// Returns the bounds of an activity row, in positive coordinates.
      /// </summary>
      /// <param name="activity">The activity object.</param>
      /// <returns>The bounds of the row.</returns>
      public RectangleF GetActivityBounds(Activity activity)
      {
         // Bounds come back relative to the sheet; the horizontal offset is taken from the
         // scrolling container and the vertical one from the sheet itself, so the result is in the
         // coordinates of the whole chart.
         RectangleF result = InnerControl.GanttSheet.GetActivityBounds(activity);
         result.X += InnerControl.ScrollGanttSheet.Left;
         result.Y += InnerControl.GanttSheet.Top;
         return result;
      }

      /// <summary>
      /// Returns the bounds of an activity row in the gantt sheet, in positive
      /// coordinates.
      /// </summary>
      /// <param name="activity">The activity object.</param>
      /// <returns>The bounds of the activity in the gantt sheet.</returns>
      public RectangleF GetActivityBarBounds(Activity activity)
      {
         // Same translation as GetActivityBounds: the sheet-relative X gets the scroll container's
         // left and Y gets the sheet's top.
         RectangleF result = InnerControl.GanttSheet.GetActivityBarBounds(activity);
         result.X += InnerControl.ScrollGanttSheet.Left;
         result.Y += InnerControl.GanttSheet.Top;
         return result;
      }

      /// <summary>
      /// Returns the bounds of a constraint in the gantt sheet, in positive
      /// coordinates.
      /// </summary>
      /// <param name="constraint">The constraint object.</param>
      /// <returns>The bounds of the constraint in the gantt sheet.</returns>
      public RectangleF GetConstraintBounds(ConstraintType constraint)
      {
         // Same translation as GetActivityBounds, applied to a constraint's bounds.
         RectangleF result = InnerControl.GanttSheet.GetConstraintBounds(constraint);
         result.X += InnerControl.ScrollGanttSheet.Left;
         result.Y += InnerControl.GanttSheet.Top;
         return result;
      }

      /// <summary>
      /// Defines a new activity through the inner Gantt chart and returns
      /// the index of its row.
      /// </summary>
      /// <param name="id">The id of the activity.</param>
      /// <param name="name">The name of the activity.</param>
      /// <param name="interval">The interval of the activity.</param>
      public int NewActivity(string id, string name, DateTimeInterval interval)
      {
         // A null name is replaced by an empty string before it reaches the inner chart; a null id
         // is passed through unchanged.
         if (name == null)
            name = String.Empty;
         return InnerControl.NewActivity(id, name, interval);
      }

      /// <summary>
      /// Gets the ID corresponding to a Value.
      /// </summary>
      protected override string GetIDFromValue(object o)
      {
         // Rows hold either activities or groups; activities are keyed by their own ID, anything
         // else goes through the group ID helper.
         ILOG.Views.Gantt.Data.IActivity activity =
            o as ILOG.Views.Gantt.Data.IActivity;
         if (activity != null)
         {
            return activity.ID;
         }
         else
         {
            return PropertyDescriptorUtil.GetGroupID(o);
         }
      }

      /// <summary>
      /// Gets the Value corresponding to an ID.
      /// </summary>
      protected override object GetValueFromID(string id)
      {
         // With no model bound there is nothing to look up, so every ID resolves to null.
         if (GanttModel == null)
         {
            return null;
         }
         // Activity IDs are tried first; only when no activity matches is the ID looked up as a
         // group in the tree view.
         object activity = GanttModel.FindActivity(id);
         if (activity != null)
         {
            return activity;
         }
         else
         {
            return InnerControl.GanttTable.TreeModelView.FindGroup(id);
         }
      }

      /// <summary>
      /// Generates all the map areas for the objects in the Gantt sheet.
      /// </summary>
      protected override void RenderImageMapAreas(HtmlTextWriter writer)
      {
         // Rows are scanned from the first visible one and the loop stops at the first row
         // starting below the time area, so only on-screen rows get map areas.
         base.RenderImageMapAreas(writer);
         int rowCount = RowCount;
         Rectangle visibleBounds = InnerControl.GanttSheet.TimeRectangle;
         for (int i = InnerControl.GanttSheet.FirstVisibleRow; i < rowCount; i++)
         {
            Rectangle rowBounds = InnerControl.GanttSheet.GetRowBounds(i);
            // Rows are laid out top to bottom, so once one starts below the visible area none
            // after it can be visible.
            if (rowBounds.Y > visibleBounds.Bottom)
            {
               // the row is below the visible area.
               return;
            }
            Activity activity = InnerControl.GanttSheet.GetActivityAt(i);
            if (activity != null)
            {
               if (EnableStyleToolTips)
               {
                  // Test every style of the activity to see if it has a tooltip.
                  using (Graphics graphics = InnerControl.CreateGraphics())
                  {
                     // Styles are copied and reversed so the last-painted style, drawn on top,
                     // gets its map area written first.
                     ActivityBarStyleCollection _styles =
                        InnerControl.GanttSheet.InternalGetActivityBarStyles(activity);
                     ArrayList styles = new ArrayList(_styles);
                     styles.Reverse();
                     foreach (ActivityBarStyle style in styles)
                     {
                        if (style.ShowToolTip)
                        {
                           RectangleF symbolBounds =
                              style.GetBarAndSymbolBounds(
                              graphics,
                              activity,
                              InnerControl.GanttSheet,
                              rowBounds.Y);
                           // Ceiling makes the float bounds whole pixels without dropping partial
                           // ones, and the intersection clips them to the time area; an empty
                           // result means the bar is off-screen and gets no area.
                           Rectangle r = Rectangle.Ceiling(symbolBounds);
                           r.Intersect(visibleBounds);
                           if (r.Width != 0 && r.Height != 0)
                           {
                              string s = InnerControl.GanttSheet.GetStyleToolTip(
                                 activity, style);
                              // An empty tooltip string means the style has nothing to show, so no
                              // map area is written.
                              if (s.Length != 0)
                              {
                                 // The translation happens after clipping because visibleBounds is
                                 // in sheet coordinates; the map area needs chart coordinates.
                                 r.X += InnerControl.ScrollGanttSheet.Left;
                                 r.Y += InnerControl.GanttSheet.Top;
                                 AddToolTipMapArea(writer, r, s, null);
                              }
                           }
                        }
                     }
                  }
               }
               else
               {
                  // Just find the global tooltip of the activity,
                  // and add it to the list.
                  RectangleF barBounds =
                     InnerControl.GanttSheet.GetActivityBarBounds(activity);
                  // Without per-style tooltips one area covers the whole bar, clipped and
                  // translated the same way as above.
                  Rectangle r = Rectangle.Ceiling(barBounds);
                  r.Intersect(visibleBounds);
                  if (r.Width != 0 && r.Height != 0)
                  {
                     string s = InnerControl.GanttSheet.GetActivityToolTip(
                        activity);
                     if (s.Length != 0)
                     {
                        r.X += InnerControl.ScrollGanttSheet.Left;
                        r.Y += InnerControl.GanttSheet.Top;
                        AddToolTipMapArea(writer, r, s, null);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Indents an activity row.
      /// </summary>
      public void IndentActivity(Activity activity)
      {
         InnerControl.IndentActivity(activity);
      }

      /// <summary>
      /// Outdents an activity row.
      /// </summary>
      public void OutdentActivity(Activity activity)
      {
         InnerControl.OutdentActivity(activity);
      }

      /// <summary>
      /// Moves an activity row up.
      /// </summary>
      /// <param name="activity">The activity to move.</param>
      public void MoveActivityUp(Activity activity)
      {
         InnerControl.MoveActivityUp(activity);
      }

      /// <summary>
      /// Moves an activity row down.
      /// </summary>
      /// <param name="activity">The activity to move.</param>
      public void MoveActivityDown(Activity activity)
      {
         InnerControl.MoveActivityDown(activity);
      }
   }
}

/*
 * Builds an activity chart on the shared hierarchy chart: CreateGanttTable and
 * CreateScrollGanttSheet supply the table and the scrolling sheet, and the two typed getters hand
 * them back under their activity types. The constraint properties and both constraint events
 * forward straight to the sheet, so the chart keeps no constraint state of its own. The activity
 * and row operations forward to the table in the same way. The typed getters only work while the
 * base class holds an ActivityTable and an ActivitySheet.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ILOG.Views;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /// <summary>
  /// An activity oriented Gantt chart: a table of activities beside a sheet of their bars and
  /// of the links of their constraints.
  /// </summary>
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [Description("Displays an activity oriented Gantt Chart.")]
  public class GanttChart : HierarchyChart, IActivityRowController
  {
    /// <summary>
    /// Passes true, so the base constructor runs the license check.
    /// </summary>
    public GanttChart() : this(true)
    {
    }

    /// <summary>
    /// checkLicense goes to the base constructor unchanged; false lets code in the assembly create
    /// a chart without the check.
    /// </summary>
    internal GanttChart(bool checkLicense) : base(checkLicense)
    {
    }

    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new ActivityTable GanttTable
    {
      get
      {
        // The cast holds because CreateGanttTable always returns an ActivityTable.
        return (ActivityTable)base.GanttTable;
      }
    }

    protected override GanttTable CreateGanttTable()
    {
      // The table starts with no model and no second license check.
      return new ActivityTable((IGanttModel)null, false);
    }

    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new ActivitySheet GanttSheet
    {
      get
      {
        // Throws InvalidCastException if the base class holds a sheet that is not an
        // ActivitySheet.
        return (ActivitySheet)base.GanttSheet;
      }
    }

    protected override ScrollGanttSheet CreateScrollGanttSheet()
    {
      return new ScrollActivitySheet(false);
    }

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether constraints can be created using the mouse.")]
    public bool CanCreateConstraint
    {
      // Each of these properties reads and writes the sheet directly, so a value set on the sheet
      // itself shows up here too.
      get { return GanttSheet.CanCreateConstraint; }
      set { GanttSheet.CanCreateConstraint = value; }
    }

    [Category("Appearance")]
    [DefaultValue(ConstraintLinkStyle.Direct)]
    [Description("The style of the links of the constraints.")]
    public ConstraintLinkStyle ConstraintLinkStyle
    {
      get { return GanttSheet.ConstraintLinkStyle; }
      set { GanttSheet.ConstraintLinkStyle = value; }
    }

    [Category("Appearance")]
    [Description("The color of the links of the constraints.")]
    public Color ConstraintsColor
    {
      get { return GanttSheet.ConstraintsColor; }
      set { GanttSheet.ConstraintsColor = value; }
    }

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Indicates if the user will handle the painting and hit testing of constraint links.")]
    public bool ConstraintsOwnerDraw
    {
      // When true, drawing and hit testing of the links are left to the handlers of the two events
      // below, which are also attached to the sheet.
      get { return GanttSheet.ConstraintsOwnerDraw; }
      set { GanttSheet.ConstraintsOwnerDraw = value; }
    }

    [Category("Appearance")]
    [Description("Occurs when a constraint link is drawn by the user.")]
    public event DrawConstraintLinkEventHandler DrawConstraintLink
    {
      // Handlers are attached to the sheet, not to this chart, so the sender they receive is
      // whatever the sheet passes.
      add { GanttSheet.DrawConstraintLink += value; }
      remove { GanttSheet.DrawConstraintLink -= value; }
    }

    [Category("Behavior")]
    [Description("Occurs when a constraint link is hit tested by the user.")]
    public event HitTestConstraintLinkEventHandler HitTestConstraintLink
    {
      add { GanttSheet.HitTestConstraintLink += value; }
      remove { GanttSheet.HitTestConstraintLink -= value; }
    }

    // The IActivityRowController members and the row operations are those of the table, which
    // owns the rows, the selection and the expansion.

    public IActivity GetActivityAt(int rowIndex)
    {
      // rowIndex is not checked here; its range and the result for a row without an activity are
      // decided by the table.
      return GanttTable.GetActivityAt(rowIndex);
    }

    public IActivity[] GetSelectedActivities()
    {
      return GanttTable.GetSelectedActivities();
    }

    public IActivity GetCurrentActivity()
    {
      return GanttTable.GetCurrentActivity();
    }

    public int NewActivity(string id, string name, DateTimeInterval interval)
    {
      return GanttTable.NewActivity(id, name, interval);
    }

    public int GetRowHeight(IActivity activity)
    {
      // The cast to object selects the table's object overload, so the activity itself is the node
      // whose row is measured.
      return GanttTable.GetRowHeight((object)activity);
    }

    public void SetRowHeight(IActivity activity, int height)
    {
      GanttTable.SetRowHeight((object)activity, height);
    }

    public bool IsRowVisible(IActivity activity)
    {
      return GanttTable.IsRowVisible((object)activity);
    }

    public void ExpandAll(IActivity activity)
    {
      GanttTable.ExpandAll(activity);
    }

    public void CollapseAll(IActivity activity)
    {
      GanttTable.CollapseAll(activity);
    }

    public void IndentActivity(IActivity activity)
    {
      // Indent and outdent map to the table's IndentNode and OutdentNode, with the activity passed
      // as the node.
      GanttTable.IndentNode(activity);
    }

    public void OutdentActivity(IActivity activity)
    {
      GanttTable.OutdentNode(activity);
    }

    public void MoveActivityUp(IActivity activity)
    {
      // Moving up and down is passed on unchanged; what happens at the first or the last row is up
      // to the table.
      GanttTable.MoveUp(activity);
    }

    public void MoveActivityDown(IActivity activity)
    {
      GanttTable.MoveDown(activity);
    }
  }
}

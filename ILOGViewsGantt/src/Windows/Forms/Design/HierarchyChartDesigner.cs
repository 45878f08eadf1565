/*
 * Design-time support for HierarchyChart controls in the Windows Forms designer. It hides the
 * click, paint and mouse events from the designer's event list. It reports the chart's table
 * columns, timescale rows and time grids that are placed in the designer as associated components.
 * It adds snap lines at the bottom of the table header and at the splitter, and supplies an action
 * list that is created once. GanttChartDesigner inherits all of this unchanged.
 */
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Collections;
using System.Windows.Forms.Design.Behavior;
using ILOG.Views;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class HierarchyChartDesigner : ControlDesigner
  {
    DesignerActionListCollection actionLists;

    public HierarchyChartDesigner()
    {
    }

    protected override void PostFilterEvents(IDictionary events)
    {
      // The base filtering runs first, so these removals act on the event set it leaves behind.
      base.PostFilterEvents(events);
      events.Remove("Click");
      events.Remove("Paint");
      events.Remove("MouseDown");
      events.Remove("MouseEnter");
      events.Remove("MouseLeave");
      events.Remove("MouseUp");
      events.Remove("MouseMove");
      events.Remove("DoubleClick");
      events.Remove("MouseHover");
    }

    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList list = new ArrayList();
        // The base components come first, and the chart's parts are appended after them.
        ICollection baseComponents = base.AssociatedComponents;
        if (baseComponents != null)
          list.InsertRange(0, baseComponents);

        // Add the columns of the table if they are in sites
        TreeTable table = ((HierarchyChart)Control).GanttTable;
        foreach (TableColumn column in table.Columns)
        {
          // Only parts that have a Site, meaning they are placed in the designer, are listed;
          // parts without one are skipped.
          if (column.Site != null)
            list.Add(column);
        }

        // Add the timescale rows if they are in sites
        TimeScale ts = ((HierarchyChart)Control).TimeScale;
        foreach (TimeScaleRow row in ts.Rows)
        {
          if (row.Site != null)
            list.Add(row);
        }

        // Add the timegrids if they are in sites
        GanttSheet gantt = ((HierarchyChart)Control).GanttSheet;
        foreach (TimeGrid grid in gantt.TimeGrids)
        {
          if (grid.Site != null)
            list.Add(grid);
        }

        return list;
      }
    }

    public override IList SnapLines
    {
      get
      {
        IList snapLines = base.SnapLines;
        HierarchyChart chart = (HierarchyChart)Control;
        int height = chart.GanttTable.ColumnHeaderHeight;
        // The border thickness shifts the header line: with a 20-pixel header height, Fixed3D puts
        // the top snap line at 22 and FixedSingle puts it at 21.
        if (chart.BorderStyle == BorderStyle.Fixed3D)
          height += 2;
        if (chart.BorderStyle == BorderStyle.FixedSingle)
          height += 1;
        snapLines.Add(new SnapLine(SnapLineType.Top, height, SnapLinePriority.Medium));
        // The Right and Left snap lines share the splitter position, so controls can align to
        // either side of it.
        snapLines.Add(new SnapLine(SnapLineType.Right, ((HierarchyChart)Control).SplitterPosition, SnapLinePriority.Medium));
        snapLines.Add(new SnapLine(SnapLineType.Left, ((HierarchyChart)Control).SplitterPosition, SnapLinePriority.Medium));
        return snapLines;
      }
    }

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        // The list is built on first access and kept in actionLists, so later calls return the
        // same collection.
        if (actionLists == null)
        {
          actionLists = new DesignerActionListCollection();
          actionLists.Add(new HierarchyChartActionList((HierarchyChart)Control, this));
        }
        return actionLists;
      }
    }

  }

  class GanttChartDesigner : HierarchyChartDesigner
  {
    public GanttChartDesigner()
    {
    }
  }

}

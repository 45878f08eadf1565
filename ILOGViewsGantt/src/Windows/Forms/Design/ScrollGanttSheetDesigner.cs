using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <summary>
  /// Designer of the Windows Forms scroll gantt sheets: the smart tag panel of the sheet, and the
  /// sited time scale rows and time grids copied and deleted with it.
  /// </summary>
  internal class ScrollGanttSheetDesigner : ControlDesigner
  {
    DesignerActionListCollection actionLists;

    public ScrollGanttSheetDesigner()
    {
    }

    /// <summary>
    /// The sheet handles the mouse and its painting itself, so these events are hidden.
    /// </summary>
    protected override void PostFilterEvents(IDictionary events)
    {
      base.PostFilterEvents(events);
      events.Remove("Click");
      events.Remove("Paint");
      events.Remove("DoubleClick");
    }

    public override ICollection AssociatedComponents
    {
      get
      {
        ArrayList list = new ArrayList();
        ICollection baseComponents = base.AssociatedComponents;
        if (baseComponents != null)
          list.InsertRange(0, baseComponents);
        ScrollGanttSheet sheet = (ScrollGanttSheet)Control;
        foreach (TimeScaleRow row in sheet.TimeScaleRows)
        {
          if (row.Site != null)
            list.Add(row);
        }
        foreach (TimeGrid grid in sheet.TimeGrids)
        {
          if (grid.Site != null)
            list.Add(grid);
        }
        return list;
      }
    }

    public override DesignerActionListCollection ActionLists
    {
      get
      {
        if (actionLists == null)
        {
          actionLists = new DesignerActionListCollection();
          actionLists.Add(CreateActionList());
        }
        return actionLists;
      }
    }

    /// <summary>
    /// Creates the smart tag panel of the sheet.
    /// </summary>
    internal virtual DesignerActionList CreateActionList()
    {
      return new ScrollGanttSheetActionList((ScrollGanttSheet)Control, this);
    }
  }

  /// <summary>
  /// Designer of the Windows Forms scroll activity sheets: the scroll gantt sheet designer, whose
  /// panel also switches the creation of constraints with the mouse.
  /// </summary>
  internal class ScrollActivitySheetDesigner : ScrollGanttSheetDesigner
  {
    internal override DesignerActionList CreateActionList()
    {
      return new ScrollActivitySheetActionList((ScrollActivitySheet)Control, this);
    }
  }

  /// <summary>
  /// Smart tag panel of a <see cref="ScrollActivitySheet"/>.
  /// </summary>
  internal class ScrollActivitySheetActionList : ScrollGanttSheetActionList
  {
    ScrollActivitySheet sheet;

    public ScrollActivitySheetActionList(ScrollActivitySheet sheet, ControlDesigner designer)
      : base(sheet, designer)
    {
      this.sheet = sheet;
    }

    /// <summary>
    /// Set through the property descriptor so the designer records the change.
    /// </summary>
    public bool CanCreateConstraint
    {
      get { return sheet.CanCreateConstraint; }
      set { System.ComponentModel.TypeDescriptor.GetProperties(sheet)["CanCreateConstraint"].SetValue(sheet, value); }
    }

    public override DesignerActionItemCollection GetSortedActionItems()
    {
      DesignerActionItemCollection items = base.GetSortedActionItems();
      items.Add(new DesignerActionPropertyItem("CanCreateConstraint",
        "Enable Creating Constraints", "Behavior",
        "Enable creating constraint links with the mouse pointer."));
      return items;
    }
  }
}

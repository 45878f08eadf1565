/*
 * Designer for the GanttSheet control. It adds the sheet's sited time grids to the components the
 * design surface manages together with the sheet. It also supplies a smart-tag action list, which
 * is built on first request and then reused.
 */
using System.ComponentModel.Design;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <exclude />
  internal class GanttSheetDesigner
    : System.Windows.Forms.Design.ControlDesigner
  {
    #region Constructor
    /// <include file='../../../CodeComments.xml' path='CodeComments/Constructor[@name="GanttSheetDesigner()"]/*' />
    public GanttSheetDesigner()
    {
    }
    #endregion

    #region Override
    /// <exclude />
    public override System.Collections.ICollection AssociatedComponents
    {
      get
      {
        ArrayList result = new ArrayList();
        // Base components come first, and the time grids are appended after them.
        ICollection coll = base.AssociatedComponents;
        if (coll != null)
        {
          result.InsertRange(0, coll);
        }
        // Control must be a GanttSheet; any other control makes this cast throw.
        var chart1 = (GanttSheet)Control;
        foreach (TimeGrid timeGrid in chart1.TimeGrids)
        {
          // Only grids that have a site on the design surface are included, since unsited grids
          // are not designer components.
          if (timeGrid.Site != null)
          {
            result.Add(timeGrid);
          }
        }
        return result;
      }
    }

    /// <exclude />
    protected override void PostFilterProperties(IDictionary props)
    {
      base.PostFilterProperties(props);
    }

    /// <include file='../../../CodeComments.xml' path='CodeComments/Property[@name="ActionLists"]/*' />
    public override DesignerActionListCollection ActionLists
    {
      [
      System.Security.Permissions.PermissionSet(
        System.Security.Permissions.SecurityAction.LinkDemand,
        Unrestricted=true)
      ]
      get
      {
        // The list is built lazily once and kept in actionLists for later calls.
        if (actionLists == null)
        {
          actionLists = new DesignerActionListCollection();
          actionLists.Add(
            new GanttSheetActionList((GanttSheet)Control, this));
        }
        return actionLists;
      }
    }
    #endregion

    #region Data members
    DesignerActionListCollection actionLists;
    #endregion
  }
}

/*
 * Exposes a Gantt sheet's settings as designer smart-tag items. Property getters read the sheet
 * directly, but setters go through the sheet's PropertyDescriptor, so the change passes through
 * the component model rather than a plain assignment. The two method items reset or edit the bar
 * styles, wrapping the change in OnComponentChanging and OnComponentChanged whenever an
 * IComponentChangeService is available. GetSortedActionItems adds constraint or reservation items
 * only when the sheet is of the matching subtype.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  // ActionList for the ActionLists available in the Visual Designer
  internal class GanttSheetActionList : System.ComponentModel.Design.DesignerActionList
  {
    private GanttSheet chart;

    public GanttSheetActionList(GanttSheet ctrl, System.Windows.Forms.Design.ControlDesigner designer) : base(ctrl)
    {
      chart = ctrl;
      this.designer = designer;
    }

    /// <summary>
    /// Looks the property up by name through TypeDescriptor and throws ArgumentException when none
    /// matches, so a misspelled name fails at once instead of silently doing nothing.
    /// </summary>
    private PropertyDescriptor GetPropertyByName(string propName)
    {
      PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)[propName];
      if (prop == null)
        throw new ArgumentException("Matching HierarchyChart property not found!", propName);

      return prop;
    }

    public ILOG.Views.Windows.Forms.IRowController RowController
    {
      get { return chart.RowController; }
      // Setting through the descriptor instead of chart.RowController lets the designer raise its
      // change notifications for the property.
      set { GetPropertyByName("RowController").SetValue(chart, value); }
    }

	public bool CanEditActivities
	{
		get { return chart.CanEditActivities; }
		set { GetPropertyByName("CanEditActivities").SetValue(chart, value); }
	}

	public bool CanCopyReservation
	{
		// On a sheet that is not a ScheduleSheet, the getter reports false and the setter does
		// nothing; GetSortedActionItems only lists this item for a ScheduleSheet.
		get { if (!(chart is ScheduleSheet)) return false; return ((ScheduleSheet)chart).CanCopyReservation;}
		set { if (chart is ScheduleSheet) GetPropertyByName("CanCopyReservation").SetValue(chart, value); }
	}

    public bool CanMoveReservation
    {
		get { if (!(chart is ScheduleSheet)) return false; return ((ScheduleSheet)chart).CanMoveReservation;}
		set { if (chart is ScheduleSheet) GetPropertyByName("CanMoveReservation").SetValue(chart, value); }
    }

	public bool CanCreateConstraint
	{
		// Same guard as the reservation properties, but for ActivitySheet: reads give false and
		// writes are ignored on other sheets.
		get { if (!(chart is ActivitySheet)) return false; return ((ActivitySheet)chart).CanCreateConstraint;}
		set { if (chart is ActivitySheet) GetPropertyByName("CanCreateConstraint").SetValue(chart, value); }
	}

    public System.DateTime FirstVisibleTime
    {
      get { return chart.FirstVisibleTime; }
      set { GetPropertyByName("FirstVisibleTime").SetValue(chart, value); }
    }

    public override System.ComponentModel.Design.DesignerActionItemCollection GetSortedActionItems()
    {
      DesignerActionItemCollection items = new DesignerActionItemCollection();
      // Property items refer to this class's properties by their string names, and method items
      // refer to its private methods; renaming a member without updating these strings breaks the
      // smart tag. The final true on the method items also offers them as designer verbs.
      items.Add(new DesignerActionPropertyItem("RowController", "Connect To", "Data", "Sets the row controller component."));
      items.Add(new DesignerActionPropertyItem("FirstVisibleTime", "Set Date", "Appearance", "Sets the first visible date"));
      items.Add(new DesignerActionMethodItem(this, "EditBarStyle", "Edit Bar Style...", "Appearance", true));
      items.Add(new DesignerActionMethodItem(this, "ResetDefaultBarStyle", "Reset Default Bar Styles", "Appearance", true));
      items.Add(new DesignerActionPropertyItem("CanEditActivities", "Enable Editing Activity Bars", "Behavior", "Enable editing activity bars with the mouse pointer."));
      // ActivitySheet is tested first, so at most one of the two subtype groups is added.
      if (chart is ActivitySheet){
	    items.Add(new DesignerActionPropertyItem("CanCreateConstraint", "Enable Creating Constraints", "Behavior", "Enable creating constraint links with the mouse pointer."));
      }
	  else if (chart is ScheduleSheet){
        items.Add(new DesignerActionPropertyItem("CanCopyReservation", "Enable Copying Reservations", "Behavior", "Enable copying a reservation the mouse pointer."));
        items.Add(new DesignerActionPropertyItem("CanMoveReservation", "Enable Moving Reservations", "Behavior", "Enable changing the resource of a reservation the mouse pointer."));
	  }
      return items;
    }
    private void ResetDefaultBarStyle()
    {
      PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
      // Outside a design host the service can be null; the reset still happens, just without
      // change notifications.
      IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
      ActivityBarStyleCollection old = chart.ActivityBarStyles;
      if (changeService != null)
        changeService.OnComponentChanging(chart, prop);
      chart.ResetActivityBarStyles();
      if (changeService != null)
        changeService.OnComponentChanged(chart, prop, old, old);
    }
    private void EditBarStyle()
    {
      GanttSheet sheet = chart;
      // The dialog is created on first use and kept in the editor field for later calls.
      if (editor == null)
        editor = new ActivityBarStylesDialog();
      ActivityBarStyleCollection old = sheet.ActivityBarStyles;
      editor.Styles = old;
      // Only when the dialog returns OK are the edited styles applied with SetDesignTimeBarStyles
      // between the change notifications; otherwise this method applies nothing further.
      if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
      {
        PropertyDescriptor prop = TypeDescriptor.GetProperties(sheet)["ActivityBarStyles"];
        IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
        if (changeService != null)
          changeService.OnComponentChanging(sheet, prop);
        GanttSheet.SetDesignTimeBarStyles(sheet, old, editor.Styles);
        if (changeService != null)
          changeService.OnComponentChanged(sheet, prop, old, old);
      }
    }

    private ActivityBarStylesDialog editor;
    private ControlDesigner designer;
  }
}

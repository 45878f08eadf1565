/*
 * Smart-tag panel for a ScrollGanttSheet on the design surface. The public properties read
 * straight from the sheet. Their setters go through the sheet's PropertyDescriptor, so the
 * designer handles the change instead of the sheet being set directly. GetSortedActionItems lists
 * items by name: property items point at these properties and method items point at the private
 * methods below. The Behavior items differ between activity sheets and schedule sheets. Three
 * actions change the sheet's appearance: resetting bar styles, editing them in a dialog, and
 * applying an auto-format row.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Data;
using System.Windows.Forms.Design;
using ILOG.Views;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  class ScrollGanttSheetActionList : DesignerActionList
  {
    private ScrollGanttSheet chart;
    /// <summary>
    /// The dialog is created on first use and then reused by every later EditBarStyle call.
    /// </summary>
    private ActivityBarStylesDialog editor;
    private ControlDesigner designer;

    public ScrollGanttSheetActionList(ScrollGanttSheet ctrl, ControlDesigner designer) : base(ctrl)
    {
      chart = ctrl;
      this.designer = designer;
    }

    private PropertyDescriptor GetPropertyByName(String propName)
    {
      // Throws ArgumentException when the sheet has no property with this name, so a misspelled
      // name fails loudly instead of doing nothing.
      PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)[propName];
      if (prop == null)
        throw new ArgumentException("Matching HierarchyChart property not found!", propName);
      
      return prop;
    }

    public IRowController RowController
    {
      get
      {
        return chart.RowController;
      }
      set
      {
        GetPropertyByName("RowController").SetValue(chart, value);
      }
    }

    public bool CanEditActivities
    {
      get
      {
        return chart.CanEditActivities;
      }
      set
      {
        GetPropertyByName("CanEditActivities").SetValue(chart, value);
      }
    }

    public bool CanCopyReservation
    {
      get
      {
        // On sheets other than schedule sheets, the getter reports false and the setter does
        // nothing. GetSortedActionItems also shows this item only for schedule sheets.
        if (!(chart is ScrollScheduleSheet))
          return false;
        return ((ScrollScheduleSheet)chart).CanCopyReservation;
      }
      set
      {
        if (chart is ScrollScheduleSheet)
          GetPropertyByName("CanCopyReservation").SetValue(chart, value);
      }
    }

    public bool CanMoveReservation
    {
      get
      {
        if (!(chart is ScrollScheduleSheet))
          return false;
        return ((ScrollScheduleSheet)chart).CanMoveReservation;
      }
      set
      {
        if (chart is ScrollScheduleSheet)
          GetPropertyByName("CanMoveReservation").SetValue(chart, value);
      }
    }

    public bool CanCreateConstraint
    {
      get
      {
        // Same guard as the reservation properties, but for activity sheets.
        if (!(chart is ScrollActivitySheet))
          return false;
        return ((ScrollActivitySheet)chart).CanCreateConstraint;
      }
      set
      {
        if (chart is ScrollActivitySheet)
          GetPropertyByName("CanCreateConstraint").SetValue(chart, value);
      }
    }

    public DateTime FirstVisibleTime
    {
      get
      {
        return chart.FirstVisibleTime;
      }
      set
      {
        GetPropertyByName("FirstVisibleTime").SetValue(chart, value);
      }
    }

    public override DesignerActionItemCollection GetSortedActionItems()
    {
      DesignerActionItemCollection items = new DesignerActionItemCollection();
      // Each property item's name must match a public property of this class. Each method item
      // names a private method of this class, and its last argument true also shows that action as
      // a designer verb.
      items.Add(new DesignerActionPropertyItem("RowController", "Connect To", "Data", "Sets the row controller component."));
      items.Add(new DesignerActionPropertyItem("FirstVisibleTime", "Set Date", "Appearance", "Sets the first visible date"));
      items.Add(new DesignerActionMethodItem(this, "EditBarStyle", "Edit Bar Style...", "Appearance" ,true));
      items.Add(new DesignerActionMethodItem(this, "ResetDefaultBarStyle", "Reset Default Bar Styles", "Appearance" ,true));
      items.Add(new DesignerActionPropertyItem("CanEditActivities", "Enable Editing Activity Bars", "Behavior", "Enable editing activity bars with the mouse pointer."));
      // The activity check comes first, so a sheet that is both kinds gets only the constraint
      // item.
      if (chart is ScrollActivitySheet)
        items.Add(new DesignerActionPropertyItem("CanCreateConstraint", "Enable Creating Constraints", "Behavior", "Enable creating constraint links with the mouse pointer."));
      else if (chart is ScrollScheduleSheet) {
        items.Add(new DesignerActionPropertyItem("CanCopyReservation", "Enable Copying Reservations", "Behavior", "Enable copying a reservation the mouse pointer."));
        items.Add(new DesignerActionPropertyItem("CanMoveReservation", "Enable Moving Reservations", "Behavior", "Enable changing the resource of a reservation the mouse pointer."));
      }
      items.Add(new DesignerActionMethodItem(this, "AutoFormat", "Auto Format...", "Appearance", true));
      
      return items;
    }

    private void ResetDefaultBarStyle()
    {
      PropertyDescriptor property = TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
      // The changing and changed notifications around the reset let the designer record the
      // change. Both the old and new arguments are the collection captured before the reset.
      IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
      ActivityBarStyleCollection oldBarStyles = chart.ActivityBarStyles;
      if (changeService != null)
      {
        changeService.OnComponentChanging(chart, property);
      }
      chart.ResetActivityBarStyles();
      if (changeService != null)
      {
        changeService.OnComponentChanged(chart, property, oldBarStyles, oldBarStyles);
      }
    }

    private void EditBarStyle()
    {
      // This local copy hides the field of the same name for the rest of the method.
      ScrollGanttSheet chart = this.chart;
      if (this.editor == null)
      {
        this.editor = new ActivityBarStylesDialog();
      }
      ActivityBarStyleCollection oldBarStyles = chart.ActivityBarStyles;
      // The dialog edits the current collection. SetDesignTimeBarStyles then receives both the
      // original and the edited styles, and runs only when the user presses OK.
      this.editor.Styles = oldBarStyles;
      if (this.editor.ShowDialog() == DialogResult.OK)
      {
        PropertyDescriptor property = TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
        IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
        if (changeService != null)
        {
          changeService.OnComponentChanging(chart, property);
        }
        GanttSheet.SetDesignTimeBarStyles(chart, oldBarStyles, this.editor.Styles);
        if (changeService != null)
        {
          changeService.OnComponentChanged(chart, property, oldBarStyles, oldBarStyles);
        }
      }
    }

    private void AutoFormat()
    {
      ScrollGanttSheet c = chart;
      ScrollGanttSheetAutoFormatDialog dlg = new ScrollGanttSheetAutoFormatDialog(c);
      if (dlg.ShowDialog() == DialogResult.OK)
      {
        DataRow data = dlg.SelectedData;
        if (data != null)
        {
          // Properties are looked up on the ScrollGanttSheet type, so a column counts only if its
          // name matches one of that type's properties. Other columns are ignored.
          PropertyDescriptorCollection c_props = TypeDescriptor.GetProperties(typeof(ScrollGanttSheet));
          int c_nb_props = c_props.Count;
          // All changes go into one designer transaction, which groups them into a single undoable
          // step. With no designer host, the changes are applied without a transaction.
          IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
          DesignerTransaction transaction = null;
          try
          {
            if (host != null)
              transaction = host.CreateTransaction("Auto Format");
            foreach (DataColumn col in data.Table.Columns)
            {
              object v = data[col];
              PropertyDescriptor col_prop = c_props[col.ColumnName];
              if (col_prop != null)
              {
                // save the old value
                object oldValue = col_prop.GetValue(c);
                // there is no serializer for visibility restriction so we cannot create an instance having such a value (DBNull)
                if (Convert.IsDBNull(v) || (v.ToString().Length == 0))
                {
                  // A DBNull or empty cell resets the property to its default instead of
                  // converting the text.
                  col_prop.ResetValue(c);
                }
                else
                {
                  try
                  {
                    System.ComponentModel.TypeConverter convert = col_prop.Converter;   
                    // The cell text is parsed with the property's own converter. If conversion or
                    // assignment throws, the exception is swallowed and the property keeps its
                    // value, and the remaining columns are still applied.
                    object newValue = convert.ConvertFromString(v.ToString());
                    col_prop.SetValue(c, newValue);
                  }
                  catch (Exception)
                  {
                  }
                }
              }
            }
          }
          finally
          {
            // The transaction is committed in the finally block, so changes already applied are
            // kept even if a later step throws.
            if (transaction != null)
              transaction.Commit();
          }
        }
      }
    }
  }
}

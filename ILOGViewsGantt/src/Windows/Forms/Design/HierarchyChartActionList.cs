using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Windows.Forms.Design 
{
  /// <summary>
  /// Implements a smart tag panel for a <see cref="HierarchyChart"/> control.
  /// </summary>
  /// <doc preliminary="yes"/>
  internal class HierarchyChartActionList : DesignerActionList
  {
    /// <summary>
    /// Creates a new action list and associates it with a HierarchyChart control.
    /// </summary>
    /// <param name="ctrl">The HierarchyChart control</param>
    /// <param name="designer">The control designer</param>
    public HierarchyChartActionList(HierarchyChart ctrl, ControlDesigner designer) : base(ctrl)
    {
      chart = ctrl;
      this.designer = designer;
    }

    /// <summary>
    /// Throws ArgumentException when the chart has no property of that name, so a misspelled name
    /// in a setter fails at once instead of being ignored.
    /// </summary>
    private PropertyDescriptor GetPropertyByName(string propName)
    {
      PropertyDescriptor pd;
      pd = TypeDescriptor.GetProperties(chart)[propName];
      if (pd == null)
      {
        throw new System.ArgumentException("Matching HierarchyChart property not found!", propName);
      }
      return pd;
    }

    /// <summary>
    /// Gets or sets the Gantt data model.
    /// </summary>
    public ILOG.Views.Gantt.Data.IGanttModel GanttModel
    {
      get
      {
        return chart.GanttModel;
      }
      set
      {
        // Setting through the property descriptor instead of on the chart directly raises the
        // designer change notifications, which makes the change undoable and marks the form dirty.
        GetPropertyByName("GanttModel").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether columns of the table can be moved by the mouse.
    /// </summary>
    public bool CanMoveTableColumns
    {
      get
      {
        return chart.CanMoveTableColumns;
      }
      set
      {
        GetPropertyByName("CanMoveTableColumns").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether columns of the table can be resized by the mouse.
    /// </summary>
    public bool CanResizeTableColumns
    {
      get
      {
        return chart.CanResizeTableColumns;
      }
      set
      {
        GetPropertyByName("CanResizeTableColumns").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether rows can be resized by the mouse.
    /// </summary>
    public bool CanResizeRows
    {
      get
      {
        return chart.CanResizeRows;
      }
      set
      {
        GetPropertyByName("CanResizeRows").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the row headers (numbers on the left) are visible.
    /// </summary>
    public bool RowHeadersVisible
    {
      get
      {
        return chart.RowHeadersVisible;
      }
      set
      {
        GetPropertyByName("RowHeadersVisible").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether activities can be edited by the mouse.
    /// </summary>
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

    /// <summary>
    /// Gets or sets a value indicating whether reservations can be copied by the mouse.
    /// </summary>
    public bool CanCopyReservation
    {
      get
      {
        // Reservation options exist only on ScheduleChart. For any other chart the getter reports
        // false and the setter does nothing.
        if (!(chart is ScheduleChart))
          return false;
        return ((ScheduleChart)chart).CanCopyReservation;
      }
      set
      {
        if (chart is ScheduleChart)
        {
          GetPropertyByName("CanCopyReservation").SetValue(chart, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether reservations can be moved to
    /// another resource by the mouse.
    /// </summary>
    public bool CanMoveReservation
    {
      get
      {
        if (!(chart is ScheduleChart))
          return false;
        return ((ScheduleChart)chart).CanMoveReservation;
      }
      set
      {
        if (chart is ScheduleChart)
        {
          GetPropertyByName("CanMoveReservation").SetValue(chart, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether constraints can be created by the mouse.
    /// </summary>
    public bool CanCreateConstraint
    {
      get
      {
        // Constraint creation exists only on GanttChart, so other charts read false and ignore
        // writes.
        if (!(chart is GanttChart))
          return false;
        return ((GanttChart)chart).CanCreateConstraint;
      }
      set
      {
        if (chart is GanttChart)
        {
          GetPropertyByName("CanCreateConstraint").SetValue(chart, value);
        }
      }
    }

    /// <summary>
    /// Gets or sets the first visible time.
    /// </summary>
    public System.DateTime FirstVisibleTime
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
    /// <summary>
    /// Returns the collection of DesignerActionItem objects contained in the list.
    /// </summary>
    /// <returns>A DesignerActionItem array that contains the items in this list.</returns>
    public override DesignerActionItemCollection GetSortedActionItems()
    {
      DesignerActionItemCollection items = new DesignerActionItemCollection();
      items.Add(new DesignerActionPropertyItem("GanttModel", "Choose Data Model", "Data",
        "Sets the Gantt data model displayed by the control"));
      items.Add(new DesignerActionPropertyItem("FirstVisibleTime", "Set Date", "Appearance",
        "Sets the first visible date"));
      items.Add(new DesignerActionMethodItem(this, "EditColumns", 
        "Edit Columns...", "Appearance", true));
      items.Add(new DesignerActionMethodItem(this, "ResetDefaultColumns",
        "Reset Default Columns", "Appearance", true));
      items.Add(new DesignerActionMethodItem(this, "EditBarStyle",
        "Edit Bar Style...", "Appearance", true));
      items.Add(new DesignerActionMethodItem(this, "ResetDefaultBarStyle",
        "Reset Default Bar Styles", "Appearance", true));
      items.Add(new DesignerActionPropertyItem("CanEditActivities",
        "Enable Editing Activity Bars", "Behavior",
        "Enable editing activity bars with the mouse pointer."));
      // Only the panel entries that the actual chart type supports are listed, which keeps them in
      // step with the type checks in the property accessors.
      if (chart is GanttChart) 
      {
        items.Add(new DesignerActionPropertyItem("CanCreateConstraint",
          "Enable Creating Constraints", "Behavior",
          "Enable creating constraint links with the mouse pointer."));
      }
      else if (chart is ScheduleChart) 
      {
        items.Add(new DesignerActionPropertyItem("CanCopyReservation",
          "Enable Copying Reservations", "Behavior",
          "Enable copying a reservation the mouse pointer."));
        items.Add(new DesignerActionPropertyItem("CanMoveReservation",
          "Enable Moving Reservations", "Behavior",
          "Enable changing the resource of a reservation the mouse pointer."));
      }
      items.Add(new DesignerActionPropertyItem("CanResizeRows", "Enable Resizing Rows", "Behavior",
        "Enable resizing rows of the table with the mouse pointer"));
      items.Add(new DesignerActionPropertyItem("CanResizeTableColumns", "Enable Resizing Columns", "Behavior",
        "Enable resizing columns of the table with the mouse pointer"));
      items.Add(new DesignerActionPropertyItem("CanMoveTableColumns", "Enable Moving Columns", "Behavior",
        "Enable changing the order of columns with the mouse pointer"));
      items.Add(new DesignerActionMethodItem(this, "AutoFormat", "Auto Format...", "All", true));

      return items;
    }

    /// <summary>
    /// Applies one row of the auto-format table to the chart. Each column name is matched to a
    /// HierarchyChart property, and columns with no matching property are skipped.
    /// </summary>
    private void AutoFormat()
    {
      HierarchyChart chart = this.chart;
      HierarchyChartAutoFormatDialog dialog =
        new HierarchyChartAutoFormatDialog(chart);
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        DataRow row = dialog.SelectedData;
        if (row != null)
        {
          // Start a new designer transaction and suspend publishing until the accumulated changes have finished 
          IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
          DesignerTransaction t = null;

          // Process each property value in the collection 
          PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(HierarchyChart));
          int len = properties.Count;
          try
          {
            // The transaction groups all property changes into a single undo step. Without a
            // designer host the changes are applied with no transaction.
            if (host != null)
              t = host.CreateTransaction("Auto Format");
            foreach (DataColumn col in row.Table.Columns)
            {
              object colValue = row[col];
              PropertyDescriptor prop = properties[col.ColumnName];
              if (prop != null)
              {
                prop.GetValue(chart);
                // A DBNull or empty cell resets the property to its default rather than trying to
                // convert an empty string.
                if (Convert.IsDBNull(colValue) || colValue.ToString().Length == 0)
                {
                  prop.ResetValue(chart);
                }
                else
                {
                  // A value that fails to convert or set is skipped, so one bad cell does not stop
                  // the rest of the format from being applied.
                  try
                  {
                    TypeConverter converter = prop.Converter;
                    object value = converter.ConvertFromString(colValue.ToString());
                    prop.SetValue(chart, value);
                  }
                  catch(System.Exception)
                  {
                  }
                }
              }
            }
          }
          finally
          {
            // Be sure the transaction is closed and publishing is resumed
            if (t != null)
              t.Commit();
          }
        }
      }
    }
    
    // The following methods are the actions algorithms
    /// <summary>
    /// Action algorithm to reset the columns.
    /// </summary>
    /// <doc preliminary="yes"/>
    public void ResetDefaultColumns()
    {
      IComponentChangeService changeService =
          (IComponentChangeService)GetService(typeof(IComponentChangeService));
      PropertyDescriptor pd =
        TypeDescriptor.GetProperties(chart)["TableColumns"];
      object oldValue = pd != null ? pd.GetValue(chart) : null;
      if (changeService != null)
        changeService.OnComponentChanging(chart, pd);
      chart.GanttTable.ResetColumns();
      if (changeService != null)
        changeService.OnComponentChanged(chart, pd, oldValue, pd != null ? pd.GetValue(chart) : null);
    }

    private void EditColumns()
    {
      ILOG.Views.Internal.EditorServiceContext.EditValue(this.designer, chart, "TableColumns");
    }
    /// <summary>
    /// Action algorithm to reset the activity bar styles.
    /// </summary>
    /// <doc preliminary="yes"/>
    private void ResetDefaultBarStyle()
    {
      IComponentChangeService changeService =
          (IComponentChangeService)GetService(typeof(IComponentChangeService));
      PropertyDescriptor pd =
        TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
      ActivityBarStyleCollection oldValue = chart.ActivityBarStyles;
      if (changeService != null)
        changeService.OnComponentChanging(chart, pd);
      // The change notifications wrap the reset so the designer records the ActivityBarStyles
      // change. The same collection object is passed as both old and new value.
      chart.ResetActivityBarStyles();

      if (changeService != null)
        changeService.OnComponentChanged(chart, pd, oldValue, oldValue);
    }
    private void EditBarStyle()
    {
      HierarchyChart chart = this.chart;
      // The dialog is created on first use and reused on later calls.
      if (editor == null)
        editor = new ActivityBarStylesDialog();

      ActivityBarStyleCollection oldstyles = chart.ActivityBarStyles;
      editor.Styles = oldstyles;
      if (editor.ShowDialog() == DialogResult.OK)
      {
        PropertyDescriptor pd =
          TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
        IComponentChangeService changeService =
            (IComponentChangeService)GetService(typeof(IComponentChangeService));
        if (changeService != null)
          changeService.OnComponentChanging(chart, pd);
        // The edited styles are applied to the existing collection object, which is why oldstyles
        // serves as both old and new value in the change notification.
        GanttSheet.SetDesignTimeBarStyles(chart, oldstyles, editor.Styles);
        if (changeService != null)
          changeService.OnComponentChanged(chart, pd, oldstyles, oldstyles);
      }
    }

    /// <summary>
    /// The control which this ActionList object deals with.
    /// </summary>
    HierarchyChart chart;
    /// <summary>
    /// The activity bar styles dialog editor.
    /// </summary>
    ActivityBarStylesDialog editor;
    /// <summary>
    /// The control designer
    /// </summary>
    ControlDesigner designer;
  }
}

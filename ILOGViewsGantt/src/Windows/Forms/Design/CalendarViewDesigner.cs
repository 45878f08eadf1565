/*
 * Supplies the design-time task menu for the calendar view. The designer builds one action list on
 * first request and keeps it. That list exposes four control properties and two commands. Property
 * getters read the control directly, while setters go through the control's property descriptors.
 * The auto-format command copies the values of a template row, chosen in a dialog, onto matching
 * control properties inside one designer transaction.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Web.Caching;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms.Design {
  class CalendarViewDesigner : ControlDesigner {

    public CalendarViewDesigner() {
    }

    DesignerActionListCollection actionLists;

    public override DesignerActionListCollection ActionLists {
      get {
        // The list is built once, on first access, and the same collection is returned afterwards;
        // Control is cast to CalendarView, so this designer must be attached to that control type.
        if (actionLists == null) {
          actionLists = new DesignerActionListCollection ();
          actionLists.Add(new CalendarViewActionList((CalendarView)Control, this ));
        }
        return actionLists;
      }
    }
  }

  // the CalendarViewActionList class is used to
  // implement the Task Menu for the CalendarView control
  class CalendarViewActionList : DesignerActionList {

    CalendarView chart;
    ControlDesigner designer;

    public CalendarViewActionList( CalendarView     ctrl, 
                                   ControlDesigner designer)
      :base(ctrl)  {
      this.chart = ctrl;
      this.designer = designer;
    }

    /// <summary>
    /// Looks up a property of the calendar view by name; an unknown name throws ArgumentException
    /// carrying that name instead of returning null.
    /// </summary>
    PropertyDescriptor GetPropertyByName( string propName ) {
      PropertyDescriptor prop =
        TypeDescriptor.GetProperties(chart)[propName];
      if (prop == null) {
        throw new ArgumentException("Matching CalendarView property not found!",
          propName);
      }
      else {
        return prop;
      }
    }

    public bool CanCreateActivities {
      // DOC_BEGIN CanCreateActivities
      /// <include file='Internal/code-doc/generated/CalendarView.cs.xml' path='doc/codeDoc[@id="CalendarView.CanCreateActivities.getter.bool.init:top"]/summary' />
        /// <include file='Internal/code-doc/generated/CalendarView.cs.xml' path='doc/codeDoc[@id="CalendarView.CanCreateActivities.getter.bool.init:top"]/remarks' />
        get {
        // DOC_END CanCreateActivities
        return chart.CanCreateActivities;
      }
      // Setting through the property descriptor rather than assigning chart.CanCreateActivities
      // lets the designer host be notified of the change, which undo and code serialization depend
      // on; the other setters below follow the same route.
      set {
        GetPropertyByName("CanCreateActivities").SetValue(chart, value);
      }
    }

    public bool CanEditActivities {
      // DOC_BEGIN CanEditActivities
      /// <include file='Internal/code-doc/generated/CalendarView.cs.xml' path='doc/codeDoc[@id="CalendarView.CanEditActivities.getter.bool.init:top"]/summary' />
        /// <include file='Internal/code-doc/generated/CalendarView.cs.xml' path='doc/codeDoc[@id="CalendarView.CanEditActivities.getter.bool.init:top"]/remarks' />
        get {
        // DOC_END CanEditActivities
        return chart.CanEditActivities;
      }
      set {
        GetPropertyByName("CanEditActivities").SetValue(chart, value);
      }
    }

    public IGanttModel GanttModel {
      get {
        return chart.GanttModel;
      }
      set {
        GetPropertyByName("GanttModel").SetValue(chart, value);
      }
    }

    public DateTime FirstVisibleDate {
      get {
        return chart.FirstVisibleDate;
      }
      set {
        GetPropertyByName("FirstVisibleDate").SetValue(chart, value);
      }
    }

    /// <summary>
    /// Property items bind by name to the properties of this action list, and method items to its
    /// methods, so each first string must match a member here exactly; the third string is the
    /// category that groups the entries, and the trailing true also lists each command as a
    /// designer verb.
    /// </summary>
    public override DesignerActionItemCollection GetSortedActionItems() {
      DesignerActionItemCollection collection
        = new DesignerActionItemCollection();

      collection.Add(new DesignerActionPropertyItem("GanttModel",
        "Choose Data Model",
        "Data",
        "Sets the Gantt data model displayed by the control"));

      collection.Add(new DesignerActionPropertyItem("FirstVisibleDate",
        "Set Date",
        "Appearance",
        "Sets the first visible date displayed by the control"));

      collection.Add(new DesignerActionPropertyItem("CanEditActivities",
        "Enable Editing Activities",
        "Behavior",
        "Allow to edit activities with the mouse pointer"));

      collection.Add(new DesignerActionPropertyItem("CanCreateActivities",
        "Enable Creating Activities",
        "Behavior",
        "Allow to create activities with the mouse pointer"));

      collection.Add(new DesignerActionMethodItem(
        this,
        "AutoFormat",
        "Auto Format...",
        "Action",
        true));

      collection.Add(new DesignerActionMethodItem(
        this,
        "EditBarStyles",
        "Edit Bar Styles...",
        "Action",
        true));

      return collection;
    }

    // Since the calendar can have an undefined number of bar styles,
    // the actionlist uses the internal EditorServiceContext to
    // launch the bar style list collection editor
    void EditBarStyles() {
      EditorServiceContext.EditValue(designer,
                                     chart,
                                     "BarStyles");
    }


    void AutoFormat() {
      CalendarView calendar = chart;

      calendar = (CalendarView)Component;
      CalendarAutoFormatDialog dlg = new CalendarAutoFormatDialog(calendar);
      // Nothing changes unless the dialog closes with OK and a template row was selected.
      if (dlg.ShowDialog() == DialogResult.OK) {
        DataRow selectedTemplate = dlg.SelectedData;
        if (selectedTemplate != null) {
          IDesignerHost host =
            (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
          DesignerTransaction transaction = null;
          PropertyDescriptorCollection properties =
            TypeDescriptor.GetProperties(typeof(CalendarView));
          int count = properties.Count;
          try {
            // Without a designer host no transaction is opened and each property is set on its
            // own; with one, all changes form a single "Auto Format" transaction, committed in the
            // finally block even if a later step throws.
            if (host != null) {
              transaction = host.CreateTransaction("Auto Format");
            }
            // Each template column names a CalendarView property, and columns with no matching
            // property are ignored; for example, a cell holding "True" for a bool property is
            // parsed by that property's type converter and then assigned.
            foreach (DataColumn propertyName in selectedTemplate.Table.Columns) {
              object propertyValue = selectedTemplate[propertyName];
              PropertyDescriptor prop = properties[propertyName.ColumnName];


              if (prop != null) {
                object o = prop.GetValue(calendar);

                // A DBNull or empty cell resets the property to its default instead of keeping the
                // current value.
                if (Convert.IsDBNull(propertyValue) ||
                    propertyValue.ToString().Length == 0) {
                  // It is a good idea to reset the bar style properties
                  // ( StyleFor, Style, BarStartRounding, BarStartRounding )
                  // because the calendar/calendar view resets
                  // CalendarBarStyle objects only when the bar
                  // customizer changes.

                  prop.ResetValue(calendar);
                }
                else {
                  // A value that fails to convert or to be set is skipped, and the remaining
                  // columns are still applied.
                  try {
                    TypeConverter converter = prop.Converter;
                    object newValue =
                      converter.ConvertFromString(propertyValue.ToString());
                    prop.SetValue(calendar, newValue);
                  }
                  catch (Exception) {
                    ;
                  }
                }
              }
            }
          }
          finally {
            if (transaction != null) {
              transaction.Commit();
            }
          }
        }
      }
    }
  }
}

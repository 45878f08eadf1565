/*
 * Provides design-time support for the CalendarView web control. It resolves the GanttModel
 * binding expression to a component with that name in the designer container, assigns that
 * component to the control, and subscribes to its four change events so that the design-time HTML
 * is redrawn whenever the model data changes. CheckGanttModelReference is the shared entry point:
 * Initialize, the GanttModel setter, OnComponentChanged and GetDesignTimeHtml all reach it.
 * PreFilterProperties swaps the control's GanttModel and BarStyles grid entries for properties
 * declared on this designer. A nested action list adds smart-tag items for the first visible date,
 * auto formatting and bar style editing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.Design;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms.Design;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI.Design {

  /// <summary>
  /// Designer for CalendarView control
  /// </summary>
  class CalendarViewDesigner : ControlDesigner {

    /// <summary>
    /// Created lazily by ActionLists and reused on later calls.
    /// </summary>
    private DesignerActionListCollection actionLists;

    #region Constructors

    public CalendarViewDesigner()
      : base() {

      // We want RenderDesignerRegion to be called after
      // UpdateDesignTimeHtml is called. Usually, it isn't.
      SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete,
                             true);
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// The collection is built on first access and then returned unchanged, so the action list
    /// keeps the component and designer it was created with.
    /// </summary>
    public override DesignerActionListCollection ActionLists {
      get {
        if (actionLists == null) {
          actionLists = new DesignerActionListCollection();
          actionLists.Add(new CalendarViewActionList((CalendarView)Component,
                                                  this));
        }
        return actionLists;
      }
    }

    /// <summary>
    /// Backed by the "GanttModel" data binding instead of a field. The value is the binding's
    /// expression, which CheckGanttModelReference treats as a component name in the designer
    /// container. Returns an empty string when no binding exists.
    /// </summary>
    public string GanttModel {
      get {
        DataBinding binding = DataBindings["GanttModel"];
        if (binding != null) {
          return binding.Expression;
        } else {
          return String.Empty;
        }
      }
      set {
        // Clearing the name removes the binding, so the next CheckGanttModelReference call
        // resolves the model to null.
        if (value == null || value.Length == 0) {
          DataBindings.Remove("GanttModel");
        } else {
          DataBinding binding = DataBindings["GanttModel"];
          if (binding == null) {
            binding = new DataBinding("GanttModel", typeof(IGanttModel), value);
          } else {
            binding.Expression = value;
          }
          // Runs for an existing binding too, after its expression has been updated in place.
          DataBindings.Add(binding);
        }
        // In case the property is not set from the .aspx file,
        // we need to handle the GanttModelChanged explicitely here
        OnGanttModelChanged();
        // Raised after the model has been re-resolved and names the binding that changed.
        OnBindingsCollectionChanged("GanttModel");
      }
    }

    #endregion Public Properties
    #region Internal Methods

    internal void OnGanttModelChanged() {
      CheckGanttModelReference();
    }

    /// <summary>
    /// Matches the control's model to the bound name. For example, if the name "m1" matches an
    /// IGanttModel component, and the control holds an unsited model, no handlers are detached;
    /// "m1" is then assigned and subscribed. If the name is empty and the control holds a null or
    /// unsited model, that model is kept. If the name is empty and the control holds a sited model,
    /// its handlers are detached and the control's model is set to null.
    /// </summary>
    internal void CheckGanttModelReference() {
      String name = GanttModel;

      CalendarView control = Component as CalendarView;
      IGanttModel model;

      if (name == null || name.Length == 0) {
        model = null;
      } else {
        // A name that matches no component, or matches a component that is not an IGanttModel,
        // yields null.
        model = Component.Site.Container.Components[name] as IGanttModel;
      }

      // True when the current model is null, is not a component, or is a component without a site.
      // Handlers are detached only from sited models.
      bool definedLocally = (!(control.GanttModel is IComponent)
        || (((IComponent)control.GanttModel).Site == null));

      if (definedLocally && (model == null)) {
        // If already defined locally: keep data locally;
        return;
      }

      // Reference comparison: when the resolved model is already set, nothing changes, so handlers
      // are not attached twice.
      if (control.GanttModel != model) {

        // Remove event subscription from the old model
        if (!definedLocally) {
          control.GanttModel.ActivitiesChanged -=
            new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
          control.GanttModel.ReservationsChanged -=
            new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
          control.GanttModel.ConstraintsChanged -=
            new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
          control.GanttModel.ResourcesChanged -=
            new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
        }

        // Set the new model
        control.GanttModel = model;

        // Subscribe to new model
        if (model != null) {
          control.GanttModel.ActivitiesChanged +=
            new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
          control.GanttModel.ReservationsChanged +=
            new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
          control.GanttModel.ConstraintsChanged +=
            new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
          control.GanttModel.ResourcesChanged +=
            new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
        }
      }
    }

    /// <summary>
    /// Each of the four handlers ignores its arguments and only redraws the design surface.
    /// </summary>
    private void GanttModel_ActivitiesChanged(object sender,
                                              ActivitiesChangeEventArgs e) {
      UpdateDesignTimeHtml();
    }
    private void GanttModel_ReservationsChanged(object sender,
                                                ReservationsChangeEventArgs e) {
      UpdateDesignTimeHtml();
    }
    private void GanttModel_ConstraintsChanged(
      object sender,
      ConstraintsChangeEventArgs e) {

      UpdateDesignTimeHtml();
    }
    private void GanttModel_ResourcesChanged(object sender,
                                             ResourcesChangeEventArgs e) {
      UpdateDesignTimeHtml();
    }

    /// <summary>
    /// Declared on the designer so that the BarStyles descriptor created in PreFilterProperties
    /// reads the control's collection through it.
    /// </summary>
    public CalendarViewBarStyleCollection BarStyles {
      get {
        return ((CalendarView)Component).BarStyles;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Redraws right after resetting so that the default styles show immediately.
    /// </summary>
    public void ResetBarStyles() {
      ((CalendarView)Component).ResetBarStyles();
      UpdateDesignTimeHtml();
    }

    /// <summary>
    /// Follows the ShouldSerialize naming pattern that TypeDescriptor looks for on the BarStyles
    /// property declared by this designer.
    /// </summary>
    public bool ShouldSerializeBarStyles() {
      return ((CalendarView)Component).ShouldSerializeBarStyles();
    }

    /// <summary>
    /// See <see cref="ControlDesigner.Initialize"/>.
    /// </summary>
    public override void Initialize(IComponent component) {
      base.Initialize(component);
      CalendarView control = component as CalendarView;
      // A control still inside BeginInit/EndInit is finished first, so its inner control is
      // complete before the model is resolved.
      if (control.InnerControl.IsInitializing()) {
        control.InnerControl.EndInit();
      }
      CheckGanttModelReference();
    }

    /// <summary>
    /// Releases all resources used by the designer.
    /// </summary>
    /// <param name="disposing">Indicates whether to clean up both managed and
    /// unmanaged resources.</param>
    protected override void Dispose
      (bool disposing) {

      if (disposing) {
        // Detaches the four handlers from whatever model the control holds at disposal.
        CalendarView control = Component as CalendarView;
        if ((control != null) && (control.GanttModel != null)) {
          control.GanttModel.ActivitiesChanged -=
            new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
          control.GanttModel.ReservationsChanged -=
            new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
          control.GanttModel.ConstraintsChanged -=
            new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
          control.GanttModel.ResourcesChanged -=
            new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
        }
      }
      base.Dispose(disposing);
    }


    /// <summary>
    /// Persists only the BarStyles collection as the control's inner markup, written by
    /// PropertyDescriptorUtil.
    /// </summary>
    public override string GetPersistenceContent() {
      CalendarView control = Component as CalendarView;
      StringWriter sw = new StringWriter();
      HtmlTextWriter tw = new HtmlTextWriter(sw);
      PropertyDescriptorUtil.WriteCollection(tw, control, "BarStyles");
      return sw.ToString();
    }

    /// <summary>
    /// Called when a component is changed.
    /// Notifies the designer that the specified component has been changed.
    /// </summary>
    /// <param name="sender">The context of the change.
    /// This will commonly be the designer or component being changed.</param>
    /// <param name="e">A <see cref="ComponentChangedEventArgs"/> that
    /// indicates the change.</param>
    public override void OnComponentChanged(object sender,
                                            ComponentChangedEventArgs e) {
      // Only changes to the GanttModel member trigger re-resolution; changes that carry no member
      // information go straight to the base class.
      if (e.Member != null) {
        string name = e.Member.Name;
        if (name.Equals("GanttModel")) {
          OnGanttModelChanged();
        }
      }
      base.OnComponentChanged(sender, e);
    }

    /// <summary>
    /// See <see cref="ControlDesigner.GetDesignTimeHtml"/>.
    /// </summary>
    public override string GetDesignTimeHtml() {
      // Re-resolves the model before rendering, so the preview follows the current binding even if
      // no change event arrived.
      CheckGanttModelReference();
      return base.GetDesignTimeHtml();
    }

    /// <summary>
    /// A property descriptor needs a special converter to be used.
    /// </summary>
    protected override void PreFilterProperties(IDictionary properties) {
      base.PreFilterProperties(properties);
      // Replaces the descriptor with a String-typed one on the designer. It keeps the original
      // attributes and appends a GanttModelConverter, so the grid edits the model's name and
      // routes it through the GanttModel setter above.
      PropertyDescriptor pd = (PropertyDescriptor)properties["GanttModel"];
      if (pd != null) {
        System.ComponentModel.AttributeCollection attributes = pd.Attributes;
        Attribute[] attrs = new Attribute[attributes.Count + 1];
        attributes.CopyTo(attrs, 0);
        attrs[attributes.Count] =
          new TypeConverterAttribute(typeof(GanttModelConverter));

        pd = TypeDescriptor.CreateProperty(this.GetType(),
                                           "GanttModel",
                                           typeof(String),
                                           attrs);
        properties["GanttModel"] = pd;
      }
      // BarStyles keeps its attributes and type but is redirected to the designer, which also
      // supplies ResetBarStyles and ShouldSerializeBarStyles.
      pd = (PropertyDescriptor)properties["BarStyles"];
      if (pd != null) {
        System.ComponentModel.AttributeCollection attributes = pd.Attributes;
        Attribute[] attrs = new Attribute[attributes.Count];
        attributes.CopyTo(attrs, 0);

        pd =
          TypeDescriptor.CreateProperty(this.GetType(),
            "BarStyles",
            typeof(
              CalendarViewBarStyleCollection),
            attrs);
        properties["BarStyles"] = pd;
      }
    }

    #endregion Public Methods

    #region CalendarViewActionList

    /// <summary>
    /// Smart-tag list for the control. Its setters go through the control's property descriptors
    /// instead of assigning directly, so the designer is told about each change.
    /// </summary>
    internal class CalendarViewActionList : DesignerActionList {
      private CalendarView chart;
      private ControlDesigner designer;

      public CalendarViewActionList(CalendarView ctrl,
                                ControlDesigner designer)
        : base(ctrl) {
        chart = ctrl;
        this.designer = designer;
      }

      /// <summary>
      /// Throws ArgumentException when the control exposes no property with the requested name.
      /// </summary>
      private PropertyDescriptor GetPropertyByName(string propName) {
        PropertyDescriptor prop =
          TypeDescriptor.GetProperties(chart)[propName];
        if (prop == null) {
          throw new ArgumentException("Matching CalendarView property not found!",
                                      propName);
        }
        return prop;
      }

      public IGanttModel GanttModel {
        get {
          return chart.GanttModel;
        }
        set {
          GetPropertyByName("GanttModel").SetValue(chart, value);
        }
      }

      public System.DateTime FirstVisibleDate {
        get {
          return chart.FirstVisibleDate;
        }
        set {
          GetPropertyByName("FirstVisibleDate").SetValue(chart, value);
        }
      }

      /// <summary>
      /// Items appear in the order they are added. "FirstVisibleDate" must match the property on
      /// this list, and the method item names must match the private methods below. GanttModel has
      /// no item.
      /// </summary>
      public override DesignerActionItemCollection GetSortedActionItems() {
        DesignerActionItemCollection items = new DesignerActionItemCollection();

        items.Add(new DesignerActionPropertyItem("FirstVisibleDate",
          "Set Date",
          "Appearance",
          "Sets the first visible date displayed by the control"));

        items.Add(new DesignerActionMethodItem(this,
          "AutoFormat",
          "Auto Format...",
          "Action",
          true));
        items.Add(new DesignerActionMethodItem(this,
          "EditBarStyles",
          "Edit Bar Styles...",
          "Action",
          true));
        return items;
      }

      /// <summary>
      /// Opens the editor for the control's BarStyles property through EditorServiceContext.
      /// </summary>
      private void EditBarStyles() {
        EditorServiceContext.EditValue(
            designer,
            chart,
            "BarStyles");
      }

      /// <summary>
      /// Applies the preset row chosen in the dialog. Each column sets the CalendarView property
      /// with the same name; columns without a matching property are skipped. All changes are
      /// grouped in one "Auto Format" transaction when a designer host is available.
      /// </summary>
      private void AutoFormat() {
        CalendarView control = (CalendarView)Component;
        CalendarAutoFormatDialog dialog = new CalendarAutoFormatDialog(control.InnerControl,
                                                                      typeof(CalendarView));
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
          DataRow row = dialog.SelectedData;
          if (row != null) {
            PropertyDescriptorCollection properties =
              TypeDescriptor.GetProperties(typeof(CalendarView));
            IDesignerHost dh =
              (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
            DesignerTransaction transaction = null;
            if (dh != null) {
              transaction = dh.CreateTransaction("Auto Format");
            }
            IEnumerator enumerator = row.Table.Columns.GetEnumerator();
            try {
              while (enumerator.MoveNext()) {
                DataColumn column = (DataColumn)enumerator.Current;
                object value = row[column];
                PropertyDescriptor property = properties[column.ColumnName];
                if (property != null) {
                  property.GetValue(control);
                  // A DBNull or empty cell resets the property to its default; any other cell is
                  // converted from its string form by the property's converter.
                  if ((Convert.IsDBNull(value)) || (value.ToString().Length == 0)) {
                    property.ResetValue(control);
                  } else {
                    // If a conversion or assignment fails, that property keeps its value and the
                    // remaining columns are still applied.
                    try {
                      TypeConverter converter2 = property.Converter;
                      object value3 = converter2.ConvertFromString(value.ToString());
                      property.SetValue(control, value3);
                    } catch (Exception) {
                    }
                  }
                }
              }
            } finally {
              // The commit sits in finally, so changes already made are committed even if the loop
              // throws.
              if (transaction != null) {
                transaction.Commit();
              }
              IDisposable disposable = enumerator as IDisposable;
              if (disposable != null) {
                disposable.Dispose();
              }
            }
          }
        }
      }
    }
    #endregion
  }
}

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms.Design;
using ILOG.Views.Gantt.Web.UI;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
    #region TimeScaleRowDesigner

    /// <summary>
    /// Object designer for a time scale row.
    /// </summary>
    class TimeScaleRowDesigner :
        ILOG.Views.Internal.FilterCutCopyPasteDeleteDesigner
    {
    }

    #endregion

    #region TimeGridConverter

    /// <summary>
    /// Type converter to serialize a TimeGrid.
    /// </summary>
    class TimeGridConverter : TypeConverter
    {
        /// <summary>
        /// Implements TypeConverter.CanConvertTo.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion, false otherwise.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            // Compared as object references, so only the exact InstanceDescriptor type takes this
            // branch.
            if ((object)destType == typeof(InstanceDescriptor))
                return true;
            else
                return base.CanConvertTo(context, destType);
        }

        /// <summary>
        /// Implements TypeConverter.ConvertTo.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">The System.Globalization.CultureInfo to use as the current culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destType">The Type that represents the type you want to convert to.</param>
        /// <returns>
        /// An Object that represents the converted value.
        /// </returns>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if ((object)destType == typeof(InstanceDescriptor))
            {
                // Looks up the public parameterless constructor of the value's own runtime type,
                // so a subclass of TimeGrid is recreated as itself rather than as its base.
                System.Reflection.ConstructorInfo ci = value.GetType().GetConstructor(new Type[] { });
                // No constructor arguments are passed and isComplete is false, so the serializer
                // creates the instance and then writes its changed properties as separate
                // statements.
                return new InstanceDescriptor(ci, null, false);
            }
            else
                return base.ConvertTo(context, culture, value, destType);
        }
    }

    #endregion

    /// <summary>
    /// Modal property-grid editor for an ActivityBarStyleCollection; it opens the bar styles dialog
    /// through the Windows Forms editor service.
    /// </summary>
    class ActivityBarStyleCollectionEditor : System.Drawing.Design.UITypeEditor
    {
        /// <summary>
        /// One dialog per editor instance, created on first use and reused for later edits.
        /// </summary>
        private ActivityBarStylesDialog editor;

        /// <summary>
        /// Implements UITypeEditor.EditValue.
        /// </summary>
        /// <param name="context">Optional context.</param>
        /// <param name="provider">Service provider.</param>
        /// <param name="value">Edited value.</param>
        /// <returns>value</returns>
        public override object EditValue(ITypeDescriptorContext context,
                                         IServiceProvider provider,
                                         object value)
        {
            if (provider != null)
            {
                System.Windows.Forms.Design.IWindowsFormsEditorService edSvc =
                    (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(
                        typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
                if (edSvc != null)
                {
                    if (editor == null)
                        editor = new ActivityBarStylesDialog();
                    ActivityBarStyleCollection coll = (ActivityBarStyleCollection)value;
                    // The dialog receives the live collection; it is changed only after the dialog
                    // returns OK.
                    editor.Styles = coll;

                    if (edSvc.ShowDialog(editor) == DialogResult.OK)
                    {
                        if (context != null)
                        {
                            // OnComponentChanging returns false when the component may not be
                            // changed; nothing is applied in that case and no changed notification
                            // is raised.
                            if (context.OnComponentChanging())
                            {
                                // The changing and changed notifications surround this call, so
                                // the designer records the edit and the markup is saved again.
                                GanttSheet.SetDesignTimeBarStyles(context.Instance, coll, editor.Styles);
                                context.OnComponentChanged();
                            }
                        }
                        else
                            coll.Set(editor.Styles);
                    }
                    // The same collection instance is returned whether the dialog was accepted or
                    // cancelled, because the edits were made in place.
                    return coll;
                }
            }
            return null;
        }

        /// <summary>
        /// Implements UITypeEditor.GetEditStyle.
        /// </summary>
        /// <param name="context">Optional context.</param>
        /// <returns>UITypeEditorEditStyle.Modal</returns>
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that opens the dialog.
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }
}

namespace ILOG.Views.Gantt.Web.UI
{
    /// <summary>
    /// Documentation placeholder for the namespace.
    /// </summary>
    class NamespaceDoc
    {
    }
}

namespace ILOG.Views.Gantt.Web.UI.Design
{
    /// <summary>
    /// Designer for the GanttSheet control.
    /// </summary>
    internal class ScrollGanttSheetDesigner :
        System.Web.UI.Design.ControlDesigner
    {
        /// <summary>
        /// The default constructor of a ScrollGanttSheetDesigner.
        /// </summary>
        public ScrollGanttSheetDesigner ()
        {
      		// Design-time HTML is requested only after the page has finished loading, so the
      		// TimeLine and RowController names can be found among the container's components.
      		SetViewFlags(System.Web.UI.Design.ViewFlags.DesignTimeHtmlRequiresLoadComplete,
                true);   
        }

        /// <summary>
        /// Creates an ActionList for the current control type.
        /// </summary>
        /// <returns>A ScrollGanttSheetActionList.</returns>
        public virtual ScrollGanttSheetActionList CreateActionList()
        {
            // Throws InvalidCastException if the designed component is not a ScrollGanttSheet.
            return new ScrollGanttSheetActionList((ScrollGanttSheet)this.Component, this);
        }

        /// <summary>
        /// Gets a collection of DesignerActionList objects to be associated with the
        /// control's designer.
        /// </summary>
        /// <returns>A collection of DesignerActionList objects</returns>
        public override DesignerActionListCollection ActionLists {
            get 
            {
                // Built once and cached. CreateActionList is virtual, so each derived designer
                // supplies its own list.
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection ();
                    actionLists.Add (this.CreateActionList ());
                }
                return actionLists;
            }
        }

        private DesignerActionListCollection actionLists;

        private bool restoringTimeLine;

        /// <summary>
        /// Gets or sets the data binding of the TimeLine
        /// property of the control that this designer is
        /// associated with.
        /// </summary>
        public string TimeLine
        {
            get
            {
                System.Web.UI.DataBinding db = DataBindings["TimeLine"];
                if (db != null)
                    return db.Expression;
                else
                    return string.Empty;
            }

            set
            {
                // Kept so the binding can be restored if the change notifications below throw.
                string oldValue = this.TimeLine;

                // A null or empty value removes the binding, which disconnects the time line.
                if ((null == value) || (0 == value.Length))
                    DataBindings.Remove("TimeLine");
                else
                {
                    System.Web.UI.DataBinding db = DataBindings["TimeLine"];
                    if (null == db)
                    {
                        db = new System.Web.UI.DataBinding("TimeLine",
                            typeof(ITimeLine),
                            value);
                    }
                    else
                        db.Expression = value;
                    // Added in both branches, so a binding that already existed is added again
                    // after its expression changes.
                    DataBindings.Add(db);
                }

                try
                {
                    OnTimeLineChanged ();
                    OnBindingsCollectionChanged ("TimeLine");
                }
                catch (Exception)
                {
                    // Restores the previous expression by calling this setter again, then rethrows
                    // the original exception. If the notifications also fail on the old value,
                    // that second exception leaves the catch block instead.
                    if (restoringTimeLine)
                        throw;
                    restoringTimeLine = true;
                    try
                    {
                        this.TimeLine = oldValue;
                    }
                    finally
                    {
                        restoringTimeLine = false;
                    }
                    throw;
                }
            }
        }

        internal void OnTimeLineChanged ()
        {
            CheckTimeLineReference ();
        }

        internal void CheckTimeLineReference()
        {
            string id = this.TimeLine;
            ScrollGanttSheet c = this.Component as ScrollGanttSheet;

            ITimeLine newRef = null;
            // The indexer gives null when no component has this name, and "as" gives null when the
            // component has the wrong type. Both cases leave newRef null. Site must be set at this
            // point.
            if ((id != null) && (id.Length != 0))
                newRef = this.Component.Site.Container.Components[id] as ITimeLine;

            // True when FirstVisibleTime differs from its default, that is, when the user has set
            // a date that would be written to the markup.
            bool isDirty = c.ShouldSerializeFirstVisibleTime ();

            // in the case that the TimeLine reference is bad and the TimeScale has
            // been modified, we don't want to clobber the TimeScale
            if ((isDirty) && (newRef == null))
                return;

            // Assigned only on a real change, so an unchanged reference never causes a set on the
            // control.
            if (c.TimeLine != newRef) 
                c.TimeLine = newRef;
        }

        /// <summary>
        /// Redraws the design surface whenever the control reports a new time line.
        /// </summary>
        private void TimeLine_TimeLineChanged (object sender, TimeLineChangeEventArgs e)
        {
            UpdateDesignTimeHtml ();
        }

        /// <summary>
        /// Gets or sets the data binding of the RowController property of the control 
        /// that this designer is associated with.
        /// </summary>
        public string RowController
        {
            get
            {
                System.Web.UI.DataBinding db = DataBindings["RowController"];
                if (db != null)
                    return db.Expression;
                else
                    return string.Empty;
            }

            set
            {
                if ((null == value) || (0 == value.Length))
                    DataBindings.Remove("RowController");
                else
                {
                    System.Web.UI.DataBinding db = DataBindings["RowController"];
                    if (null == db)
                    {
                        db = new System.Web.UI.DataBinding("RowController",
                            typeof(IGanttRowController), value);
                    }
                    else
                        db.Expression = value;
                    DataBindings.Add(db);
                }

                // This setter does not restore the old value on failure, unlike TimeLine.
                OnRowControllerChanged ();

                OnBindingsCollectionChanged("RowController");

            }
        }

        internal void OnRowControllerChanged ()
        {
            CheckRowControllerReference ();
        }

        internal void CheckRowControllerReference()
        {
            string id = this.RowController;
            ScrollGanttSheet c = this.Component as ScrollGanttSheet;

            IGanttRowController newRef = null;
            if ((id != null) && (id.Length != 0))
                newRef = this.Component.Site.Container.Components[id] as IGanttRowController;

            // Event handlers follow the reference. The old controller must be unhooked before the
            // assignment, because afterwards c.RowController already returns the new one.
            if (c.RowController != newRef) 
            {
                if (c.RowController != null)
                {
                    // Removing a newly created delegate works because delegates compare equal when
                    // their target and method match.
                    c.RowController.RowControllerChanged -= new RowControllerChangeEventHandler (RowController_RowControllerChanged);
                    c.RowController.GanttModelChanged -= new EventHandler(RowController_GanttModelChanged);
                }

                c.RowController = newRef;

                if (c.RowController != null)
                {
                    // Changes in the row controller or its model redraw the design surface through
                    // the handlers below.
                    c.RowController.RowControllerChanged += new RowControllerChangeEventHandler (RowController_RowControllerChanged);
                    c.RowController.GanttModelChanged += new EventHandler(RowController_GanttModelChanged);
                }
            }
        }

        private void RowController_RowControllerChanged (object sender, RowControllerChangeEventArgs e)
        {
            UpdateDesignTimeHtml ();
        }

        private void RowController_GanttModelChanged (object sender, EventArgs e)
        {
            UpdateDesignTimeHtml ();
        }

        /// <summary>
        /// Stands in for the control's property after PreFilterProperties. The Reset and
        /// ShouldSerialize methods below are found by name for it, so they must keep these exact
        /// names.
        /// </summary>
        public ActivityBarStyleCollection ActivityBarStyles
        {
            get {
                return (Component as ScrollGanttSheet).ActivityBarStyles;
            }
        }

        /// <summary>
        /// Resets the control's collection and also redraws, which the control alone would not do
        /// at design time.
        /// </summary>
        public void ResetActivityBarStyles ()
        {
            (Component as ScrollGanttSheet).ResetActivityBarStyles ();
            UpdateDesignTimeHtml ();
        }

        /// <summary>
        /// Decides whether the collection is written to the markup and shown as changed in the
        /// property grid.
        /// </summary>
        public bool ShouldSerializeActivityBarStyles ()
        {
            return (Component as ScrollGanttSheet).ShouldSerializeActivityBarStyles ();
        }

        public TimeGridCollection TimeGrids
        {
            get {
                return (Component as ScrollGanttSheet).TimeGrids;
            }
        }

        public void ResetTimeGrids ()
        {
            (Component as ScrollGanttSheet).ResetTimeGrids ();
            UpdateDesignTimeHtml ();
        }

        public bool ShouldSerializeTimeGrids ()
        {
            return (Component as ScrollGanttSheet).ShouldSerializeTimeGrids ();
        }

        public DateIndicatorCollection DateIndicators
        {
            get {
                return (Component as ScrollGanttSheet).DateIndicators;
            }
        }

        public void ResetDateIndicators ()
        {
            (Component as ScrollGanttSheet).ResetDateIndicators ();
            UpdateDesignTimeHtml ();
        }

        public bool ShouldSerializeDateIndicators ()
        {
            return (Component as ScrollGanttSheet).ShouldSerializeDateIndicators ();
        }

        /// <summary>
        /// Gets persistence content based on current settings of
        /// the target control.
        /// </summary>
        /// <returns>An HTML string representing the persisted content of a control.</returns>
        public override string GetPersistenceContent()
        {
            ScrollGanttSheet c = this.Component as ScrollGanttSheet;
            System.IO.StringWriter sw = new System.IO.StringWriter ();
            System.Web.UI.HtmlTextWriter htmlWriter = new System.Web.UI.HtmlTextWriter (sw);
            // Only these four collections are written as inner content, in this order. A new
            // nested collection must be added here or it is not saved to the markup.
            ILOG.Views.Internal.PropertyDescriptorUtil.WriteCollection (htmlWriter, c, "TimeScaleRows");
            ILOG.Views.Internal.PropertyDescriptorUtil.WriteCollection (htmlWriter, c, "ActivityBarStyles");
            ILOG.Views.Internal.PropertyDescriptorUtil.WriteCollection (htmlWriter, c, "TimeGrids");
            ILOG.Views.Internal.PropertyDescriptorUtil.WriteCollection (htmlWriter, c, "DateIndicators");
            return sw.ToString ();
        }

        /// <summary>
        /// Initializes a designer with the designed component.
        /// </summary>
        /// <param name="component">The component that the designer can use.</param>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            ScrollGanttSheet c = component as ScrollGanttSheet;

            // Finishes any pending initialization of the inner control before references are
            // resolved against it.
            if (c.InnerControl.IsInitializing)
                c.InnerControl.EndInit ();

            // The time line is resolved before the handler is attached, so this first assignment
            // does not redraw. CheckRowControllerReference attaches its own handlers.
            CheckTimeLineReference ();
            c.TimeLineChanged += new TimeLineChangeEventHandler (this.TimeLine_TimeLineChanged);
            CheckRowControllerReference ();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the designer and it optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources, 
        /// false to release unmanaged resources only.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ScrollGanttSheet c = Component as ScrollGanttSheet;
                // Detaches the same handlers that Initialize and CheckRowControllerReference
                // attached, so the control and its row controller keep no references to a disposed
                // designer.
                c.TimeLineChanged -= new TimeLineChangeEventHandler (this.TimeLine_TimeLineChanged);
                if (c.RowController != null)
                {
                    c.RowController.RowControllerChanged -= new RowControllerChangeEventHandler(RowController_RowControllerChanged);
                    c.RowController.GanttModelChanged -= new EventHandler(RowController_GanttModelChanged);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Raises the ComponentChanged event.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments specifying the old and new values.</param>
        public override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
        {
            // Member is null when the whole component changed. In that case no reference is
            // re-resolved here.
            if (null != e.Member)
            {
                string name = e.Member.Name;
                if (name.Equals("TimeLine"))
                    OnTimeLineChanged ();
                else if (name.Equals ("RowController"))
                    OnRowControllerChanged ();
            }
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Override for supporting design-time interaction.
        /// </summary>
        /// <returns>Html shown at design-time.</returns>
        public override string GetDesignTimeHtml()
        {
            // References are resolved again on every render, because the referenced component may
            // have been added, renamed or removed without any change event on this control.
            CheckTimeLineReference ();
            CheckRowControllerReference ();
            return base.GetDesignTimeHtml ();
        }

        /// <summary>
        /// Specifies the converter used by the designer.
        /// </summary>
        /// <returns>
        /// A RowControllerConverter.
        /// </returns>
        protected virtual Type GetRowControllerConverterType ()
        {
            return typeof (RowControllerConverter);
        }

        /// <summary>
        /// Adjusts the set of properties the component exposes
        /// through a TypeDescriptor object.
        /// </summary>
        /// <param name="properties">The properties for the class of the component.</param>
        protected override void PreFilterProperties (IDictionary properties)
        {
            base.PreFilterProperties (properties);

            // Replaces the control's TimeLine with the designer's string property, which holds the
            // binding expression. The copied attributes are kept, and a converter is added that
            // offers component names.
            PropertyDescriptor propDesc = (PropertyDescriptor) properties ["TimeLine"];
            if (propDesc != null)
            {
                AttributeCollection a = propDesc.Attributes;
                Attribute[] attrs = new Attribute [a.Count + 1];
                a.CopyTo (attrs, 0);
                attrs [a.Count] = new TypeConverterAttribute (typeof (TimeLineConverter));
                // Creates the descriptor by reflection on the designer type, so the designer must
                // keep a public TimeLine property of type string.
                propDesc = TypeDescriptor.CreateProperty (GetType (), "TimeLine", typeof (string), attrs);
                properties ["TimeLine"] = propDesc;
            }

            propDesc = (PropertyDescriptor) properties ["RowController"];
            if (propDesc != null)
            {
                AttributeCollection a = propDesc.Attributes;
                Attribute[] attrs = new Attribute [a.Count + 1];
                a.CopyTo (attrs, 0);
                // The converter comes from a virtual method, so each derived designer can limit
                // which controllers are offered.
                attrs [a.Count] = new TypeConverterAttribute (GetRowControllerConverterType ());
                propDesc = TypeDescriptor.CreateProperty (GetType (), "RowController", typeof (string), attrs);
                properties ["RowController"] = propDesc;
            }

            propDesc = (PropertyDescriptor) properties ["ActivityBarStyles"];
            if (propDesc != null)
            {
                AttributeCollection a = propDesc.Attributes;
                // The attributes are copied unchanged with no converter added. The only purpose is
                // to route the property, and its Reset and ShouldSerialize calls, through the
                // designer.
                Attribute[] attrs = new Attribute [a.Count];
                a.CopyTo (attrs, 0);
                propDesc = TypeDescriptor.CreateProperty (GetType (), "ActivityBarStyles", typeof (ActivityBarStyleCollection), attrs);
                properties ["ActivityBarStyles"] = propDesc;
            }

            propDesc = (PropertyDescriptor) properties ["TimeGrids"];
            if (propDesc != null)
            {
                AttributeCollection a = propDesc.Attributes;
                Attribute[] attrs = new Attribute [a.Count];
                a.CopyTo (attrs, 0);
                propDesc = TypeDescriptor.CreateProperty (GetType (), "TimeGrids", typeof (TimeGridCollection), attrs);
                properties ["TimeGrids"] = propDesc;
            }

            propDesc = (PropertyDescriptor) properties ["DateIndicators"];
            if (propDesc != null)
            {
                AttributeCollection a = propDesc.Attributes;
                Attribute[] attrs = new Attribute [a.Count];
                a.CopyTo (attrs, 0);
                propDesc = TypeDescriptor.CreateProperty (GetType (), "DateIndicators", typeof (DateIndicatorCollection), attrs);
                properties ["DateIndicators"] = propDesc;
            }
        }
    }

    /// <summary>
    /// The actions displayed and performed in the smart tag of the control.
    /// </summary>
    internal class ScrollGanttSheetActionList :
        DesignerActionList
    {
        private ScrollGanttSheet chart;
        private ActivityBarStylesDialog editor;
        private ScrollGanttSheetDesigner designer;

        /// <summary>
        /// The default constructor of a ScrollGanttSheetActionList.
        /// </summary>
        /// <param name="ctrl">The control it is associated with.</param>
        /// <param name="designer">The designer it is associated with.</param>
        public ScrollGanttSheetActionList (ScrollGanttSheet ctrl, ScrollGanttSheetDesigner designer) : base (ctrl)
        {
            this.chart = ctrl;
            this.designer = designer;
        }

        private PropertyDescriptor GetPropertyByName(string propName)
        {
            PropertyDescriptor prop =
                TypeDescriptor.GetProperties(chart)[propName];
            // A property removed by filtering, or one the control lacks, fails here instead of
            // returning null.
            if (prop == null)
                throw new ArgumentException("Matching HierarchyChart property not found!", propName);

            return prop;
        }

        /// <summary>
        /// Gets or sets the name of the object that this designer can be connected to.
        /// </summary>
        [TypeConverterAttribute (typeof (RowControllerConverter))]
        public virtual string RowController
        {
            get {
                return designer.RowController;
            }
            set {
                // Set through the designer's property descriptor rather than the designer property
                // directly, so it runs the same way as an edit in the property grid.
                TypeDescriptor.GetProperties (designer) ["RowController"].SetValue (designer, value);
            }
        }

        /// <summary>
        /// Gets or sets the first visible date.
        /// </summary>
        public DateTime FirstVisibleTime
        {
            get {
                return chart.FirstVisibleTime;
            }
            set {
                // Setting through the descriptor raises the change notifications, so the new date
                // is saved to the markup and can be undone.
                GetPropertyByName ("FirstVisibleTime").SetValue (chart, value);
            }
        }

        /// <summary>
        /// Gets the collection of DesignerActionItem objects contained in the list.
        /// </summary>
        /// <returns>A DesignerActionItemCollection.</returns>
        public override DesignerActionItemCollection GetSortedActionItems ()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection ();
            // Property and method names here must match public members of this class, because the
            // smart tag finds them by name. The final true also lists each method as a designer
            // verb.
            items.Add (new DesignerActionPropertyItem ("RowController", "Connect To",
                "Data", "Sets the row controller component."));
            items.Add (new DesignerActionPropertyItem ("FirstVisibleTime", "Set Date",
                "Appearance", "Sets the first visible date"));
            items.Add (new DesignerActionMethodItem (this, "EditBarStyle", "Edit Bar Style...",
                "Appearance", true));
            items.Add (new DesignerActionMethodItem (this, "ResetDefaultBarStyle", "Reset Default Bar Styles",
                "Appearance", true));
            items.Add (new DesignerActionMethodItem (this, "AutoFormat", "Auto Format...",
                "Appearance", true));
            return items;
        }

        /// <summary>
        /// Displays the bar style editing dialog box.
        /// </summary>
        public void EditBarStyle()
		{
            ScrollGanttSheet c = (ScrollGanttSheet) Component;

            // The dialog is reused across calls and is shown directly rather than through an
            // editor service.
            if(editor == null)
				editor = new ActivityBarStylesDialog();

			ActivityBarStyleCollection coll = c.ActivityBarStyles;
			editor.Styles = coll;

            if(editor.ShowDialog() == DialogResult.OK)
			{
                PropertyDescriptor prop = TypeDescriptor.GetProperties (c) ["ActivityBarStyles"];
                IComponentChangeService changeService =
                    (IComponentChangeService) GetService(typeof(IComponentChangeService));

                // The changing notification must come before the styles are replaced, and the
                // changed notification after, so the edit is recorded and the markup is saved.
                if (changeService != null)
                    changeService.OnComponentChanging(c, prop);

                ILOG.Views.Gantt.Windows.Forms.GanttSheet.SetDesignTimeBarStyles (c, coll, editor.Styles);

                // The collection is changed in place, so the same instance is passed as both the
                // old and the new value.
                if (changeService != null)
                    changeService.OnComponentChanged (c, prop, coll, coll);

                designer.UpdateDesignTimeHtml ();
            }
		}

        /// <summary>
        /// Displays the auto format dialog box.
        /// </summary>
        public void AutoFormat ()
        {
            ScrollGanttSheet c = (ScrollGanttSheet) Component;
            // The dialog previews on the inner control and receives the sheet type.
            ScrollGanttSheetAutoFormatDialog dialog = new ScrollGanttSheetAutoFormatDialog (c.InnerControl, typeof (ScrollGanttSheet));
            if (dialog.ShowDialog () == DialogResult.OK)
            {
                System.Data.DataRow row = dialog.SelectedData;
                if (row != null)
                {
                    // Taken from the type rather than the instance, so the designer's replacements
                    // from PreFilterProperties are not included.
                    PropertyDescriptorCollection propColl = TypeDescriptor.GetProperties (typeof (ScrollGanttSheet));
                    int count = propColl.Count;
                    IDesignerHost host = (IDesignerHost) Component.Site.GetService (typeof (IDesignerHost));
                    DesignerTransaction transaction = null;
                    try
                    {
                        if (host != null)
                            transaction = host.CreateTransaction ("Auto Format");
                        // Each column name is treated as a property name. Columns with no matching
                        // property are skipped.
                        foreach (System.Data.DataColumn col in row.Table.Columns)
                        {
                            object val = row [col];
                            PropertyDescriptor prop = propColl [col.ColumnName];
                            if (prop != null)
                            {
                                object origValue = prop.GetValue (c);
                                // A DBNull value or an empty string resets the property to its
                                // default instead of setting it.
                                if (System.Convert.IsDBNull (val) ||
                                    (val.ToString ().Length == 0))
                                {
                                    prop.ResetValue (c);
                                }
                                else
                                {
                                    try
                                    {
                                        TypeConverter conv = prop.Converter;
                                        // ConvertFromString uses the current culture, so values in
                                        // the format table must be in a form that culture can
                                        // parse. A value that fails to convert is skipped, and the
                                        // remaining columns are still applied.
                                        object convVal = conv.ConvertFromString (val.ToString ());
                                        prop.SetValue (c, convVal);
                                    }
                                    catch (Exception)
                                    {
                                        // ignore invalid values
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Committed in a finally block, so changes applied before an exception are
                        // still kept as one step.
                        if (transaction != null)
                            transaction.Commit ();
                    }
                }
            }
            // Runs even when the dialog is cancelled or no row is selected.
            designer.UpdateDesignTimeHtml ();
        }

        /// <summary>
        /// Resets the default bar styles.
        /// </summary>
        public void ResetDefaultBarStyle ()
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties (chart) ["ActivityBarStyles"];
            IComponentChangeService changeService =
                (IComponentChangeService) GetService(typeof(IComponentChangeService));
            // Read before the reset and passed as both the old and the new value of the change
            // notification.
            ActivityBarStyleCollection orig = chart.ActivityBarStyles;

            if (changeService != null)
                changeService.OnComponentChanging(chart, prop);

            chart.ResetActivityBarStyles ();

            if (changeService != null)
                changeService.OnComponentChanged (chart, prop, orig, orig);

            designer.UpdateDesignTimeHtml ();
        }
    }
    /// <summary>
    /// Designer for the ScrollActivitySheet control.
    /// </summary>
    internal class ScrollActivitySheetDesigner :
        ScrollGanttSheetDesigner
    {
        /// <summary>
        /// Returns the type converter for the RowController.
        /// </summary>
        /// <returns>
        /// Returns an ActivityRowControllerConverter.
        /// </returns>
        protected override Type GetRowControllerConverterType ()
        {
            return typeof (ActivityRowControllerConverter);
        }

        /// <summary>
        /// Creates the default action list for this type of
        /// control.
        /// </summary>
        /// <returns>
        /// A ScrollActivitySheetActionList.
        /// </returns>
        public override ScrollGanttSheetActionList CreateActionList ()
        {
            // Creates the derived action list so the smart tag uses the activity converter for
            // RowController.
            return new ScrollActivitySheetActionList ((ScrollGanttSheet) Component, this);
        }
    }

    /// <summary>
    /// The actions displayed and performed in the smart tag of the control.
    /// </summary>
    internal class ScrollActivitySheetActionList :
        ScrollGanttSheetActionList
    {
        public ScrollActivitySheetActionList (ScrollGanttSheet ctrl, ScrollGanttSheetDesigner designer) : base (ctrl, designer)
        {
        }

        /// <summary>
        /// Gets or sets the name of the object that this designer can be connected to.
        /// </summary>
        [TypeConverterAttribute (typeof (ActivityRowControllerConverter))]
        public override string RowController
        {
            get {
                // Overridden only to carry a narrower converter attribute, because the smart tag
                // reads attributes from the action list's own property.
                return base.RowController;
            }
            set {
                base.RowController = value;
            }
        }
    }

    /// <summary>
    /// Designer for the ScrollScheduleSheet control.
    /// </summary>
    internal class ScrollScheduleSheetDesigner :
        ScrollGanttSheetDesigner
    {
        /// <summary>
        /// Returns the type converter for the RowController.
        /// </summary>
        /// <returns>
        /// Returns a ResourceRowControllerConverter.
        /// </returns>
        protected override Type GetRowControllerConverterType ()
        {
            return typeof (ResourceRowControllerConverter);
        }

        /// <summary>
        /// Creates the default action list for this type of
        /// control.
        /// </summary>
        /// <returns>
        /// A ScrollScheduleSheetActionList.
        /// </returns>
        public override ScrollGanttSheetActionList CreateActionList ()
        {
            return new ScrollScheduleSheetActionList ((ScrollGanttSheet) Component, this);
        }
    }

    /// <summary>
    /// The actions displayed and performed in the smart tag of the control.
    /// </summary>
    internal class ScrollScheduleSheetActionList :
        ScrollGanttSheetActionList
    {
        public ScrollScheduleSheetActionList (ScrollGanttSheet ctrl, ScrollGanttSheetDesigner designer) : base (ctrl, designer)
        {
        }

        /// <summary>
        /// Gets or sets the name of the object that this designer can be connected to.
        /// </summary>
        [TypeConverterAttribute (typeof (ResourceRowControllerConverter))]
        public override string RowController
        {
            get {
                return base.RowController;
            }
            set {
                base.RowController = value;
            }
        }
    }

    /// <summary>
    /// Designer for the ScrollReservationSheet control.
    /// </summary>
    internal class ScrollReservationSheetDesigner :
        ScrollGanttSheetDesigner
    {
        /// <summary>
        /// Returns the type converter for the RowController.
        /// </summary>
        /// <returns>
        /// Returns a ReservationRowControllerConverter.
        /// </returns>
        protected override Type GetRowControllerConverterType ()
        {
            return typeof (ReservationRowControllerConverter);
        }

        /// <summary>
        /// Creates the default action list for this type of
        /// control.
        /// </summary>
        /// <returns>
        /// A ScrollReservationSheetActionList.
        /// </returns>
        public override ScrollGanttSheetActionList CreateActionList ()
        {
            return new ScrollReservationSheetActionList ((ScrollGanttSheet) Component, this);
        }
    }

    /// <summary>
    /// The actions displayed and performed in the smart tag of the control.
    /// </summary>
    internal class ScrollReservationSheetActionList :
        ScrollGanttSheetActionList
    {
        public ScrollReservationSheetActionList (ScrollGanttSheet ctrl, ScrollGanttSheetDesigner designer) : base (ctrl, designer)
        {
        }

        /// <summary>
        /// Gets or sets the name of the object that this designer can be connected to.
        /// </summary>
        [TypeConverterAttribute (typeof (ReservationRowControllerConverter))]
        public override string RowController
        {
            get {
                return base.RowController;
            }
            set {
                base.RowController = value;
            }
        }
    }

    /// <summary>
    /// Converter for the RowController property.
    /// </summary>
    internal class RowControllerConverter : ILOG.Views.Internal.ObjectReferenceConverter
    {
        /// <summary>
        /// Supplies the component type to the base converter. The derived converters below each
        /// return a narrower row controller interface.
        /// </summary>
        protected override Type GetComponentType ()
        {
            return typeof (IGanttRowController);
        }
    }

    /// <summary>
    /// Converter for the RowController property
    /// when it references an activity row controller.
    /// </summary>
    internal class ActivityRowControllerConverter : ILOG.Views.Internal.ObjectReferenceConverter
    {
        protected override Type GetComponentType ()
        {
            return typeof (IActivityRowController);
        }
    }

    /// <summary>
    /// Converter for the RowController property
    /// when it references a resource row controller.
    /// </summary>
    internal class ResourceRowControllerConverter : ILOG.Views.Internal.ObjectReferenceConverter
    {
        protected override Type GetComponentType ()
        {
            return typeof (IResourceRowController);
        }
    }

    /// <summary>
    /// Converter for the RowController property
    /// when it references a reservation row controller.
    /// </summary>
    internal class ReservationRowControllerConverter : ILOG.Views.Internal.ObjectReferenceConverter
    {
        protected override Type GetComponentType ()
        {
            return typeof (IReservationRowController);
        }
    }
}

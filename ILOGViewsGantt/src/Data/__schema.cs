namespace ILOG.Views.Gantt.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using ILOG.Views.Util;

    /// <summary>
    /// Default implementation of logic nodes in gantt diagrams.
    /// </summary>
    /// <remarks>
    /// <para><see cref="SimpleActivity"/> is an extension of <see cref="BaseActivity"/> that
    /// implements the standard functionality of an activity. You can use it directly as
    /// the data items of your diagram, or you can use it as the basis of a derived class.</para>
    /// </remarks>
    public abstract class BaseActivity : IActivity, INamedIndexerProvider, System.ComponentModel.ICustomTypeDescriptor
    {
        /// <summary>
        /// Never null; the constructor rejects a null model.
        /// </summary>
        private BaseGanttModel _model;
        private BaseActivity _parent;
        /// <summary>
        /// Interval the activity had before it became a summary, restored when it stops being one.
        /// </summary>
        private DateTimeInterval _oldInterval;
        private bool _adjusting;
        private bool _isInModel;
        /// <summary>
        /// Summary state as of the last notification, compared against IsSummary to detect
        /// transitions when children are added or removed.
        /// </summary>
        private bool _oldSummary;
        private BaseActivityCollection _activities;
        private BaseReadOnlyReservationCollection _reservations;
        private BaseReadOnlyConstraintCollection _fromConstraints;
        private BaseReadOnlyConstraintCollection _toConstraints;
        private DateTimeInterval _timeIntervalBeforeAdjusting;

        /// <summary>
        /// Create an instance of BaseActivity.
        /// </summary>
        /// <param name="model">The model containing this activity.</param>
        protected internal BaseActivity(BaseGanttModel model)
        {
            if (model == null)
            {
                throw new System.ArgumentNullException("model", "The model of an activity cannot be null !");
            }
            this._model = model;
            this._oldInterval = DateTimeInterval.Empty;
            this._activities = new BaseActivityCollection(this);
            this._reservations = new BaseReadOnlyReservationCollection();
            this._fromConstraints = new BaseReadOnlyConstraintCollection();
            this._toConstraints = new BaseReadOnlyConstraintCollection();
        }

        /// <summary>
        /// The model to which the parent activity belongs, if any.
        /// </summary>
        [GanttProperty(false)]
        public IGanttModel GanttModel
        {
            get
            {
                return this._model;
            }
        }

        /// <summary>
        /// Indicates if this activity is in the model.
        /// </summary>
        [GanttProperty(false)]
        public bool IsInModel
        {
            get
            {
                return this._isInModel;
            }
        }

        /// <summary>
        /// The unique ID of this activity.
        /// </summary>
        public string ID
        {
            get
            {
                return this.GetID();
            }

            set
            {
                string id = this.GetID();
                if (id == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "ID", value, id);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetID((string)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// Indicates a summary activity.
        /// </summary>
        public virtual bool IsSummary
        {
            get
            {
                // Depends on both the flag and the children, so clearing AllowSummary on a parent
                // turns it back into a plain task.
                return this.AllowSummary && (this.ChildActivities.Count != 0);
            }
        }

        /// <summary>
        /// Indicates a milestone activity.
        /// </summary>
        /// <remarks>
        /// <para>
        /// A milestone activity is highlighted in the user interface. It is typically
        /// displayed as a diamond to represent an important date in the life of the diagram.
        /// </para>
        /// </remarks>
        [DefaultValue(false)]
        public virtual bool Milestone
        {
            get
            {
                return this.GetMilestone();
            }

            set
            {
                bool old = this.GetMilestone();
                if (old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(
                    this,
                    "Milestone",
                    value,
                    old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetMilestone((bool)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// Indicates if the activity is in an adjusting mode.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Dependeding on how the <see cref="GanttModel">model</see> signals changes and how constraints and
        /// the propagation mode are defined, automatically propagating a change to an activity on another
        /// activity may break the integrity of the model and bring it in an inconsistent state.
        /// </para>
        /// <para>
        /// To update multiple times a model without breaking its integrity, you can put the activities that
        /// will need updates in an adjusting mode with this property, update the model, and then put the
        /// activities back in normal mode.
        /// </para>
        /// <para>
        /// An adjusting activity will not be updated when
        /// another activity it is constrained with sends a <see cref="GanttModel.ActivitiesChanged"/>
        /// notification.
        /// </para>
        /// </remarks>
        [GanttProperty(false)]
        public virtual bool Adjusting
        {
            get
            {
                return this._adjusting;
            }

            set
            {
                bool old = this.Adjusting;
                if (old == value)
                {
                    return;
                }
                if (value)
                {
                    // The interval is captured before the Changing notification, so a vetoed
                    // switch to adjusting mode still overwrites the saved value; the next switch
                    // back out then reports from whatever was captured last.
                    this._timeIntervalBeforeAdjusting = this.TimeInterval;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Adjusting", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this._adjusting = (bool)ea.Value;
                this.OnActivityChanged(ea);
                // Tests the requested value, not ea.Value, so a handler that rewrites the value to
                // true still triggers the catch-up notification below.
                if (!value)
                {
                    DateTimeInterval newInterval = this.TimeInterval;
                    // Leaving adjusting mode reports one synthetic TimeInterval change spanning
                    // the whole adjusting period, so listeners that ignored intermediate updates
                    // can propagate the net change once. It cannot be cancelled: Changing is
                    // raised but its Cancel flag is not checked.
                    ea = new ActivitiesChangeEventArgs(
                        this,
                        "TimeInterval",
                        newInterval,
                        this._timeIntervalBeforeAdjusting);
                    // Marks the event as generated by the activity itself rather than by a direct
                    // property set.
                    ea.Synthetic = true;
                    this.OnActivityChanging(ea);
                    this.OnActivityChanged(ea);
                }
            }
        }

        /// <summary>
        /// The current time interval of this activity.
        /// </summary>
        [GanttProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [RefreshProperties(RefreshProperties.All)]
        public virtual DateTimeInterval TimeInterval
        {
            get
            {
                return this.GetTimeInterval();
            }

            set
            {
                DateTimeInterval old = this.GetTimeInterval();
                // A summary's span is derived from its children, so direct sets are silently
                // ignored rather than rejected.
                if (this.IsSummary || old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "TimeInterval", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    // A vetoed time change leaves the interval untouched and raises no Changed
                    // notification.
                    return;
                }
                this.SetTimeInterval((DateTimeInterval)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// Checked by the UI to know if the <see cref="TimeInterval"/> property can be changed.
        /// </summary>
        /// <returns>true if the <see cref="TimeInterval"/> property cannot be changed.</returns>
        public bool IsTimeIntervalReadOnly()
        {
            return this.IsSummary;
        }

        /// <summary>
        /// The current start time of this activity.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public virtual DateTime StartTime
        {
            get
            {
                return this.GetTimeInterval().Start;
            }

            set
            {
                DateTimeInterval old = this.GetTimeInterval();
                if (this.IsSummary || old.Start == value)
                {
                    return;
                }
                // Moving the start keeps the duration, so the end moves by the same amount. For
                // example, a 2-day task starting Monday set to start Wednesday now ends Friday.
                this.TimeInterval = new DateTimeInterval(value, old.Duration);
            }
        }

        /// <summary>
        /// Checked by the UI to know if the <see cref="StartTime"/> property can be changed.
        /// </summary>
        /// <returns>true if the <see cref="StartTime"/> property cannot be changed.</returns>
        public bool IsStartTimeReadOnly()
        {
            return this.IsSummary;
        }

        /// <summary>
        /// The current end time of this activity.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual DateTime EndTime
        {
            get
            {
                return this.GetTimeInterval().End;
            }

            set
            {
                DateTimeInterval old = this.GetTimeInterval();
                if (this.IsSummary || old.End == value)
                {
                    return;
                }
                // An end at or after the start changes only the duration. An end before the start
                // would need a negative duration, so the whole task is shifted instead: a 3-day
                // task starting on the 10th with its end set to the 8th moves to start on the 5th.
                if (value >= old.Start)
                {
                    this.Duration = value - old.Start;
                }
                else
                {
                    this.StartTime = value - old.Duration;
                }
            }
        }

        /// <summary>
        /// Checked by the UI to know if the <see cref="EndTime"/> property can be changed.
        /// </summary>
        /// <returns>true if the <see cref="EndTime"/> property cannot be changed.</returns>
        public bool IsEndTimeReadOnly()
        {
            return this.IsSummary;
        }

        /// <summary>
        /// The current duration of this activity.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        public virtual TimeSpan Duration
        {
            get
            {
                return this.GetTimeInterval().Duration;
            }

            set
            {
                DateTimeInterval interval = this.GetTimeInterval();
                TimeSpan old = interval.Duration;
                if (this.IsSummary || old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Duration", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                // The event handler may replace the value, so the duration actually applied is
                // ea.Value, not the requested one. The start is kept and only the end moves.
                interval.Duration = (TimeSpan)ea.Value;
                this.SetTimeInterval(interval);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// Checked by the UI to know if the <see cref="Duration"/> property can be changed.
        /// </summary>
        /// <returns>true if the <see cref="Duration"/> property cannot be changed.</returns>
        public bool IsDurationReadOnly()
        {
            return this.IsSummary;
        }

        /// <summary>
        /// A descriptive name for this activity.
        /// </summary>
        [DefaultValue("")]
        public virtual string Name
        {
            get
            {
                return this.GetName();
            }

            set
            {
                // Null is normalised to an empty string, so Name never returns null through this
                // setter and ToString can rely on Length.
                if (value == null)
                {
                    value = String.Empty;
                }
                string old = this.GetName();
                if (old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Name", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetName((string)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// Complentary information associated with this activity.
        /// </summary>
        /// <remarks>
        /// <para>
        /// In graphical interfaces, this information will be presented as a tooltip.
        /// </para>
        /// </remarks>
        [DefaultValue("")]
        public virtual string Info
        {
            get
            {
                return this.GetInfo();
            }

            set
            {
                string old = this.GetInfo();
                if (old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "Info", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetInfo((string)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>The work complete.</summary>
        /// <remarks>
        /// An indicator for progress. An initial value of zero means that the activity
        /// is not underway. The value will range from zero percent to one hundred percent.
        /// </remarks>
        [DefaultValue(0f)]
        [TypeConverter(typeof(FloatPercentConverter))]
        public virtual float WorkComplete
        {
            get
            {
                return this.GetWorkComplete();
            }

            set
            {
                float old = this.GetWorkComplete();
                if (old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "WorkComplete", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetWorkComplete((float)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        /// <summary>
        /// The parent of this activity, if there is one.
        /// </summary>
        public IActivity Parent
        {
            get
            {
                return this._parent;
            }
        }

        /// <summary>
        /// The activities nested inside this activity, if any.
        /// </summary>
        public IActivityCollection ChildActivities
        {
            get
            {
                return this._activities;
            }
        }

        /// <summary>
        /// The resources reserved to perform this activity.
        /// </summary>
        public ICollection Reservations
        {
            get
            {
                return this._reservations;
            }
        }

        /// <summary>
        /// The constraints on which this activity depends.
        /// </summary>
        public ICollection ToConstraints
        {
            get
            {
                return this._toConstraints;
            }
        }

        /// <summary>
        /// The constraints which depend on this activity.
        /// </summary>
        public ICollection FromConstraints
        {
            get
            {
                return this._fromConstraints;
            }
        }

        /// <summary>
        /// Gets or sets a custom property value by name.
        /// </summary>
        /// <remarks>
        /// <para><see cref="SimpleActivity"/> automatically supports custom properties, and allow
        /// you to add custom properties to the activities. To do so, register a property
        /// descriptor in the matching properties collection of the model. You need to register
        /// one property descriptor for each property you want to add. You can easily add
        /// various types as opposed to instance attributes, and selectively enable or
        /// disable properties in the user interface. See <see cref="CustomActivityProperties"/>
        /// for details.
        /// </para>
        /// </remarks>
        public object this[string name]
        {
            get
            {
                // Only names registered in the model's CustomActivityProperties are accepted;
                // anything else throws MissingMemberException instead of creating an ad hoc
                // property.
                PropertyDescriptor pd = this._model.CustomActivityProperties[name];
                if (pd == null)
                {
                    throw new MissingMemberException(this.GetType().Name, name);
                }
                return this.GetCustomProperty(name);
            }

            set
            {
                PropertyDescriptor pd = this._model.CustomActivityProperties[name];
                if (pd == null)
                {
                    throw new MissingMemberException(this.GetType().Name, name);
                }
                object old = this.GetCustomProperty(name);
                // Reference equality first covers both-null and identical instances; Equals
                // handles boxed value types, which are never reference-equal after boxing.
                if (old == value || ((old != null) && (value != null) && old.Equals(value)))
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, name, value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetCustomProperty(name, ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        #region ICustomTypeDescriptor implementation

        AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
        {
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }

        string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
        {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }

        string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
        {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }

        System.ComponentModel.TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }

        EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }

        PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }

        object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type type)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, type, true);
        }

        EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }

        EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(Attribute[] attrs)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attrs, true);
        }

        PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
        {
            // Forwards to the filtered overload with no attribute filter, so both overloads share
            // the model's property list.
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(Attribute[] attrs)
        {
            // Properties come from the model rather than reflection, which is how registered
            // custom properties appear alongside the built-in ones in property grids.
            return ((IPropertyDescriptorProvider)this._model).GetProperties(typeof(IActivity), this.GetType(), attrs);
        }

        object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        /// <summary>
        /// Flag to indicate if the current activity can become a summary of its child activities.
        /// </summary>
        /// <value>This flag is true by default.</value>
        [GanttProperty(false, true)]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AllowSummary
        {
            get
            {
                return this.GetAllowSummary();
            }

            set
            {
                bool old = this.AllowSummary;
                if (old == value)
                {
                    return;
                }
                ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "AllowSummary", value, old);
                this.OnActivityChanging(ea);
                if (ea.Cancel)
                {
                    return;
                }
                this.SetAllowSummary((bool)ea.Value);
                this.OnActivityChanged(ea);
            }
        }

        internal void SetInModel(bool value)
        {
            this._isInModel = value;
        }

        /// <summary>
        /// Called when the children collection changes. Gaining a first child or losing the last
        /// one flips the summary state; otherwise the span is only recomputed from the remaining
        /// children.
        /// </summary>
        internal void OnActivityCollectionChanged()
        {
            if (this.IsSummary != this._oldSummary)
            {
                this.OnSummaryChanged();
            }
            else
            {
                this.OnChildrenTimeIntervalChanged();
            }
        }

        internal void SetParent(BaseActivity parent)
        {
            this._parent = parent;
        }

        /// <summary>
        /// Keeps the milestone flag in step with a zero duration, but only when the flag agreed
        /// with the old duration. A milestone that had non-zero length, or a plain task that had
        /// zero length, was set explicitly and is left alone.
        /// </summary>
        private void CheckMilestone(ActivitiesChangeEventArgs e)
        {
            // While adjusting, intermediate durations are transient, so milestone status is not
            // re-derived from them.
            if (this.Adjusting)
            {
                return;
            }
            // Events without an old value cannot tell whether the flag was in step, so they are
            // skipped.
            if (!e.TimeEvent || (e.Action != ActivitiesAction.PropertyChange) || (e.OldValue == null))
            {
                return;
            }
            TimeSpan old;
            if (e.Property == "TimeInterval")
            {
                old = ((DateTimeInterval)e.OldValue).Duration;
            }
            else if (e.Property == "Duration")
            {
                old = (TimeSpan)e.OldValue;
            }
            else
            {
                return;
            }
            bool milestone = this.GetMilestone();
            // The flag was not derived from the old duration, so it is kept as the user set it.
            if (milestone && (old.Ticks != 0) || !milestone && (old.Ticks == 0))
            {
                return;
            }
            bool current = (this.Duration.Ticks == 0);
            if (current == this.GetMilestone())
            {
                return;
            }
            // The flag is stored before notifying, and the change cannot be vetoed. The event's
            // value and old value are passed in the same order as the other events here.
            this.SetMilestone(current);
            ActivitiesChangeEventArgs change = new ActivitiesChangeEventArgs(
                this,
                "Milestone",
                current,
                !current);
            change.Synthetic = true;
            this.OnActivityChanging(change);
            this.OnActivityChanged(change);
        }

        private void OnSummaryChanged()
        {
            // The cached state is updated before notifying, so re-entrant calls from handlers see
            // no pending summary transition and do not recurse.
            this._oldSummary = this.IsSummary;
            ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(
                this, "IsSummary", this._oldSummary, !this._oldSummary);
            ea.Synthetic = true;
            this.OnActivityChanging(ea);
            this.OnActivityChanged(ea);
            if (this.IsSummary)
            {
                // from simple to summary
                this._oldInterval = this.TimeInterval;
                this.ComputeIntervalFromChildren();
                return;
            }
            // from summary to simple
            this.RestorePreviousInterval();
        }

        /// <summary>
        /// A non-summary activity has no span of its own to recompute, so the request travels up to
        /// the nearest ancestor that is a summary.
        /// </summary>
        private void OnChildrenTimeIntervalChanged()
        {
            if (this.IsSummary)
            {
                this.ComputeIntervalFromChildren();
            }
            else if (this._parent != null)
            {
                this._parent.OnChildrenTimeIntervalChanged();
            }
        }

        /// <summary>
        /// Reverts to the interval saved when the activity became a summary. The notification
        /// cannot be vetoed, but a handler may still replace e.Value, which is then what gets
        /// stored.
        /// </summary>
        private void RestorePreviousInterval()
        {
            // from summary to simple
            ActivitiesChangeEventArgs e = new ActivitiesChangeEventArgs(
                this, "TimeInterval", this._oldInterval, this.TimeInterval);
            e.Synthetic = true;
            this.OnActivityChanging(e);
            this.SetTimeInterval((DateTimeInterval)e.Value);
            this.OnActivityChanged(e);
        }

        /// <summary>
        /// Are summaries automatically computed ?
        /// </summary>
        /// <remarks>
        /// <para>If this returns false, the summaries will stay fixed and need to be
        /// updated manually when their    children change.</para>
        /// </remarks>
        protected virtual bool AutoComputeSummary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Compute the interval of the activity from its children.
        /// </summary>
        /// <remarks>
        /// <para>This is used to update a summary when a child activity as changed.</para>
        /// </remarks>
        public void ComputeIntervalFromChildren()
        {
            // Subclasses can return false to freeze summary spans; ComputeIntervalFromChildren
            // then does nothing and spans must be updated by hand.
            if (!this.AutoComputeSummary)
            {
                return;
            }
            // With no children there is nothing to derive a span from, so the current interval is
            // kept.
            if (this.ChildActivities.Count == 0)
            {
                return;
            }
            DateTimeInterval interval = GanttModelUtil.ComputeActivityCollectionInterval(this.ChildActivities);
            DateTimeInterval old = this.TimeInterval;
            if (old == interval)
            {
                return;
            }
            ActivitiesChangeEventArgs ea = new ActivitiesChangeEventArgs(this, "TimeInterval", interval, old);
            // Marked synthetic only for a true summary; a public call on a non-summary with
            // children, such as one with AllowSummary off, reports an ordinary change.
            ea.Synthetic = this.IsSummary;
            this.OnActivityChanging(ea);
            // Stored directly, because the TimeInterval setter ignores sets on summaries.
            this.SetTimeInterval(interval);
            this.OnActivityChanged(ea);
        }

        /// <summary>Returns a printable string representation.</summary>
        /// <returns>The ID or the Name if they are not void.</returns>
        public override string ToString()
        {
            string name = this.Name;
            if (name != null && name.Length > 0)
            {
                return this.Name;
            }
            return this.ID;
        }

        /// <summary>
        /// Notification method called when attributes of this activity are about to change.
        /// </summary>
        /// <param name="e">The change event.</param>
        protected virtual void OnActivityChanging(ActivitiesChangeEventArgs e)
        {
            // Activities not yet in the model change silently; the model neither sees nor can veto
            // those changes.
            if (this.IsInModel)
            {
                this._model.OnActivitiesChanging(e);
            }
        }

        /// <summary>
        /// Notification method called when attributes of this activity changed.
        /// </summary>
        /// <param name="e">The change event.</param>
        protected virtual void OnActivityChanged(ActivitiesChangeEventArgs e)
        {
            if (this.IsInModel)
            {
                this._model.OnActivitiesChanged(e);
            }
            // After the model is notified, the follow-up steps run in order: milestone sync, then
            // summary transition, then propagation to the parent. Each may raise further nested
            // change events.
            this.CheckMilestone(e);
            if (this.IsSummary != this._oldSummary)
            {
                this.OnSummaryChanged();
            }
            else if (this._parent != null && e.TimeEvent)
            {
                this._parent.OnChildrenTimeIntervalChanged();
            }
        }

        /// <summary>
        /// Set the value for the name attribute.  Called by framework code.
        /// </summary>
        /// <param name="name">The name to set.</param>
        protected abstract void SetName(string name);

        /// <summary>
        /// Return the value of the Name attribute .
        /// </summary>
        /// <returns>Return the name attribute.</returns>
        protected abstract string GetName();

        /// <summary>
        /// Set the value of the ID attribute of the activity.
        /// </summary>
        /// <param name="id">The id to set.</param>
        protected abstract void SetID(string id);

        /// <summary>
        /// Return the id of the activity.
        /// </summary>
        /// <returns>Return the id.</returns>
        protected abstract string GetID();

        /// <summary>
        /// Set the value of the Info attribute of the activity.
        /// </summary>
        /// <param name="info">The new value to set.</param>
        protected abstract void SetInfo(string info);

        /// <summary>
        /// Get the value of the Info attribute.
        /// </summary>
        /// <returns>Return the value of the Info attribute.</returns>
        protected abstract string GetInfo();

        /// <summary>
        /// Set The amount of work done for a given activity.
        /// </summary>
        /// <param name="workComplete">Range from [0.0, 100.0]</param>
        protected abstract void SetWorkComplete(float workComplete);

        /// <summary>
        /// Get the amount of work done for a given activity,
        /// </summary>
        /// <returns>Return a value withing [0.0, 100.0]</returns>
        protected abstract float GetWorkComplete();

        /// <summary>
        /// Set the value of the time interval.
        /// </summary>
        /// <param name="interval">The value of the time interval.</param>
        protected abstract void SetTimeInterval(DateTimeInterval interval);

        /// <summary>
        /// Get the value of the time interval.
        /// </summary>
        /// <returns>Return the value of the time interval.</returns>
        protected abstract DateTimeInterval GetTimeInterval();

        /// <summary>
        /// Set the value of the allow summary flag.
        /// </summary>
        /// <param name="allowSummary">The new value of the flag.</param>
        protected abstract void SetAllowSummary(bool allowSummary);

        /// <summary>
        /// Get the value of the allow summary flag.
        /// </summary>
        /// <returns>The value of the flag.</returns>
        protected abstract bool GetAllowSummary();

        /// <summary>
        /// Set the value of the milestone flag.
        /// </summary>
        /// <param name="milestone">Value of the flag.</param>
        protected abstract void SetMilestone(bool milestone);

        /// <summary>
        /// Get the value of the milestone flag.
        /// </summary>
        /// <returns>Return the milestone flag.</returns>
        protected abstract bool GetMilestone();

        /// <summary>
        /// Get a custom property.
        /// </summary>
        /// <param name="name">The name of the custom property.</param>
        /// <returns>Return the value of thee custom property.</returns>
        protected abstract object GetCustomProperty(string name);

        /// <summary>
        /// Set values of custom properties.
        /// </summary>
        /// <param name="name">The name of the custo property to set.</param>
        /// <param name="value">The value of the property.</param>
        protected abstract void SetCustomProperty(string name, object value);
    }

    /// <summary>
    /// Default implementation of <see cref="IActivity"/> for standard Gantt diagrams.
    /// </summary>
    /// <remarks>
    /// <para>In many cases, you can use this class directly as a data item of a diagram. It
    /// exposes an ID, a name and a time interval. This class
    /// satisfies the needs of most applications working with Gantt charts.</para>
    /// <para>You can derive your own logic node class from this
    /// one if you wish to add other application-defined properties.</para>
    /// </remarks>
    public class SimpleActivity : BaseActivity
    {
        private string _name = "";
        private float _workComplete;
        private string _info = "";
        private string _id;
        private DateTimeInterval _interval = DateTimeInterval.Empty;
        private bool _allowSummary = true;
        private bool _milestone;
        private Hashtable _customProperties;

        /// <summary>
        /// Create an instance of SimpleActivity.
        /// </summary>
        /// <param name="model">The model containing this activity.</param>
        protected internal SimpleActivity(SimpleGanttModel model)
            : base(model)
        {

        }

        /// <summary>
        /// Set the value for the name attribute.  Called by framework code.
        /// </summary>
        /// <param name="name"></param>
        protected override void SetName(string name)
        {
            this._name = name;
        }

        /// <summary>
        /// Return the value of the Name attribute .
        /// </summary>
        /// <returns>Return the name attribute.</returns>
        protected override string GetName()
        {
            return this._name;
        }

        /// <summary>
        /// Set the value of the ID attribute of the activity.
        /// </summary>
        /// <param name="id">The id to set.</param>
        protected override void SetID(string id)
        {
            this._id = id;
        }

        /// <summary>
        /// Return the id of the activity.
        /// </summary>
        /// <returns>Return the id.</returns>
        protected override string GetID()
        {
            return this._id;
        }

        /// <summary>
        /// Set the value of the Info attribute of the activity.
        /// </summary>
        /// <param name="info">The new value to set.</param>
        protected override void SetInfo(string info)
        {
            this._info = info;
        }

        /// <summary>
        /// Get the value of the Info attribute.
        /// </summary>
        /// <returns>Return the value of the Info attribute.</returns>
        protected override string GetInfo()
        {
            return this._info;
        }

        /// <summary>
        /// Set The amount of work done for a given activity.
        /// </summary>
        /// <param name="workComplete">Range from [0.0, 100.0]</param>
        protected override void SetWorkComplete(float workComplete)
        {
            this._workComplete = workComplete;
        }

        /// <summary>
        /// Get the amount of work done for a given activity,
        /// </summary>
        /// <returns>Return a value withing [0.0, 100.0]</returns>
        protected override float GetWorkComplete()
        {
            return this._workComplete;
        }

        /// <summary>
        /// Set the value of the time interval.
        /// </summary>
        /// <param name="interval">The value of the time interval.</param>
        protected override void SetTimeInterval(DateTimeInterval interval)
        {
            this._interval = interval;
        }

        /// <summary>
        /// Get the value of the time interval.
        /// </summary>
        /// <returns>Return the value of the time interval.</returns>
        protected override DateTimeInterval GetTimeInterval()
        {
            return this._interval;
        }

        /// <summary>
        /// Set the value of the allow summary flag.
        /// </summary>
        /// <param name="allowSummary">The new value of the flag.</param>
        protected override void SetAllowSummary(bool allowSummary)
        {
            this._allowSummary = allowSummary;
        }

        /// <summary>
        /// Get the value of the allow summary flag.
        /// </summary>
        /// <returns>The value of the flag.</returns>
        protected override bool GetAllowSummary()
        {
            return this._allowSummary;
        }

        /// <summary>
        /// Set the value of the milestone flag.
        /// </summary>
        /// <param name="milestone">Value of the flag</param>
        protected override void SetMilestone(bool milestone)
        {
            this._milestone = milestone;
        }

        /// <summary>
        /// Get the value of the milestone flag.
        /// </summary>
        /// <returns>Return the milestone flag.</returns>
        protected override bool GetMilestone()
        {
            return this._milestone;
        }

        /// <summary>
        /// Get a custom property.
        /// </summary>
        /// <param name="name">The name of the custom property.</param>
        /// <returns>Return the value of thee custom property.</returns>
        protected override object GetCustomProperty(string name)
        {
            // The double cast goes through object, so an incompatible model type fails at run time
            // rather than at compile time.
            BaseGanttModel model = (BaseGanttModel)((object)this.GanttModel);
            if (this._customProperties != null && this._customProperties.ContainsKey(name))
            {
                object read = this._customProperties[name];
                if (read != null)
                {
                    PropertyDescriptor pd = model.CustomActivityProperties[name];

                    // Check for a type change in the property.
                    if (pd == null || !pd.PropertyType.IsInstanceOfType(read))
                    {
                        this._customProperties.Remove(name);
                        if (this._customProperties.Count == 0)
                        {
                            // An empty table is released so activities without custom values carry
                            // no Hashtable.
                            this._customProperties = null;
                        }
                    }
                    else
                    {
                        return read;
                    }
                }
                else
                {
                    // An explicitly stored null is returned as null, not replaced by the default.
                    return null;
                }
            }
            if (model == null)
            {
                return null;
            }
            return model.CustomActivityProperties.GetDefaultValue(name);
        }

        /// <summary>
        /// Set values of custom properties.
        /// </summary>
        /// <param name="name">The name of the custo property to set.</param>
        /// <param name="value">The value of the property.</param>
        protected override void SetCustomProperty(string name, object value)
        {
            BaseGanttModel model = (BaseGanttModel)((object)this.GanttModel);
            object def = model != null ? model.CustomActivityProperties.GetDefaultValue(name) : null;
            if (this._customProperties != null)
            {
                // Setting a value equal to the default removes the entry, so only overrides are
                // stored and later changes to the registered default show through. Before the
                // table exists a default value is still stored, because this check needs a table.
                if (value == def || (value != null && def != null && value.Equals(def)))
                {
                    this._customProperties.Remove(name);
                    if (this._customProperties.Count == 0)
                    {
                        this._customProperties = null;
                    }
                    return;
                }
            }
            if (this._customProperties == null)
            {
                this._customProperties = new Hashtable();
            }
            // Overwrites any existing entry for the name; a null that differs from the default is
            // stored as an explicit null.
            this._customProperties[name] = value;
        }
    }
}

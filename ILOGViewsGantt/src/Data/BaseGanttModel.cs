using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using ILOG.Views.Internal.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// An instance of BaseGanttModel is a gantt model that maintains
    /// activities, resources, custom properties and constraints between
    /// activities and reservations between resources.
    /// </summary>
    public abstract class BaseGanttModel : MarshalByValueComponent, 
                                           IGanttModel, 
                                           ISupportInitialize,
                                           IPropertyDescriptorProvider
    {

        private CustomPropertyDescriptorCollection _activityProperties;
        private BaseActivityCollection _activities;
        private long _nextActivityID;
        private string _activityPrefix = "A";
        private Hashtable _activityIDs = new Hashtable();

        private CustomPropertyDescriptorCollection _resourceProperties;
        private BaseResourceCollection _resources;
        private long _nextResourceID;
        private string _resourcePrefix = "R";
        private Hashtable _resourceIDs = new Hashtable();

        private CustomPropertyDescriptorCollection _constraintProperties;
        private BaseConstraintCollection _constraints;
        private bool _ensureValidConstraints = true;

        private CustomPropertyDescriptorCollection _reservationProperties;
        private BaseReservationCollection _reservations;

        private int _updating;

        /// <summary>
        /// Creates a new activity.
        /// </summary>
        public abstract IActivity NewActivity();

        /// <summary>
        /// Creates a new resource.
        /// </summary>
        public abstract IResource NewResource();

        /// <summary>
        /// Creates a new constraint between two activities.
        /// </summary>
        public abstract IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type);

        /// <summary>
        /// Creates a new reservation between an activity and a resource.
        /// </summary>
        public abstract IReservation NewReservation(IActivity activity, IResource resource);

        /// <summary>
        /// Occurs when activities are changing in the Gantt model.
        /// </summary>
        [Category("Activities"),Description("Occurs when activities are changing in the Gantt model.")]
        public event ActivitiesChangeEventHandler ActivitiesChanging;

        /// <summary>
        /// Occurs when activities have changed in the Gantt model.
        /// </summary>
        [Category("Activities"),Description("Occurs when activities have changed in the Gantt model.")]
        public event ActivitiesChangeEventHandler ActivitiesChanged;

        /// <summary>
        /// Occurs when resources are changing in the Gantt model.
        /// </summary>
        [Category("Resources"),Description("Occurs when resources are changing in the Gantt model.")]
        public event ResourcesChangeEventHandler ResourcesChanging;

        /// <summary>
        /// Occurs when resources have changed in the Gantt model.
        /// </summary>
        [Category("Resources"),Description("Occurs when resources have changed in the Gantt model.")]
        public event ResourcesChangeEventHandler ResourcesChanged;

        /// <summary>
        /// Occurs when constraints are changing in the Gantt model.
        /// </summary>
        [Category("Constraints"),Description("Occurs when constraints are changing in the Gantt model.")]
        public event ConstraintsChangeEventHandler ConstraintsChanging;

        /// <summary>
        /// Occurs when constraints have changed in the Gantt model.
        /// </summary>
        [Category("Constraints"),Description("Occurs when constraints have changed in the Gantt model.")]
        public event ConstraintsChangeEventHandler ConstraintsChanged;

        /// <summary>
        /// Occurs when reservations are changing in the Gantt model.
        /// </summary>
        [Category("Reservations"),Description("Occurs when reservations are changing in the Gantt model.")]
        public event ReservationsChangeEventHandler ReservationsChanging;

        /// <summary>
        /// Occurs when reservations have changed in the Gantt model.
        /// </summary>
        [Category("Reservations"),Description("Occurs when reservations have changed in the Gantt model.")]
        public event ReservationsChangeEventHandler ReservationsChanged;

        /// <summary>
        /// Creates an instance of BaseGanttModel.
        /// </summary>
        protected BaseGanttModel() 
        {
            // Each item kind gets its own collection and custom property list. Adding, removing or
            // editing a custom property raises a general change event for that kind.
            this._activities = new BaseActivityCollection(this);
            this._activityProperties = 
                new CustomPropertyDescriptorCollection(typeof(BaseActivity));
            this._activityProperties.CollectionChanged += 
                new System.EventHandler(ActivityPropertyChanged);

            this._resources = new BaseResourceCollection(this);
            this._resourceProperties =
                new CustomPropertyDescriptorCollection(typeof(BaseResource));
            this._resourceProperties.CollectionChanged += 
                new System.EventHandler(ResourcePropertyChanged);

            this._constraints = new BaseConstraintCollection(this);
            this._constraintProperties = 
                new CustomPropertyDescriptorCollection(typeof(BaseConstraint));
            this._constraintProperties.CollectionChanged += 
                new System.EventHandler(this.ConstraintPropertyChanged);

            this._reservations = new BaseReservationCollection(this);
            this._reservationProperties = 
                new CustomPropertyDescriptorCollection(typeof(BaseReservation));
            this._reservationProperties.CollectionChanged += 
                new System.EventHandler(this.ReservationPropertyChanged);
        }

        /// <summary>
        /// Indicates whether the model maintains valid constraints between activities.
        /// </summary>
        /// <remarks>
        /// When this property is <c>true</c>, the model does not accept constraints
        /// between ancestors and descendants of the same activity and it does not
        /// accept cyclic constraints.<para/>
        /// By default the value of this property is <c>true</c>.
        /// </remarks>
        [Description("Indicates whether the model maintains valid constraints between activities."), DefaultValue(true)]
        [GanttProperty(false)]
        public bool EnsureValidConstraints
        {
            get
            {
                return _ensureValidConstraints;
            }
            set
            {
                if (_ensureValidConstraints != value)
                {
                    _ensureValidConstraints = value;
                    // Turning validation back on checks the existing constraints right away. If a
                    // cycle is found, the exception propagates, but the flag is already set to
                    // true.
                    if (value)
                        CheckCyclicConstraints();
                }
            }
        }

        /// <summary>
        /// Gets or sets the site of the model.
        /// </summary>
        [GanttProperty(false)]
        public override ISite Site
        {
            get
            {
                return base.Site;
            }
            set
            {
                base.Site = value;
            }
        }

        //
        // Public
        //

        /// <summary>
        /// Gets or sets the prefix used to generate new IDs for activities.
        /// </summary>
        /// <remarks>
        /// The new ID is generated by appending an increasing number to the prefix.
        /// This number is retrieved using a private counter of the model and incremented at each insertion. 
        /// By default the prefix is equal to "A".
        /// </remarks>
        [Browsable(false), DefaultValue("A"), GanttProperty(false)]
        public string ActivityPrefix
        {
            get { return _activityPrefix; }
            set 
            {
                // A null prefix falls back to the default, so generated IDs never start with an
                // empty value caused by null. An empty string is accepted as given.
                if (value == null)
                    value = "A";
                _activityPrefix = value; 
            }
        }

        /// <summary>
        /// Gets or sets the prefix used to generate new IDs for resources.
        /// </summary>
        /// <remarks>
        /// The new ID is generated by appending an increasing number to the prefix.
        /// This number is retrieved using a private counter of the model and incremented at each insertion. 
        /// By default the prefix is equal to "R".
        /// </remarks>
        [Browsable(false), DefaultValue("R"), GanttProperty(false)]
        public string ResourcePrefix
        {
            get { return _resourcePrefix; }
            set 
            {
                // Same rule as ActivityPrefix, with "R" as the default.
                if (value == null)
                    value = "R";
                _resourcePrefix = value; 
            }
        }

        /// <summary>
        /// Gets the collection of activities maintained by the model.
        /// </summary>
        /// <value>Top level activities of the model.</value>
        /// <remarks>This property returns the collection of activities that do not
        /// have any parent activity.<para/>Child activities can be accessed through
        /// the <see cref="IActivity.ChildActivities"/> property.</remarks>
        /// <seealso cref="IActivity"/>
        /// <seealso cref="IActivity.ChildActivities"/>
        [Browsable(false), ReadOnly(true)]
        public IActivityCollection Activities
        {
            get { return _activities; }
        }

        /// <summary>
        /// Gets a collection of all activities maintained by the model.
        /// </summary>
        /// <value>Collection of all activities maintained by the model.</value>
        /// <remarks>This property returns the collection of all activities.
        /// NOTE : Use this method only when necessary. Don't create a collection of
        /// all activities from the parent activities instead. This collection is always created on the fly.</remarks>
        /// <seealso cref="IActivity"/>
        /// <seealso cref="IActivity.ChildActivities"/>
        [Browsable(false), ReadOnly(true)]
        public IEnumerable AllActivities
        {
            get { return new InternalEnumerable(new GanttModelUtil.ActivitiesEnumerator(this)); }
        }

        /// <summary>
        /// Gets the collection of resources maintained by the model.
        /// </summary>
        /// <value>Top level resources of the model.</value>
        /// <remarks>This property returns the collection of resources that do not
        /// have any parent resource.<para/>Child resources can be accessed through
        /// the <see cref="IResource.ChildResources"/> property.</remarks>
        /// <seealso cref="IResource"/>
        /// <seealso cref="IResource.ChildResources"/>
        [Browsable(false), ReadOnly(true)] 
        public IResourceCollection Resources
        {
            get { return _resources; }
        }

        /// <summary>
        /// Gets a collection of all resources maintained by the model.
        /// </summary>
        /// <value>Collection of all resources maintained by the model.</value>
        /// <remarks>This property returns the collection of all resources.
        /// NOTE : Use this method only when necessary. Don't create a collection of all resources from the parent resources instead.
        /// This collection is always created on the fly.</remarks>
        /// <seealso cref="IResource"/>
        /// <seealso cref="IResource.ChildResources"/>
        [Browsable(false), ReadOnly(true)]
        public IEnumerable AllResources
        {
            get { return new InternalEnumerable(new GanttModelUtil.ResourcesEnumerator(this)); }
        }

        /// <summary>
        /// Gets the collection of constraints maintained by the model.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public IConstraintCollection Constraints
        {
            get { return _constraints; }
        }

        /// <summary>
        /// Gets the collection of reservations maintained by the model.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        public IReservationCollection Reservations
        {
            get { return _reservations; }
        }

        /// <summary>
        /// Gets the collection of custom activity properties.
        /// </summary>
        [Category("Custom Properties"),
        Description("The list of custom activity properties."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ILOG.Views.Gantt.Data.Design.BaseActivityPropertyDescriptorCollectionEditor), typeof(UITypeEditor))]
        public CustomPropertyDescriptorCollection CustomActivityProperties
        {
            get { return this._activityProperties; }
        }

        /// <exclude/>
        private bool ShouldSerializeCustomActivityProperties()
        {
            return CustomActivityProperties.Count != 0;
        }

        /// <exclude/>
        private void ResetCustomActivityProperties()
        {
            CustomActivityProperties.Clear();
        }

        /// <summary>
        /// Gets the collection of custom resource properties.
        /// </summary>
        [Category("Custom Properties"),
        Description("The list of custom resource properties."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ILOG.Views.Gantt.Data.Design.BaseResourcePropertyDescriptorCollectionEditor), typeof(UITypeEditor))]
        public CustomPropertyDescriptorCollection CustomResourceProperties
        {
            get { return this._resourceProperties; }
        }

        /// <exclude/>
        private bool ShouldSerializeCustomResourceProperties()
        {
            return CustomResourceProperties.Count != 0;
        }

        /// <exclude/>
        private void ResetCustomResourceProperties()
        {
            CustomResourceProperties.Clear();
        }

        /// <summary>
        /// Gets the collection of custom constraint properties.
        /// </summary>
        /// <value>Custom constraint properties of the model as a collection of PropertyDescriptor classes.</value>
        [Category("Custom Properties"),
        Description("The list of custom constraint properties."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ILOG.Views.Gantt.Data.Design.BaseConstraintPropertyDescriptorCollectionEditor), typeof(UITypeEditor))]
        public CustomPropertyDescriptorCollection CustomConstraintProperties
        {
            get { return this._constraintProperties; }
        }

        /// <exclude/>
        private bool ShouldSerializeCustomConstraintProperties() 
        { 
            return CustomConstraintProperties.Count != 0; 
        }
        
        /// <exclude/>
        private void ResetCustomConstraintProperties()
        {
            CustomConstraintProperties.Clear();
        }

        /// <summary>
        /// Gets a collection of custom properties affected to the reservations of the model.
        /// </summary>
        /// <value>Custom reservation properties of the model as a collection of PropertyDescriptor classes.</value>
        [Category("Custom Properties"),
        Description("The list of custom reservation properties."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(ILOG.Views.Gantt.Data.Design.BaseReservationPropertyDescriptorCollectionEditor), typeof(UITypeEditor))]
        public CustomPropertyDescriptorCollection CustomReservationProperties
        {
            get { return this._reservationProperties; }
        }

        /// <exclude/>
        private bool ShouldSerializeCustomReservationProperties() 
        { 
            return CustomReservationProperties.Count != 0; 
        }
        
        /// <exclude/>
        private void ResetCustomReservationProperties()
        {
            CustomReservationProperties.Clear();
        }

        private string NextActivityID()
        {
            // The counter is never reset and is shared by every prefix. Changing the prefix does
            // not restart the numbering.
            return _activityPrefix + (_nextActivityID++);
        }

        private string NextResourceID()
        {
            return _resourcePrefix + (_nextResourceID++);
        }

        /// <summary>
        /// Keeps advancing the counter past IDs that are already taken, for example ones set by
        /// hand. With prefix "A", counter 3 and A3 already used, the result is A4 and the counter
        /// ends at 5.
        /// </summary>
        private string GetNextAvailableActivityID()
        {
            string id;
            do 
            {
                id = NextActivityID();
            } while (FindActivity(id) != null);
            return id;
        }

        private string GetNextAvailableResourceID()
        {
            string id;
            do
            {
                id = NextResourceID();
            } while (FindResource(id) != null);
            return id;
        }

        /// <summary>
        /// Finds an activity in the model by its ID.
        /// </summary>
        /// <param name="id">ID of the activity to find.</param>
        /// <returns>The activity corresponding to the given ID
        /// or <c>null</c> if no activity with this ID was found.</returns>
        /// <remarks>IDs must be unique in a same model.
        /// Searching an activity by its ID with this method is therefore faster
        /// than iterating through all activities of the model.</remarks>
        /// <seealso cref="IActivity.ID"/>
        public IActivity FindActivity(string id) 
        {
            return (IActivity)_activityIDs[id];
        }

        /// <summary>
        /// Finds a resource in the model by its ID.
        /// </summary>
        /// <param name="id">ID of the resource to find.</param>
        /// <returns>The resource corresponding to the given ID
        /// or <c>null</c> if no resource with this ID was found.</returns>
        /// <remarks>IDs must be unique in a same model.
        /// Searching a resource by its ID with this method is therefore faster
        /// than iterating through all resources of the model.</remarks>
        /// <seealso cref="IResource.ID"/>
        public IResource FindResource(string id) 
        {
            return (IResource)_resourceIDs[id];
        }

        /// <summary>
        /// Finds a constraint between two activities in the model.
        /// </summary>
        /// <param name="fromActivityID">ID of the source activity.</param>
        /// <param name="toActivityID">ID of the destination activity.</param>
        /// <returns>The constraint between the given activities 
        /// or <c>null</c> if these activities are not connected. For more details on 
        /// how to lookup these activities, see <see cref="IGanttModel.FindActivity"/>.</returns>
        /// <seealso cref="IActivity.FromConstraints"/>
        /// <seealso cref="IActivity.ToConstraints"/>
        public IConstraint FindConstraint(string fromActivityID, string toActivityID)
        {
            IActivity fromActivity = FindActivity(fromActivityID);
            if (fromActivity == null)
                return null;
            IActivity toActivity = FindActivity(toActivityID);
            if (toActivity == null)
                return null;
            // Scans the shorter of the two constraint lists. Both hold the same constraint, one as
            // outgoing and one as incoming, so either side finds it.
            if (fromActivity.FromConstraints.Count <= toActivity.ToConstraints.Count)
            {
                foreach (IConstraint constraint in fromActivity.FromConstraints)
                {
                    if (constraint.ToActivity == toActivity)
                        return constraint;
                }
            }
            else
            {
                foreach (IConstraint constraint in toActivity.ToConstraints)
                {
                    if (constraint.FromActivity == fromActivity)
                        return constraint;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds a reservation between an activities and a resource in the model.
        /// </summary>
        /// <param name="activityID">ID of the activity.</param>
        /// <param name="resourceID">ID of the resource.</param>
        /// <returns>The reservation between the given activity and resource 
        /// or <c>null</c> if this activity and this resource are not connected. For more details on 
        /// how to lookup these activities and resources, see <see cref="IGanttModel.FindActivity"/>
        /// and <see cref="IGanttModel.FindResource"/></returns>
        public IReservation FindReservation(string activityID, string resourceID)
        {
            IActivity activity = FindActivity(activityID);
            if (activity == null)
                return null;
            IResource resource = FindResource(resourceID);
            if (resource == null)
                return null;
            // Same idea as FindConstraint: the reservation appears in both the activity's list and
            // the resource's list, so the shorter one is scanned.
            if (activity.Reservations.Count <= resource.Reservations.Count)
            {
                foreach (IReservation reservation in activity.Reservations)
                {
                    if (reservation.Resource == resource)
                        return reservation;
                }
            }
            else
            {
                foreach (IReservation reservation in resource.Reservations)
                {
                    if (reservation.Activity == activity)
                        return reservation;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves an activity to another position.
        /// </summary>
        /// <param name="activity">Activity to move.</param>
        /// <param name="parent">New parent activity.</param>
        /// <param name="index">New index in the parent's list of activities.</param>
        /// <remarks>This method is used to change the parent activity and index of a specific activity.
        /// If the new parent is <c>null</c> then the activity becomes a top level activity.</remarks>
        public void MoveActivity(IActivity activity, IActivity parent, int index)
        {
            // Only activities already in the model can be moved. The cast means the activity must
            // be a BaseActivity.
            if (!((BaseActivity) activity).IsInModel)
                throw new System.ArgumentException("The activity must be added to the model before being moved");
            IActivity oldParent = activity.Parent;
            IActivityCollection oldColl = (oldParent == null) ? _activities : oldParent.ChildActivities;
            int oldIndex = oldColl.IndexOf(activity);
            // When the parent stays the same, only the order changes, through the collection's
            // Move. This branch does not raise the change events or run the checks of this method.
            if (oldParent == parent)
            {
                if (oldIndex != index)
                    ((BaseActivityCollection) oldColl).Move(oldIndex, index);
                return;
            }
            // The Changing step may cancel the move, and it runs the cycle check for the new
            // parent. The lists are changed only after it returns without error.
            ActivitiesChangeEventArgs e = 
                new ActivitiesChangeEventArgs(activity, oldParent, oldIndex, parent, index);
            OnActivitiesChanging(e);
            if (e.Cancel)
                return;
            BaseActivityCollection oldCollInt = 
                (oldParent == null) ? _activities : oldParent.ChildActivities as BaseActivityCollection;
            BaseActivityCollection newCollInt = 
                (parent == null) ? _activities : parent.ChildActivities as BaseActivityCollection;
            // The lists are changed through InnerList directly, so the collection's own insert and
            // delete events are not raised. The move is reported once through the Move event pair
            // instead.
            if (oldCollInt != null)
            {
                oldCollInt.InnerList.Remove(activity);
                ((BaseActivity) activity).SetParent(null);
            }
            if (newCollInt != null)
            {
                newCollInt.InnerList.Insert(index, activity);
                ((BaseActivity) activity).SetParent(parent as BaseActivity);
            }
            OnActivitiesChanged(e);
            // Both the old and new parents are told their child lists changed, after the model
            // event.
            if (oldParent != null)
                ((BaseActivity) oldParent).OnActivityCollectionChanged();
            if (parent != null)
                ((BaseActivity) parent).OnActivityCollectionChanged();
        }

        /// <summary>
        /// Moves a resource to another position.
        /// </summary>
        /// <param name="resource">Resource to move in the Gantt model.</param>
        /// <param name="parent">New parent resource.</param>
        /// <param name="index">New index in the parent collection.</param>
        /// <remarks>This method is used to change the parent resource and index of a specific resource.
        /// If the new parent is <c>null</c> then the resource becomes a top-level resource.</remarks>
        public void MoveResource(IResource resource, IResource parent, int index)
        {
            // Same steps as MoveActivity. Resources have no cycle check and no parent
            // notification.
            if (!((BaseResource) resource).IsInModel)
                throw new System.ArgumentException("The resource must be added to the model before being moved");
            IResource oldParent = resource.Parent;
            IResourceCollection oldColl = (oldParent == null) ? _resources : oldParent.ChildResources;
            int oldIndex = oldColl.IndexOf(resource);
            if (oldParent == parent)
            {
                if (oldIndex != index)
                    ((BaseResourceCollection) oldColl).Move(oldIndex, index);
                return;
            }
            ResourcesChangeEventArgs e = 
                new ResourcesChangeEventArgs(resource, oldParent, oldIndex, parent, index);
            OnResourcesChanging(e);
            if (e.Cancel)
                return;
            BaseResourceCollection oldCollInt = (oldParent == null) ? 
                _resources : oldParent.ChildResources as BaseResourceCollection;
            BaseResourceCollection newCollInt = (parent == null) ? 
                _resources : parent.ChildResources as BaseResourceCollection;
            if (oldCollInt != null)
            {
                oldCollInt.InnerList.Remove(resource);
                ((BaseResource) resource).SetParent(null);
            }
            if (newCollInt != null)
            {
                newCollInt.InnerList.Insert(index, resource);
                ((BaseResource) resource).SetParent(parent as BaseResource);
            }
            OnResourcesChanged(e);
        }

        /// <summary>
        /// A change to the custom property definitions is reported as a general, argument-less
        /// activity change.
        /// </summary>
        private void ActivityPropertyChanged(object sender, System.EventArgs e)
        {
            OnActivitiesChanged(new ActivitiesChangeEventArgs());
        }

        private void ResourcePropertyChanged(object sender, System.EventArgs e)
        {
            OnResourcesChanged(new ResourcesChangeEventArgs());
        }

        private void ConstraintPropertyChanged(object sender, System.EventArgs e)
        {
            OnConstraintsChanged(new ConstraintsChangeEventArgs());
        }

        private void ReservationPropertyChanged(object sender, System.EventArgs e)
        {
            OnReservationsChanged(new ReservationsChangeEventArgs());
        }

        /// <summary>
        /// Only the four item interfaces have custom property collections. Any other type gives
        /// null, and then no custom properties are added.
        /// </summary>
        private CustomPropertyDescriptorCollection GetCustomPropertyDescriptorCollection(System.Type baseType)
        {
            if (baseType == typeof(IActivity))
                return this._activityProperties;
            if (baseType == typeof(IResource))
                return this._resourceProperties;
            if (baseType == typeof(IConstraint))
                return this._constraintProperties;
            if (baseType == typeof(IReservation))
                return this._reservationProperties;
            return null;
        }

        /// <summary>
        /// Keeps the custom properties that pass every attribute in attrs. A property that lacks
        /// the attribute's type passes only when the filter attribute is that type's default value.
        /// A property that has the attribute passes when Match agrees. For example, with a filter
        /// of Browsable(true), a property with no Browsable attribute is kept, and a property
        /// marked Browsable(false) is removed.
        /// </summary>
        private ICollection GetCustomProperties(System.Type baseType, System.Attribute[] attrs)
        {
            ICollection props = GetCustomPropertyDescriptorCollection(baseType) ;
            if (props != null && attrs != null)
            {
                // Removal works on a copy, so the collection being enumerated is not changed
                // during the loop.
                ArrayList list = new ArrayList(props);
                foreach (PropertyDescriptor p in props)
                {
                    foreach (System.Attribute attr in attrs)
                    {
                        System.Attribute attrInList = p.Attributes[attr.GetType()];
                        if (attrInList == null)
                        {
                            // if not marked explicitly, the property does not match the attr
                            if (! attr.IsDefaultAttribute())
                                list.Remove(p);
                        }
                        else if (! attr.Match(attrInList))
                            list.Remove(p);
                    }
                }
                // A new collection is built only when some properties were removed.
                // When every property was removed, an empty collection is returned.
                if (list.Count != props.Count)
                    props = new PropertyDescriptorCollection((PropertyDescriptor[])list.ToArray(typeof(PropertyDescriptor)));
            }
            return props;
        }

        /// <summary>
        /// The type's own properties come first, and the custom properties for the base interface
        /// type are appended after them. The result is what the designer and grids show for
        /// activities, resources, constraints and reservations.
        /// </summary>
        PropertyDescriptorCollection IPropertyDescriptorProvider.GetProperties(System.Type baseType, System.Type type, System.Attribute[] attrs)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(type, attrs);

            ICollection customProps = GetCustomProperties(baseType, attrs);
            if (customProps != null && customProps.Count != 0)
            {
                PropertyDescriptor[] ar = new PropertyDescriptor[props.Count + customProps.Count];
                props.CopyTo(ar, 0);
                customProps.CopyTo(ar, props.Count);
                props = new PropertyDescriptorCollection(ar);
            }

            return props;
        }

        //
        // Events
        //

        private void OnActivityIDChanging(string oldId, string id)
        {
            if (id == null || id.Length == 0)
                throw new System.InvalidOperationException("Cannot change activity ID : ID cannot be null !");
            // Check if an activity with the same key has been added to the model
            if (_activityIDs.ContainsKey(id))
                throw new System.InvalidOperationException("Cannot change activity ID : An activity with the same ID has already been added to the model (ID = " + id + " )");
        }

        private void OnResourceIDChanging(string oldId, string id)
        {
            if (id == null || id.Length == 0)
                throw new System.InvalidOperationException("Cannot change resource ID : ID cannot be null !");
            // Check if an resource with the same key has been added to the model
            if (_resourceIDs.ContainsKey(id))
                throw new System.InvalidOperationException("Cannot change resource ID : A resource with the same ID has already been added to the model (ID = " + id + " )");
        }

        /// <summary>
        /// The ID table is keyed by ID, so an ID change must move the entry. The activity is looked
        /// up by its old ID, and the argument passed in is not used. If the old ID is not
        /// registered, the change is refused.
        /// </summary>
        private void OnActivityIDChanged(IActivity notUsed, string oldId, string id)
        {
            IActivity activity = FindActivity(oldId);
            if (activity == null)
                throw new System.InvalidOperationException("No activity with this ID has been found in the model (ID = " + oldId + " )");
            _activityIDs.Remove(oldId);
            _activityIDs[id] = activity;
        }

        /// <summary>
        /// Same re-keying as for activities, for the resource ID table.
        /// </summary>
        private void OnResourceIDChanged(IResource notUsed, string oldId, string id)
        {
            IResource resource = FindResource(oldId);
            if (resource == null)
                throw new System.InvalidOperationException("No resource with this ID has been found in the model (ID = " + oldId + " )");
            _resourceIDs.Remove(oldId);
            _resourceIDs[id] = resource;
        }

        /// <summary>
        /// Runs before an insert is applied. The whole subtree is checked, and missing IDs are
        /// assigned here. IDs are not put into the table until OnActivitiesAdded, so two new
        /// activities with the same ID in one batch are not compared against each other at this
        /// point.
        /// </summary>
        private void OnAddingActivities(ICollection activities)
        {
            string message = activities.Count > 1 ? "Cannot add activities : " : "Cannot add activity : "; 
            foreach (IActivity activity in activities)
            {
                // if the activity belongs to another model, you can't add it
                if (activity.IsInModel)
                    throw new System.InvalidOperationException(message + "The activity already belongs to a model !");
                // Generate a new ID for the activity if not already set
                if (activity.ID == null || activity.ID.Length == 0)
                    activity.ID = GetNextAvailableActivityID();
                // Check if another activity with the same ID has been added to the model
                else if (_activityIDs.ContainsKey(activity.ID))
                    throw new System.InvalidOperationException(message + "An activity with the same ID has already been added to the model (ID = " + activity.ID + " )");
                // Check children activities
                if (activity.ChildActivities.Count != 0)
                    OnAddingActivities(activity.ChildActivities);
            }
        }

        /// <summary>
        /// Registers each activity and its descendants in the ID table and marks them as in the
        /// model. Hashtable.Add throws on a duplicate key, after earlier items of the batch were
        /// already registered.
        /// </summary>
        private void OnActivitiesAdded(ICollection activities)
        {
            foreach (BaseActivity activity in activities)
            {
                this._activityIDs.Add(activity.ID, activity);
                (activity).SetInModel(true);
                OnActivityAdded(activity);
                if (activity.ChildActivities.Count != 0)
                    OnActivitiesAdded(activity.ChildActivities);
            }
        }

        /// <summary>
        /// Removing activities also removes every constraint and reservation attached to any
        /// removed activity or descendant. The HashSet keeps a constraint between two removed
        /// activities from being collected twice. The removals are done after all the activities
        /// are unregistered.
        /// </summary>
        private void OnActivitiesDeleted(IActivity[] activities)
        {
            HashSet constraints = new HashSet(this._constraints.Count);
            ArrayList reservations = new ArrayList(this._reservations.Count);
            OnActivitiesDeleted(activities, constraints, reservations);
            if (constraints.Count != 0)
            {
                IConstraint[] ar = new IConstraint[constraints.Count];
                constraints.CopyTo(ar, 0);
                // The false argument is passed through to RemoveConstraints. Its meaning is
                // defined in that collection.
                this._constraints.RemoveConstraints(ar, false);
            }
            if (reservations.Count != 0)
            {
                IReservation[] res = (IReservation[]) reservations.ToArray(typeof(IReservation));
                this._reservations.RemoveReservations(res, false);
            }
        }

        private void OnActivitiesDeleted(ICollection activities, HashSet constraints, ArrayList reservations)
        {
            foreach (BaseActivity activity in activities)
            {
                _activityIDs.Remove(activity.ID);
                (activity).SetInModel(false);
                OnActivityRemoved(activity);
                foreach (IConstraint constraint in activity.FromConstraints)
                    constraints.Add(constraint);
                foreach (IConstraint constraint in activity.ToConstraints)
                    constraints.Add(constraint);
                // Reservations go into a list, not a set. Each reservation has exactly one
                // activity, so it is collected once here.
                foreach (IReservation reservation in activity.Reservations)
                    reservations.Add(reservation);
                if (activity.ChildActivities.Count != 0)
                    OnActivitiesDeleted(activity.ChildActivities, constraints, reservations);
            }
        }

        private void OnAddingResources(ICollection resources)
        {
            string message = resources.Count > 1 ? "Cannot add resources : " : "Cannot add resource : "; 
            foreach (IResource resource in resources)
            {
                // if the resource belongs to another model, you can't add it
                if (resource.IsInModel)
                    throw new System.InvalidOperationException(message + "The resource already belongs to a model !");
                // Generate a new ID for the resource if not already set
                if (resource.ID == null || resource.ID.Length == 0)
                    resource.ID = GetNextAvailableResourceID();
                    // Check if another resource with the same ID has been added to the model
                else if (_resourceIDs.ContainsKey(resource.ID))
                    throw new System.InvalidOperationException(message + "A resource with the same ID has already been added to the model (ID = " + resource.ID + " )");
                // Check children resources
                if (resource.ChildResources.Count != 0)
                    OnAddingResources(resource.ChildResources);
            }
        }

        private void OnResourcesAdded(ICollection resources)
        {
            foreach (BaseResource resource in resources)
            {
                this._resourceIDs.Add(resource.ID, resource);
                (resource).SetInModel(true);
                OnResourceAdded(resource);
                if (resource.ChildResources.Count != 0)
                    OnResourcesAdded(resource.ChildResources);
            }
        }

        /// <summary>
        /// Removing resources also removes every reservation that books any removed resource or
        /// descendant.
        /// </summary>
        private void OnResourcesDeleted(IResource[] resources)
        {
            System.Collections.ArrayList reservations = new System.Collections.ArrayList(_reservations.Count);
            OnResourcesDeleted(resources, reservations);
            if (reservations.Count != 0)
            {
                IReservation[] ar = (IReservation[]) reservations.ToArray(typeof(IReservation));
                this._reservations.RemoveReservations(ar, false);
            }
        }

        private void OnResourcesDeleted(ICollection resources, System.Collections.ArrayList reservations)
        {
            foreach (BaseResource resource in resources)
            {
                _resourceIDs.Remove(resource.ID);
                (resource).SetInModel(false);
                OnResourceRemoved(resource);
                foreach (IReservation reservation in resource.Reservations)
                    reservations.Add(reservation);
                if (resource.ChildResources.Count != 0)
                    OnResourcesDeleted(resource.ChildResources, reservations);
            }
        }

        /// <summary>
        /// A new constraint is added to the outgoing list of its source and the incoming list of
        /// its destination. FindConstraint and the cycle walk depend on both lists being kept in
        /// step.
        /// </summary>
        private void OnConstraintsAdded(IConstraint[] constraints)
        {
            foreach (IConstraint c in constraints)
            {
                BaseConstraint constraint = (BaseConstraint) c;
                constraint.SetInModel(true);
                BaseReadOnlyConstraintCollection fromColl = (BaseReadOnlyConstraintCollection) constraint.FromActivity.FromConstraints;
                fromColl.OnConstraintAdded(constraint);
                BaseReadOnlyConstraintCollection toColl = (BaseReadOnlyConstraintCollection) constraint.ToActivity.ToConstraints;
                toColl.OnConstraintAdded(constraint);
                OnConstraintAdded(constraint);
            }
        }
        
        /// <summary>
        /// A reservation is listed on its activity and, when it has one, on its resource. The
        /// resource may be null, and then only the activity side is updated.
        /// </summary>
        private void OnReservationsAdded(IReservation[] reservations)
        {
            foreach (IReservation r in reservations)
            {
                BaseReservation reservation = (BaseReservation) r;
                reservation.SetInModel(true);
                BaseReadOnlyReservationCollection activityColl = (BaseReadOnlyReservationCollection) reservation.Activity.Reservations;
                activityColl.OnReservationAdded(reservation);
                if (reservation.Resource != null)
                {
                    BaseReadOnlyReservationCollection resourceColl = (BaseReadOnlyReservationCollection) reservation.Resource.Reservations;
                    resourceColl.OnReservationAdded(reservation);
                }
                OnReservationAdded(reservation);
            }
        }

        private void OnConstraintsDeleted(IConstraint[] constraints)
        {
            foreach (IConstraint c in constraints)
            {
                BaseConstraint constraint = (BaseConstraint) c;
                constraint.SetInModel(false);
                BaseReadOnlyConstraintCollection fromColl = (BaseReadOnlyConstraintCollection) constraint.FromActivity.FromConstraints;
                fromColl.OnConstraintRemoved(constraint);
                BaseReadOnlyConstraintCollection toColl = (BaseReadOnlyConstraintCollection) constraint.ToActivity.ToConstraints;
                toColl.OnConstraintRemoved(constraint);
                OnConstraintRemoved(constraint);
            }
        }

        private void OnReservationsDeleted(IReservation[] reservations)
        {
            foreach (IReservation r in reservations)
            {
                BaseReservation reservation = (BaseReservation) r;
                reservation.SetInModel(false);
                BaseReadOnlyReservationCollection activityColl = (BaseReadOnlyReservationCollection) reservation.Activity.Reservations;
                activityColl.OnReservationRemoved(reservation);
                if (reservation.Resource != null)
                {
                    BaseReadOnlyReservationCollection resourceColl = (BaseReadOnlyReservationCollection) reservation.Resource.Reservations;
                    resourceColl.OnReservationRemoved(reservation);
                }
                OnReservationRemoved(reservation);
            }
        }

        /// <summary>
        /// A reservation may be moved to another resource only when that resource belongs to this
        /// model and is currently in it. A null resource is allowed.
        /// </summary>
        private void OnReservationResourceChanging(IReservation reservation,
                                                   IResource oldResource,
                                                   IResource newResource)
        {
            if (newResource != null)
                if (newResource.GanttModel != this || !newResource.IsInModel)
                    throw new System.InvalidOperationException("Cannot change resource : The new resource for the reservation is not part of the model !"); 
        }

        /// <summary>
        /// Moves the reservation from the old resource's list to the new one, so both sides stay in
        /// step after the change.
        /// </summary>
        private void OnReservationResourceChanged(IReservation reservation,
                                                  IResource oldResource,
                                                  IResource newResource)
        {
            if (oldResource != null)
            {
                BaseReadOnlyReservationCollection resourceColl =
                    (BaseReadOnlyReservationCollection) oldResource.Reservations;
                resourceColl.OnReservationRemoved(reservation);
            }
            if (newResource != null)
            {
                BaseReadOnlyReservationCollection resourceColl = 
                    (BaseReadOnlyReservationCollection) newResource.Reservations;
                resourceColl.OnReservationAdded(reservation);
            }
        }

        private void CheckDuplicateReservations()
        {
            foreach(IReservation reservation in _reservations)
            {
                IActivity activity = reservation.Activity;
                IResource resource = reservation.Resource;
                foreach(IReservation res in activity.Reservations)
                    if (res.Resource.ID == resource.ID)
                        throw new System.InvalidOperationException("The same reservation is located twice in the model !");
            }
        }

        /// <summary>
        /// A reservation needs both its activity and its resource to be in the model, and the pair
        /// must not already be booked. The pair is compared by resource ID over the activity's
        /// existing reservations.
        /// </summary>
        private void OnAddingReservations(IReservation[] reservations)
        {
            string message = reservations.Length > 1 ? "Cannot add reservations : " : "Cannot add reservation : "; 
            foreach (IReservation reservation in reservations)
            {
                if (reservation.IsInModel)
                    throw new System.InvalidOperationException(message + "The reservation already belongs to a model !");
                IActivity activity = reservation.Activity;
                if (!activity.IsInModel)
                    throw new System.InvalidOperationException(message + "The activity for the reservation is not part of the model !");
                IResource resource = reservation.Resource;
                if (!resource.IsInModel)
                    throw new System.InvalidOperationException(message + "The resource for the reservation is not part of the model !");
                foreach(IReservation res in activity.Reservations)
                {
                    if (res.Resource != null && res.Resource.ID == resource.ID)
                        throw new System.InvalidOperationException(message + "The same reservation already exists in the model !");
                }
            }
        }

        /// <summary>
        /// The pending parent from newParents wins over the current parent, even when the pending
        /// parent is null.
        /// </summary>
        private static IActivity GetParentActivity(IActivity activity, Hashtable newParents)
        {
            if (newParents != null && newParents.Contains(activity))
                return newParents[activity] as IActivity;
            else
                return activity.Parent;
        }

        /// <summary>
        /// The pending child list from newChildren wins over the live ChildActivities.
        /// </summary>
        private static ICollection GetChildActivities(IActivity activity, Hashtable newChildren)
        {
            if (newChildren != null && newChildren.Contains(activity))
                return newChildren[activity] as ICollection;
            else
                return activity.ChildActivities;
        }

        /// <summary>
        /// Walks from the source of every constraint in the model with one shared pair of sets, so
        /// each activity is walked only once.
        /// </summary>
        private void CheckCyclicConstraints()
        {
            HashSet currentPath = new HashSet();
            HashSet alreadyVisited = new HashSet();
            foreach (IConstraint constraint in _constraints)
            {
                CheckCyclicConstraints(constraint.FromActivity, null, null, null, currentPath, alreadyVisited);
            }
        }

        private void CheckCyclicConstraints(IActivity activity,
                                            Hashtable newLinks)
        {
            CheckCyclicConstraints(activity, newLinks, null, null, 
                                   new HashSet(), new HashSet());
        }

        internal static void CheckCyclicConstraints(IActivity activity,
                                                    Hashtable newLinks,
                                                    Hashtable newParents,
                                                    Hashtable newChildren)
        {
            CheckCyclicConstraints(activity, newLinks, newParents, newChildren, 
                                   new HashSet(), new HashSet());
        }

        /// <summary>
        /// Depth-first walk over the constraint graph, where following a constraint also follows it
        /// into every child of its target. currentPath holds the activities on the current
        /// recursion path, and reaching one of them again means a cycle. alreadyVisited holds
        /// activities whose whole reachable part has been checked, so each one is walked only once
        /// per call chain. The three tables let a caller describe pending changes without applying
        /// them: newLinks maps a source activity to extra targets, newParents maps an activity to
        /// its new parent, and newChildren maps an activity to its new list of children. Any of the
        /// tables may be null, and then the live model is used.
        /// </summary>
        private static void CheckCyclicConstraints(IActivity activity,
                                                   Hashtable newLinks,
                                                   Hashtable newParents,
                                                   Hashtable newChildren,
                                                   HashSet currentPath,
                                                   HashSet alreadyVisited)
        {
            // An activity that was fully checked earlier cannot lead to a new cycle, so it is
            // skipped. This keeps the walk linear when many constraints share targets.
            if (alreadyVisited.Contains(activity))
                return;
            // The activity is already on the path being walked, so some chain of constraints or
            // containment leads back to it.
            if (currentPath.Contains(activity))
                throw new BadConstraintPathException("Cyclic constraint detected !");
            currentPath.Add(activity);

            // Children come from newChildren when the activity is listed there, so a pending move
            // is checked against the hierarchy as it will be once the move is applied.
            ICollection children = GetChildActivities(activity, newChildren);

            // A parent activity has no outgoing edges of its own here. Its constraints are picked
            // up from each leaf descendant in the else branch, which walks up through the
            // ancestors. For example, with a constraint P -> X and a leaf child C of P, the walk
            // goes P, then C, then X.
            if (children.Count != 0)
            {
                // Check all children of this activity
                foreach (IActivity child in children)
                    CheckCyclicConstraints(child, newLinks, newParents, newChildren, 
                                           currentPath, alreadyVisited);
            }
            else
            {
                // parents records every ancestor seen on the way up. A repeated ancestor means the
                // parent chain loops, which can happen with a pending move in newParents, and that
                // would otherwise never end.
                HashSet parents = new HashSet();
                HashSet next = new HashSet();
                // Starting at the leaf and going up to the root, this collects the targets of the
                // leaf's constraints and of the constraints of every ancestor. A constraint on an
                // ancestor therefore acts as a constraint on each of its leaves.
                IActivity current = activity;
                while (current != null)
                {
                    foreach (IConstraint constraint in current.FromConstraints)
                        next.Add(constraint.ToActivity);
                    // Constraints still being added are not in FromConstraints yet, so their
                    // targets come from newLinks.
                    if (newLinks != null)
                    {
                        ICollection l = newLinks[current] as ICollection;
                        if (l != null)
                            foreach (IActivity a in l)
                                next.Add(a);                        
                    }
                    // The loop ends when this returns null, at a top-level activity. The null is
                    // also added to parents, and since a parent chain holds at most one null, that
                    // causes no error.
                    current = GetParentActivity(current, newParents);
                    if (parents.Contains(current))
                        throw new BadConstraintPathException("Cyclic constraint detected !");
                    parents.Add(current);
                }
                // Check all destinations of constraints applied to this activity
                foreach (IActivity nextActivity in next)
                    CheckCyclicConstraints(nextActivity, newLinks, newParents, 
                                           newChildren, currentPath, alreadyVisited);
            }

            // Everything checked : reset path for the current activity
            alreadyVisited.Add(activity);
            // The activity leaves the path only after all of its successors were checked, which is
            // the usual order for finding cycles in a depth-first walk. If an exception is thrown
            // first, both sets are left partly filled. The callers shown build new sets for each
            // call or stop at the exception.
            currentPath.Remove(activity);
        }

        // Check in general if constraint is legal
        // If constraint can not be handled => exception
        private void OnAddingConstraints(IConstraint[] constraints)
        {
            // Runs before any constraint of the batch is stored. All checks run first, and the
            // first failure throws, so nothing is added when a batch has any bad constraint.
            int count = constraints.Length;
            string message = count > 1 ? "Cannot add constraints : " : "Cannot add constraint : "; 
            Hashtable newLinks = new Hashtable(count);
            for (int i = 0; i < count; ++i)
            {
                IConstraint constraint = constraints[i];
                // IsInModel, Source and destination must already be in the model. These checks run
                // even when EnsureValidConstraints is false.
                if (constraint.IsInModel)
                    throw new System.InvalidOperationException(message + "The constraint already belongs to a model !");
                IActivity from = constraint.FromActivity;
                IActivity to = constraint.ToActivity;
                if (!from.IsInModel)
                    throw new System.InvalidOperationException(message + "The source activity of the constraint is not part of the model !");
                if (!to.IsInModel)
                    throw new System.InvalidOperationException(message + "The destination activity of the constraint is not part of the model !");
                // Check the basic cases
                if (EnsureValidConstraints)
                {
                    // A link between an activity and its own ancestor or descendant is refused.
                    // The cycle walk treats a parent's constraints as belonging to each of its
                    // leaves, so such a link would form a loop through the hierarchy.
                    if (GanttModelUtil.IsAnAncestorActivity(from, to))
                        throw new BadConstraintPathException(message + "The source activity of the constraint cannot be an ancestor of the destination activity !");
                    if (GanttModelUtil.IsAnAncestorActivity(to, from))
                        throw new BadConstraintPathException(message + "The destination activity of the constraint cannot be an ancestor of the source activity !");
                    // Duplicates are compared by destination ID against constraints already
                    // stored. Two identical constraints inside the same batch are not compared
                    // against each other here.
                    foreach (IConstraint curConstraint in from.FromConstraints)
                    {
                        if (curConstraint.ToActivity.ID == to.ID)
                            throw new BadConstraintPathException(message + "Constraint already present !");
                    }
                    // Each constraint of the batch is recorded as a pending edge from source to
                    // destination. The cycle walk then sees the batch together, so a batch that
                    // forms A -> B and B -> A is refused even though neither edge closes a loop
                    // alone.
                    ArrayList al = newLinks[constraint.FromActivity] as ArrayList;
                    if (al == null)
                    {
                        al = new ArrayList();
                        newLinks[constraint.FromActivity] = al;
                    }
                    al.Add(constraint.ToActivity);
                }
            }

            // Check for cyclic constraints
            if (EnsureValidConstraints)
            {
                // One pair of sets is shared across every source in the batch, so an activity
                // reached from an earlier source is not walked again.
                HashSet alreadyVisited;
                HashSet currentPath;
                try
                {
                    alreadyVisited = new HashSet();
                    currentPath = new HashSet();
                    for (int i = 0, l = constraints.Length; i < l; ++i)
                    {
                        IConstraint constraint = constraints[i];
                        CheckCyclicConstraints(constraint.FromActivity, newLinks, null, null, currentPath, alreadyVisited);
                    }
                }
                catch (System.Exception e)
                {
                    // Every failure, including the cycle exception thrown by the walk, is rethrown
                    // as BadConstraintPathException with the batch message in front of it.
                    throw new BadConstraintPathException(message + e.Message);
                }
            }
        }

        // Check when moving an activity that bad hierarchies do not appear
        private void OnMovingActivities(IActivity activity, IActivity oldParent, IActivity newParent)
        {
            // Runs only when the parent really changes. It builds the hierarchy as it would be
            // after the move, with the activity removed from its old sibling list and appended to
            // the new one, and runs the cycle walk on that before the move is applied.
            if (EnsureValidConstraints && oldParent != newParent)
            {
                try
                {
                    Hashtable newParents = new Hashtable();
                    Hashtable newChildren = new Hashtable();
                    newParents[activity] = newParent;
                    IActivityCollection oldColl = 
                        (oldParent != null) ? oldParent.ChildActivities : activity.GanttModel.Activities;
                    // The top-level collection is never put into newChildren. When the old or new
                    // parent is null, only the entry in newParents reflects the move.
                    ArrayList l = new ArrayList(oldColl);
                    l.Remove(activity);
                    if (oldParent != null)
                        newChildren[oldParent] = l;
                    IActivityCollection newColl = 
                        (newParent != null) ? newParent.ChildActivities : activity.GanttModel.Activities;
                    l = new ArrayList(newColl);
                    // The position in the new list does not affect the cycle check, so the
                    // activity is simply appended.
                    l.Add(activity);
                    if (newParent != null)
                        newChildren[newParent] = l;
                    // Check activity with new arrangement of parents/children
                    CheckCyclicConstraints(activity, null, newParents, newChildren);
                }
                catch (System.Exception e)
                {
                    throw new BadConstraintPathException("Cannot move activity : " + e.Message);
                }
            }
        }
        
        //
        // Protected
        //

        /// <summary>
        /// Immediately called upon activity insertion.
        /// </summary>
        /// <remarks>This method is immediately called when adding the activities to the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ActivitiesChangeEventArgs.Action"/>
        protected virtual void OnActivityAdded(IActivity activity) {}

        /// <summary>
        /// Immediately called upon resource insertion.
        /// </summary>
        /// <remarks>This method is immediately called when adding the resources to the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ResourcesChangeEventArgs.Action"/>
        protected virtual void OnResourceAdded(IResource resource) {}

        /// <summary>
        /// Immediately called upon constraint insertion.
        /// </summary>
        /// <remarks>This method is immediately called when adding the constraints to the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ConstraintsAction"/>
        /// <seealso cref="ConstraintsChangeEventArgs.Action"/>
        protected virtual void OnConstraintAdded(IConstraint constraint) {}

        /// <summary>
        /// Immediately called upon reservation insertion.
        /// </summary>
        /// <remarks>This method is immediately called when adding the reservations to the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ReservationsAction"/>
        /// <seealso cref="ReservationsChangeEventArgs.Action"/>
        protected virtual void OnReservationAdded(IReservation reservation) {}

        /// <summary>
        /// Immediately called upon activity deletion.
        /// </summary>
        /// <remarks>This method is immediately called when removing the activities from the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ActivitiesChangeEventArgs.Action"/>
        protected virtual void OnActivityRemoved(IActivity activity) {}

        /// <summary>
        /// Immediately called upon resource deletion.
        /// </summary>
        /// <remarks>This method is immediately called when removing the resources from the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ResourcesChangeEventArgs.Action"/>
        protected virtual void OnResourceRemoved(IResource resource) {}

        /// <summary>
        /// Immediately called upon constraint deletion.
        /// </summary>
        /// <remarks>This method is immediately called when removing the constraints from the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ConstraintsAction"/>
        /// <seealso cref="ConstraintsChangeEventArgs.Action"/>
        protected virtual void OnConstraintRemoved(IConstraint constraint) {}

        /// <summary>
        /// Immediately called upon reservation deletion.
        /// </summary>
        /// <remarks>This method is immediately called when removing the reservations from the model.
        /// You can override this method if you provide your own extension of the gantt model.</remarks>
        /// <seealso cref="ReservationsAction"/>
        /// <seealso cref="ReservationsChangeEventArgs.Action"/>
        protected virtual void OnReservationRemoved(IReservation reservation) {}

        /// <summary>
        /// Occurs when activities are changing in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called before a modification of the activities collection or
        /// the activities are applied and it calls event handlers attached to the <see cref="ActivitiesChanging"/> event.
        /// You can override this method if you provide your own extension of the gantt
        /// model. NOTE : You must call the base class implementation to correctly altering the
        /// activities collection. If <e>Cancel</e> is  set inside this method, the modification of the of the activities collection is cancelled.</remarks>
        protected internal virtual void OnActivitiesChanging(ActivitiesChangeEventArgs e)
        {
            // Handlers run first and may cancel. During BeginUpdate/EndUpdate handlers are not
            // called, but the model's own checks below still run, so invalid inserts, moves and ID
            // changes are still refused in batch mode.
            if (!IsUpdating && ActivitiesChanging != null)
            {             
                ActivitiesChanging(this, e) ;
                if (e.Cancel)
                    return;
            }
            // Move is tested on its own, not in the else-if chain below, so a move is always
            // checked for cycles before the insert and ID checks.
            if (e.Action == ActivitiesAction.Move)
                this.OnMovingActivities(e.Activity, e.OldParent, e.NewParent);
            if (e.Action == ActivitiesAction.Insert)
            {
                this.OnAddingActivities(e.Children);
            }
            else if (e.Action == ActivitiesAction.PropertyChange && e.Property == "ID")
            {
                this.OnActivityIDChanging(e.OldValue as string, e.Value as string);
            }
        }

        /// <summary>
        /// Occurs when activities are changed in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called when a modification of the activities collection or the activities
        /// is applied and it calls event handlers attached to the <see cref="ActivitiesChanged"/> event. You can override
        /// this method if you provide your own extension of the gantt model. NOTE : You must call the base class
        /// implementation to correctly altering the activities collection.</remarks>
        protected internal virtual void OnActivitiesChanged(ActivitiesChangeEventArgs e)
        {
            // Model bookkeeping (the ID table, the in-model flags and cascading removals) runs
            // before handlers are told. Handlers therefore see a model that is already consistent,
            // and this happens even while updating.
            if (e.Action == ActivitiesAction.Delete)
            {
                this.OnActivitiesDeleted(e.Children);            
            }
            else if (e.Action == ActivitiesAction.Insert)
            {
                this.OnActivitiesAdded(e.Children);
            }
            else if (e.Action == ActivitiesAction.PropertyChange && e.Property == "ID")
            {
                this.OnActivityIDChanged(e.Activity, e.OldValue as string, e.Value as string);
            }
            // ActivitiesChanged is not raised while updating. EndUpdate raises one general change
            // event for each kind instead.
            if (!IsUpdating && ActivitiesChanged != null)
                ActivitiesChanged(this, e);
        }

        /// <summary>
        /// Occurs when resources are changing in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called before a modification of the resources collection or
        /// the resources are applied and it calls event handlers attached to the <see cref="ResourcesChanging"/> event.
        /// You can override this method if you provide your own extension of the gantt
        /// model. NOTE : You must call the base class implementation to correctly altering the
        /// resources collection. If <e>Cancel</e> is  set inside this method, the modification of the of the resources collection is cancelled.</remarks>
        protected internal virtual void OnResourcesChanging(ResourcesChangeEventArgs e)
        {
            if (!IsUpdating && ResourcesChanging != null)
            {             
                ResourcesChanging(this, e) ;
                if (e.Cancel)
                    return;
            }
            // A new resource gets the same checks as a new activity: it must not already belong to
            // a model, its ID must be unique, and the same checks are applied to its children.
            if (e.Action == ResourcesAction.Insert)
                this.OnAddingResources(e.Children);
            else if (e.Action == ResourcesAction.PropertyChange && e.Property == "ID")
            {
                this.OnResourceIDChanging(e.OldValue as string, e.Value as string);
            }
        }

        /// <summary>
        /// Occurs when resources are changed in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called when a modification of the resources collection or the resources
        /// is applied and it calls event handlers attached to the <see cref="ResourcesChanged"/> event. You can override
        /// this method if you provide your own extension of the gantt model. NOTE : You must call the base class
        /// implementation to correctly altering the resources collection.</remarks>
        protected internal virtual void OnResourcesChanged(ResourcesChangeEventArgs e)
        {
            if (e.Action == ResourcesAction.Delete)
                this.OnResourcesDeleted(e.Children);
            else if (e.Action == ResourcesAction.Insert)
                this.OnResourcesAdded(e.Children);
            else if (e.Action == ResourcesAction.PropertyChange && e.Property == "ID")
                this.OnResourceIDChanged (e.Resource, e.OldValue as string, e.Value as string);
            if (!IsUpdating && ResourcesChanged != null)
                ResourcesChanged(this, e);
        }

        /// <summary>
        /// Occurs when constraints are changing in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called before a modification of the constraints collection or
        /// the constraints are applied and it calls event handlers attached to the <see cref="ConstraintsChanging"/> event.
        /// You can override this method if you provide your own extension of the gantt
        /// model. NOTE : You must call the base class implementation to correctly altering the
        /// constraints collection. If <e>Cancel</e> is  set inside this method, the modification of the of the constraints collection is cancelled.</remarks>
        protected internal virtual void OnConstraintsChanging(ConstraintsChangeEventArgs e) 
        {
            if (!IsUpdating && ConstraintsChanging != null)
            {             
                ConstraintsChanging(this, e) ;
                if (e.Cancel)
                    return;
            }
            if (e.Action == ConstraintsAction.Insert)
                this.OnAddingConstraints(e.Constraints);
        }

        /// <summary>
        /// Occurs when constraints are changed in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called when a modification of the constraints collection or the constraints
        /// is applied and it calls event handlers attached to the <see cref="ConstraintsChanged"/> event. You can override
        /// this method if you provide your own extension of the gantt model. NOTE : You must call the base class
        /// implementation to correctly altering the constraints collection.</remarks>
        protected internal virtual void OnConstraintsChanged(ConstraintsChangeEventArgs e)
        {
            if (e.Action == ConstraintsAction.Delete)
                this.OnConstraintsDeleted(e.Constraints);
            else if (e.Action == ConstraintsAction.Insert)
                this.OnConstraintsAdded(e.Constraints);
            if (!IsUpdating && ConstraintsChanged != null)
                ConstraintsChanged(this, e);
        }

        /// <summary>
        /// Occurs when reservations are changing in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called before a modification of the reservations collection or
        /// the reservations are applied and it calls event handlers attached to the <see cref="ReservationsChanging"/> event.
        /// You can override this method if you provide your own extension of the gantt
        /// model. NOTE : You must call the base class implementation to correctly altering the
        /// reservations collection. If <e>Cancel</e> is set inside this method, the modification of the of the reservations collection is cancelled.</remarks>
        protected internal virtual void OnReservationsChanging(ReservationsChangeEventArgs e) 
        {
            if (!IsUpdating && ReservationsChanging != null)
            {             
                ReservationsChanging(this, e) ;
                if (e.Cancel)
                    return;
            }
            // Insert and Resource change are tested separately, but an action cannot be both, so
            // at most one check runs.
            if (e.Action == ReservationsAction.Insert)
                this.OnAddingReservations(e.Reservations);
            if (e.Action == ReservationsAction.PropertyChange && e.Property == "Resource")
                this.OnReservationResourceChanging(e.Reservation, e.OldValue as IResource, e.Value as IResource);
        }

        /// <summary>
        /// Occurs when reservations are changed in the model.
        /// </summary>
        /// <param name="e">Event argument.</param>
        /// <remarks>This method is called when a modification of the reservations collection or the reservations
        /// is applied and it calls event handlers attached to the <see cref="ReservationsChanged"/> event. You can override
        /// this method if you provide your own extension of the gantt model. NOTE : You must call the base class
        /// implementation to correctly altering the reservations collection.</remarks>
        protected internal virtual void OnReservationsChanged(ReservationsChangeEventArgs e)
        {
            if (e.Action == ReservationsAction.Delete)
                this.OnReservationsDeleted(e.Reservations);
            else if (e.Action == ReservationsAction.Insert)
                this.OnReservationsAdded(e.Reservations);
            else if (e.Action == ReservationsAction.PropertyChange && e.Property == "Resource")
                this.OnReservationResourceChanged(e.Reservation, e.OldValue as IResource, e.Value as IResource);
            if (!IsUpdating && ReservationsChanged != null)
                ReservationsChanged(this, e);
        }

        /// <include file='Doc/IGanttModel.xml' path='doc/member[@name="M:ILOG.Views.Gantt.Data.IGanttModel.BeginUpdate"]/*'/>
        public virtual void BeginUpdate()
        {
            // This is a counter, so nested BeginUpdate calls need the same number of EndUpdate
            // calls before events are raised again.
            _updating++;
        }

        /// <include file='Doc/IGanttModel.xml' path='doc/member[@name="M:ILOG.Views.Gantt.Data.IGanttModel.EndUpdate"]/*'/>
        public virtual void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate is ignored, so the counter never goes
            // below zero.
            if (_updating > 0)
            {
                if (--_updating == 0)
                {
                    // When the outermost update ends, one argument-less change event is raised for
                    // each of the four kinds, because the events of each single change were held
                    // back. Their order is activities, resources, constraints, then reservations.
                    OnActivitiesChanged(new ActivitiesChangeEventArgs());
                    OnResourcesChanged(new ResourcesChangeEventArgs());
                    OnConstraintsChanged(new ConstraintsChangeEventArgs());
                    OnReservationsChanged(new ReservationsChangeEventArgs());
                }
            }
        }

        /// <include file='Doc/IGanttModel.xml' path='doc/member[@name="P:ILOG.Views.Gantt.Data.IGanttModel.IsUpdating"]/*'/>
        [Browsable(false)]
        public bool IsUpdating
        {
            // True from the first BeginUpdate until the matching last EndUpdate.
            get { return _updating != 0; }
        }

        /// <exclude/>
        public virtual void BeginInit()
        {
            // Designer initialization is handled as one update, so change events are held back
            // until EndInit.
            BeginUpdate();
        }

        /// <exclude/>
        public virtual void EndInit()
        {
            EndUpdate();
        }

        /// <exclude/>
        private class InternalEnumerable : IEnumerable     
        {
            private IEnumerator _enumerator;

            /// <summary>
            /// The enumerator is created in the property getter and returned as it is by
            /// GetEnumerator.
            /// </summary>
            public InternalEnumerable(IEnumerator enumerator)
            {
                this._enumerator = enumerator;
            }

            public IEnumerator GetEnumerator()
            {
                return this._enumerator;
            }
        }
    }
}

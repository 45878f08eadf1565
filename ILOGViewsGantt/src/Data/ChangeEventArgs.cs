using System;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Provides data for the ActivitiesChange event.
    /// </summary>
    public class ActivitiesChangeEventArgs
        : EventArgs
    {
        /// <summary>
        /// Common fields; which of them are meaningful depends on the constructor used and so on
        /// the action.
        /// </summary>
        ActivitiesAction _action;
        IActivity _activity;
        int _index;
        int _oldIndex;
        /// <summary>
        /// For Move this holds exactly {old parent, new parent}; for add and remove it is the
        /// caller's array; otherwise null.
        /// </summary>
        IActivity[] _children;

        string _property;
        object _value;
        object _oldValue;

        bool _cancel;
        bool _timeEvent;

        bool _synthetic;

        /// <summary>
        /// Initializes a new instance of the ActivitiesChangeEventArgs class.
        /// </summary>
        /// <remarks>This provides the default constructor for the ActivitiesChangeEventArgs.
        /// </remarks>
        public ActivitiesChangeEventArgs ()
            : this (null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ActivitiesChangeEventArgs class.
        /// The action is set to Reset.
        /// </summary>
        /// <param name="activity">The activity on which the event occured.</param>
        public ActivitiesChangeEventArgs (
            IActivity activity)
            : this (ActivitiesAction.Reset, activity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs" /> class.
        /// </summary>
        /// <param name="action">The action that occurred.</param>
        /// <param name="activity">The activity on which the event occured.</param>
        public ActivitiesChangeEventArgs (
            ActivitiesAction action, 
            IActivity activity)
        {
            this._action = action;
            this._activity = activity;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs" /> class.
        /// </summary>
        /// <param name="activity">The activity that moved.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="value">The new value of the property.</param>
        /// <param name="oldValue">The old value of the property.</param>
        public ActivitiesChangeEventArgs (
            IActivity activity, 
            string propertyName, 
            object value,
            object oldValue)
        {
            _action = ActivitiesAction.PropertyChange;
            this._activity = activity;
            this._children = null;

            this._property = propertyName;
            this._value = value;
            this._oldValue = oldValue;

            // Only these four property names mark the change as timing-only; any other property
            // leaves TimeEvent false unless a handler sets it.
            if (_property == "StartTime" ||
                    _property == "EndTime" ||
                    _property == "TimeInterval" || 
                    _property == "Duration")
                    _timeEvent = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs" /> class.
        /// </summary>
        /// <param name="action">The action that occurred.</param>
        /// <param name="activity">The activity that was added or removed.</param>
        /// <param name="index">The index of the activity in the parent.</param>
        /// <param name="children">The activity's children.</param>
        public ActivitiesChangeEventArgs (
            ActivitiesAction action, 
            IActivity activity, 
            int index, 
            params IActivity[] children)
        {
            this._action = action;
            this._activity = activity;
            // parent is children[0]
            this._index = index;
            // The array is stored as passed, so later changes by the caller show through Children.
            this._children = children;
        }

        /// <summary>
        /// Initializes a new instance of the ActivitiesChangeEventArgs class.
        /// </summary>
        /// <param name="activity">The moved activity.</param>
        /// <param name="oldParent">The old parent activity.</param>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newParent">The new parent activity.</param>
        /// <param name="index">The new index.</param>
        public ActivitiesChangeEventArgs (
            IActivity activity,
            IActivity oldParent, 
            int oldIndex,
            IActivity newParent,
            int index)
        {
            this._action = ActivitiesAction.Move;
            this._activity = activity;
            this._index = index;
            this._oldIndex = oldIndex;
            // The parents are packed into the children array, which is what OldParent and
            // NewParent read back.
            this._children = new IActivity[] { oldParent, newParent };
        }

        /// <summary>
        /// Gets a reference to the activity that changed.
        /// </summary>
        public IActivity Activity {
            get {
                return _activity;
            }
        }

        /// <summary>
        /// Gets the old parent activity (Move).
        /// </summary>
        public IActivity OldParent {
            // Meaningful only for Move. For other actions the array may be null or hold other
            // content, so this either throws or returns unrelated data.
            get {
                return _children [0];
            }
        }

        /// <summary>
        /// Gets the new parent activity (Move).
        /// </summary>
        public IActivity NewParent {
            // Index 1 exists only for the Move layout; other actions may throw here.
            get {
                return _children [1];
            }
        }

        /// <summary>
        /// Gets the array of child activities if defined.
        /// </summary>
        public IActivity[] Children {
            get {
                return _children;
            }
        }


        /// <summary>
        /// Gets the action that occurred.
        /// </summary>
        public ActivitiesAction Action {
            get {
                return _action;
            }
        }


        /// <summary>
        /// Gets the name of the property that changed (PropertyChange).
        /// </summary>
        public string Property {
            get {
                return _property;
            }
        }

        /// <summary>
        /// Gets the value (added, moved) or the new value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs.OldValue" />
        public object Value {
            // Settable so that handlers can replace the proposed value before the model applies
            // it.
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        /// <summary>
        /// Gets the old value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs.Value" />
        public object OldValue {
            get {
                return _oldValue;
            }
        }


        /// <summary>
        /// Gets the index where the activity was added or moved.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs.OldIndex" />
        /// <seealso cref="M:ILOG.Views.Gantt.Data.ActivitiesMoveParams.Position" />
        public int Index {
            get {
                return _index;
            }
        }

        /// <summary>
        /// Gets the old index (only valid for Move action).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ActivitiesChangeEventArgs.Index" />
        public int OldIndex {
            get {
                return _oldIndex;
            }
        }


        /// <summary>
        /// Gets/sets whether to cancel the event. For valid events (Add, PropertyChange), 
        /// modifying the event tries to cause the model to accept the modification. However,
        /// there is no guarantee that the model really will accept the event.
        /// </summary>
        /// <remarks>The event data indicate whether the modification may be accepted or not. 
        /// The data also support trying to cause model's involvement with the same restrictive modification. 
        /// (Model actions are also reported with event data.) 
        /// However, there is no guarantee that the involved model really will comply.</remarks>
        public bool Cancel {
            get {
                return _cancel;
            }
            set {
                _cancel = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the modification is only related to the 
        /// timing of the activity.
        /// </summary>
        public bool TimeEvent {
            get {
                return _timeEvent;
            }
            set {
                _timeEvent = value;
            }
        }

        /// <summary>
        /// Gets/sets Synthetic.
        /// </summary>
        public bool Synthetic {
            get {
                return _synthetic;
            }
            set {
                _synthetic = value;
            }
        }
    }


    /// <summary>
    /// Provides data for the ResourcesChange event.
    /// </summary>
    public class ResourcesChangeEventArgs
        : EventArgs
    {
        ResourcesAction _action;
        IResource _resource;
        int _index;
        int _oldIndex;
        /// <summary>
        /// Same layout as in the activity arguments: for Move it holds {old parent, new parent}.
        /// </summary>
        IResource[] _children;

        string _property;
        object _value;
        object _oldValue;

        bool _cancel;

        bool _synthetic;

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// </summary>
        /// <remarks>This provides the default constructor for the ResourcesChangeEventArgs.
        /// </remarks>
        public ResourcesChangeEventArgs () 
            : this(null) 
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// The action is set to Reset.
        /// </summary>
        /// <param name="resource">The resource that changed.</param>
        public ResourcesChangeEventArgs (
            IResource resource)
            : this(ResourcesAction.Reset, resource)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// </summary>
        /// <param name="action">The action that occurred.</param>
        /// <param name="resource">The resource that changed.</param>
        public ResourcesChangeEventArgs (
            ResourcesAction action, 
            IResource resource)
        {
            this._action = action;
            this._resource = resource;
        }

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// </summary>
        /// <param name="resource">The resource that changed.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="value">The new value of the property.</param>
        /// <param name="oldValue">The old value of the property.</param>
        public ResourcesChangeEventArgs (
            IResource resource, 
            string propertyName,
            object value,
            object oldValue)
        {
            _action = ResourcesAction.PropertyChange;
            this._resource = resource;
            this._children = null;
            this._property = propertyName;
            this._value = value;
            this._oldValue = oldValue;
        }

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// </summary>
        /// <param name="action">The action that occurred.</param>
        /// <param name="resource">The resource that was added or removed.</param>
        /// <param name="index">The index of the resource in the parent.</param>
        /// <param name="children">The resource's children.</param>
        public ResourcesChangeEventArgs (
            ResourcesAction action, 
            IResource resource,
            int index, 
            params IResource[] children)
        {
            this._action = action;
            this._resource = resource;
            // parent is children[0]
            this._index = index;
            // Stored as passed, without copying.
            this._children = children;
        }

        /// <summary>
        /// Initializes a new instance of the ResourcesChangeEventArgs class.
        /// </summary>
        /// <param name="resource">The moved resource.</param>
        /// <param name="oldParent">The old parent resource.</param>
        /// <param name="oldIndex">The old index.</param>
        /// <param name="newParent">The new parent resource.</param>
        /// <param name="index">The new index.</param>
        public ResourcesChangeEventArgs (
            IResource resource,
            IResource oldParent, 
            int oldIndex,
            IResource newParent,
            int index)
        {
            this._action = ResourcesAction.Move;
            this._resource = resource;
            this._index = index;
            this._oldIndex = oldIndex;
            this._children = new IResource[] { oldParent, newParent };
        }


        /// <summary>
        /// Gets a reference to the resource that changed.
        /// </summary>
        public IResource Resource {
            get {
                return _resource;
            }
        }

        /// <summary>
        /// Gets the old parent resource (Move).
        /// </summary>
        public IResource OldParent {
            // Meaningful only for Move; it can throw when the array is null.
            get {
                return _children [0];
            }
        }

        /// <summary>
        /// Gets the new parent resource (Move).
        /// </summary>
        public IResource NewParent {
            get {
                return _children [1];
            }
        }

        /// <summary>
        /// Gets the array of child resources if defined.
        /// </summary>
        public IResource[] Children {
            get {
                return _children;
            }
        }


        /// <summary>
        /// Gets the action that occurred.
        /// </summary>
        public ResourcesAction Action {
            get {
                return _action;
            }
        }


        /// <summary>
        /// Gets the name of the property that changed (PropertyChange).
        /// </summary>
        public string Property {
            get {
                return _property;
            }
        }


        /// <summary>
        /// Gets the value (added, moved) or the new value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ResourcesChangeEventArgs.OldValue" />
        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }


        /// <summary>
        /// Gets the old value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ResourcesChangeEventArgs.Value" />
        public object OldValue {
            get {
                return _oldValue;
            }
        }


        /// <summary>
        /// Gets the index where the resource was added or moved.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ResourcesChangeEventArgs.OldIndex" />
        /// <seealso cref="M:ILOG.Views.Gantt.Data.ResourcesMoveParams.Position" />
        public int Index {
            get {
                return _index;
            }
        }


        /// <summary>
        /// Gets the old index (only valid for Move action).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ResourcesChangeEventArgs.Index" />
        public int OldIndex {
            get {
                return _oldIndex;
            }
        }


        /// <summary>
        /// Gets/sets whether to cancel the event. For valid events (Add, PropertyChange), 
        /// modifying the event tries to cause the model to accept the modification. However,
        /// there is no guarantee that the model really will accept the event.
        /// </summary>
        /// <remarks>The event data indicate whether the modification may be accepted or not. 
        /// The data also support trying to cause model's involvement with the same restrictive modification. 
        /// (Model actions are also reported with event data.) 
        /// However, there is no guarantee that the involved model really will comply.</remarks>
        public bool Cancel {
            get {
                return _cancel;
            }
            set {
                _cancel = value;
            }
        }

        /// <summary>
        /// Gets/sets Synthetic.
        /// </summary>
        public bool Synthetic {
            get {
                return _synthetic;
            }
            set {
                _synthetic = value;
            }
        }
    }


    /// <summary>
    /// Provides data for the ConstraintsChange event.
    /// </summary>
    public class ConstraintsChangeEventArgs
        : EventArgs
    {
        /// <summary>
        /// Always wrapped in an array, even for a single constraint; it is null only with the
        /// default constructor.
        /// </summary>
        IConstraint[] _constraints;
        ConstraintsAction _action;

        string _property;
        object _value;
        object _oldValue;

        bool _cancel;

        bool _synthetic;

        /// <summary>
        /// Initializes a new instance of the ConstraintsChangeEventArgs class.
        /// </summary>
        /// <remarks>This provides the default constructor for the ConstraintsChangeEventArgs.
        /// </remarks>
        public ConstraintsChangeEventArgs ()
        {
            // The default constructor leaves the constraint array null, so Constraint returns null
            // and Constraints returns null.
            this._action = ConstraintsAction.Reset;
        }

        /// <summary>
        /// Initializes a new instance of the ConstraintsChangeEventArgs class.
        /// </summary>
        /// <param name="constraint">The constraint that changed.</param>
        /// <param name="action">The action that occurred.</param>
        public ConstraintsChangeEventArgs (
            IConstraint constraint, 
            ConstraintsAction action)
        {
            this._constraints = new IConstraint[] { constraint };
            this._action = action;
            this._property = null;
            this._value = null;
        }

        /// <summary>
        /// Initializes a new instance of the ConstraintsChangeEventArgs class.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="value">The new value of the property.</param>
        /// <param name="oldValue">The old value of the property.</param>
        public ConstraintsChangeEventArgs (
            IConstraint constraint, 
            string propertyName,
            object value,
            object oldValue)
        {
            this._constraints = new IConstraint[] { constraint };
            _action = ConstraintsAction.PropertyChange;
            this._property = propertyName;
            this._value = value;
            this._oldValue = oldValue;
        }

        /// <summary>
        /// Initializes a new instance of the ConstraintsChangeEventArgs class.
        /// </summary>
        /// <param name="constraints">The changed constraints.</param>
        /// <param name="action">The action that occurred.</param>
        public ConstraintsChangeEventArgs (
            IConstraint[] constraints,
            ConstraintsAction action)
        {
            this._constraints = constraints;
            this._action = action;
            this._property = null;
            this._value = null;
        }


        /// <summary>
        /// Gets the constraint affected by this event,
        /// or null if multiple constraints are affected.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ConstraintsChangeEventArgs.Constraints" />
        public IConstraint Constraint {
            get {
                // Returns the first element whenever one exists, including when several
                // constraints are affected.
                return _constraints == null || _constraints.Length == 0 ? null : _constraints [0];
            }
        }

        /// <summary>
        /// Gets the constraints affected by this event.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ConstraintsChangeEventArgs.Constraint" />
        public IConstraint[] Constraints {
            get {
                return _constraints;
            }
        }

        /// <summary>
        /// Gets the action that occurred.
        /// </summary>
        public ConstraintsAction Action {
            get {
                return _action;
            }
        }

        /// <summary>
        /// Gets the name of the property that changed (PropertyChange).
        /// </summary>
        public string Property {
            get {
                return _property;
            }
        }

        /// <summary>
        /// Gets the value (added, removed) or the new value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ConstraintsChangeEventArgs.OldValue" />
        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        /// <summary>
        /// Gets the old value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ConstraintsChangeEventArgs.Value" />
        public object OldValue {
            get {
                return _oldValue;
            }
        }


        /// <summary>
        /// Gets/sets whether to cancel the event. For valid events (Add, PropertyChange), 
        /// modifying the event tries to cause the model to accept the modification. However,
        /// there is no guarantee that the model really will accept the event.
        /// </summary>
        /// <remarks>The event data indicate whether the modification may be accepted or not. 
        /// The data also support trying to cause model's involvement with the same restrictive modification. 
        /// (Model actions are also reported with event data.) 
        /// However, there is no guarantee that the involved model really will comply.</remarks>
        public bool Cancel {
            get {
                return _cancel;
            }
            set {
                _cancel = value;
            }
        }

        /// <summary>
        /// Gets/sets Synthetic.
        /// </summary>
        public bool Synthetic {
            get {
                return _synthetic;
            }
            set {
                _synthetic = value;
            }
        }
    }


    /// <summary>
    /// Provides data for the ReservationsChange event.
    /// </summary>
    public class ReservationsChangeEventArgs
        : EventArgs
    {
        /// <summary>
        /// Same rules as the constraint arguments: single reservations are wrapped in an array, and
        /// the array is null after the default constructor.
        /// </summary>
        IReservation[] _reservations;
        ReservationsAction _action;

        string _property;
        object _value;
        object _oldValue;

        bool _cancel;

        bool _synthetic;

        /// <summary>
        /// Initializes a new instance of the ReservationsChangeEventArgs class.
        /// </summary>
        /// <remarks>This provides the default constructor for the ReservationsChangeEventArgs.
        /// </remarks>
        public ReservationsChangeEventArgs ()
        {
            _action = ReservationsAction.Reset;
        }

        /// <summary>
        /// Initializes a new instance of the ReservationsChangeEventArgs class.
        /// </summary>
        /// <param name="reservation">The reservation that changed.</param>
        /// <param name="action">The action that occurred.</param>
        public ReservationsChangeEventArgs (
            IReservation reservation, 
            ReservationsAction action)
        {
            this._reservations = new IReservation[] { reservation };
            this._action = action;
            this._property = null;
            this._value = null;
        }

        /// <summary>
        /// Initializes a new instance of the ReservationsChangeEventArgs class.
        /// </summary>
        /// <param name="reservation">The reservation.</param>
        /// <param name="propertyName">The name of the property that changed.</param>
        /// <param name="value">The new value of the property.</param>
        /// <param name="oldValue">The old value of the property.</param>
        public ReservationsChangeEventArgs (
            IReservation reservation, 
            string propertyName,
            object value,
            object oldValue)
        {
            _reservations = new IReservation[] { reservation };
            _action = ReservationsAction.PropertyChange;
            this._property = propertyName;
            this._value = value;
            this._oldValue = oldValue;
        }

        /// <summary>
        /// Initializes a new instance of the ReservationsChangeEventArgs class.
        /// </summary>
        /// <param name="reservations">The changed reservations.</param>
        /// <param name="action">The action that occurred.</param>
        public ReservationsChangeEventArgs (
            IReservation[] reservations,
            ReservationsAction action)
        {
            this._reservations = reservations;
            this._action = action;
            this._property = null;
            this._value = null;
        }


        /// <summary>
        /// Gets the reservation affected by this event,
        /// or null if multiple reservations are affected.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ReservationsChangeEventArgs.Reservations" />
        public IReservation Reservation {
            get {
                // Returns the first element when any exist; it is null only for a null or empty
                // array.
                return _reservations == null || _reservations.Length == 0 ? null : _reservations [0];
            }
        }

        /// <summary>
        /// Gets the reservations affected by this event.
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ReservationsChangeEventArgs.Reservation" />
        public IReservation[] Reservations {
            get {
                return _reservations;
            }
        }

        /// <summary>
        /// Gets the action that occurred.
        /// </summary>
        public ReservationsAction Action {
            get {
                return _action;
            }
        }

        /// <summary>
        /// Gets the name of the property that changed (PropertyChange).
        /// </summary>
        public string Property {
            get {
                return _property;
            }
        }

        /// <summary>
        /// Gets the value (added, removed) or the new value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ReservationsChangeEventArgs.OldValue" />
        public object Value {
            get {
                return _value;
            }
            set {
                _value = value;
            }
        }

        /// <summary>
        /// Gets the old value (PropertyChange).
        /// </summary>
        /// <seealso cref="P:ILOG.Views.Gantt.Data.ReservationsChangeEventArgs.Value" />
        public object OldValue {
            get {
                return _oldValue;
            }
        }


        /// <summary>
        /// Gets/sets whether to cancel the event. For valid events (Add, PropertyChange), 
        /// modifying the event tries to cause the model to accept the modification. However,
        /// there is no guarantee that the model really will accept the event.
        /// </summary>
        /// <remarks>The event data indicate whether the modification may be accepted or not. 
        /// The data also support trying to cause model's involvement with the same restrictive modification. 
        /// (Model actions are also reported with event data.) 
        /// However, there is no guarantee that the involved model really will comply.</remarks>
        public bool Cancel {
            get {
                return _cancel;
            }
            set {
                _cancel = value;
            }
        }

        /// <summary>
        /// Gets/sets Synthetic.
        /// </summary>
        public bool Synthetic {
            get {
                return _synthetic;
            }
            set {
                _synthetic = value;
            }
        }
    }
}

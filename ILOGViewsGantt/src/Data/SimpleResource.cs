/*
 * Models a resource that can have child resources, using the same cancellable change pattern as
 * reservations: a setter raises a changing event through the model, stores the possibly replaced
 * arg.Value via a hook, then raises a changed event, only after SetInModel(true). BaseResource
 * holds the model, parent, children and a read-only reservation list. SimpleResource stores ID,
 * name, info, max units and sparse custom values in fields. SchedulingResource adds a type and a
 * work calendar derived from one of the model's base calendars; the calendar follows name changes,
 * and calendar edits invalidate the model's schedule while the resource is in the model.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
	/// <summary>
	/// Subclasses supply storage through the abstract Get/Set pairs; this class handles validation,
	/// events and property-grid support.
	/// </summary>
	public abstract class BaseResource : IResource, INamedIndexerProvider, ICustomTypeDescriptor
	{
		BaseGanttModel _model;
		/// <summary>
		/// Null until SetParent is called.
		/// </summary>
		BaseResource _parent;
		BaseResourceCollection _resources;
		/// <summary>
		/// Exposed only as a read-only ICollection; GetReservations builds filtered collections of
		/// the same type.
		/// </summary>
		BaseReadOnlyReservationCollection _reservations;
		bool _isInModel;

		protected internal BaseResource(BaseGanttModel model)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model", "The model of a resource cannot be null !");
			}
			_model      = model;
			// The child collection is created with this resource as its owner.
			_resources = new BaseResourceCollection(this);
			_reservations = new BaseReadOnlyReservationCollection();
		}

		[GanttProperty(false /* not streamable */)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		[GanttProperty(false /* not streamable */)]
		public bool IsInModel
		{
			get { return _isInModel; }
		}

		public string ID
		{
			get { return GetID(); }
			// Unlike Name, ID has no null normalization, so null can be stored and raised in
			// events.
			set
			{
				string olderValue = GetID();
				if (olderValue == value)
					return;
				ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "ID", value, olderValue);
				OnResourceChanging(arg);
				if (arg.Cancel)
					return;
				SetID((string)arg.Value);
				OnResourceChanged(arg);
			}
		}

		[DefaultValue("")]
		public virtual string Name
		{
			get { return GetName(); }
			set
			{
				// Null becomes the empty string, matching the "" default, so clearing a name that
				// is already empty raises no events.
				if (value == null)
					value = string.Empty;
				string olderValue = GetName();
				if (olderValue == value)
					return;
				ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "Name", value, olderValue);
				OnResourceChanging(arg);
				if (arg.Cancel)
					return;
				SetName((string)arg.Value);
				OnResourceChanged(arg);
			}
		}

		[DefaultValue("")]
		public virtual string Info
		{
			get { return GetInfo(); }
			set
			{
				string olderValue = GetInfo();
				if (olderValue == value)
					return;
				ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "Info", value, olderValue);
				OnResourceChanging(arg);
				if (arg.Cancel)
					return;
				SetInfo((string)arg.Value);
				OnResourceChanged(arg);
			}
		}

		[DefaultValue(1f)]
		public virtual float MaxUnits
		{
			get { return GetMaxUnits(); }
			set
			{
				float olderValue = GetMaxUnits();
				if (olderValue == value)
					return;
				ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "MaxUnits", value, olderValue);
				OnResourceChanging(arg);
				if (arg.Cancel)
					return;
				// A changing handler may replace arg.Value; it must remain a float or the unboxing
				// cast throws.
				SetMaxUnits((float)arg.Value);
				OnResourceChanged(arg);
			}
		}

		public IResource Parent
		{
			get { return _parent; }
		}

		public IResourceCollection ChildResources
		{
			get { return _resources; }
		}

		public ICollection Reservations
		{
			get { return _reservations; }
		}

		/// <summary>
		/// Returns the reservations whose activity's TimeInterval overlaps the interval, in stored
		/// order; with no match the result is an empty collection, never null.
		/// </summary>
		public ICollection GetReservations(DateTimeInterval interval)
		{
			BaseReadOnlyReservationCollection list = new BaseReadOnlyReservationCollection();
			foreach (BaseReservation reservation in _reservations)
			{
				if (reservation.Activity.TimeInterval.Overlaps(interval))
				{
					list.OnReservationAdded(reservation);
				}
			}
			return list;
		}

		/// <summary>
		/// Nothing reaches the model until SetInModel(true); an override that skips the base call
		/// stops model notification.
		/// </summary>
		protected virtual void OnResourceChanging(ResourcesChangeEventArgs e)
		{
			if (IsInModel)
			{
				_model.OnResourcesChanging(e);
			}
		}

		protected virtual void OnResourceChanged(ResourcesChangeEventArgs e)
		{
			if (IsInModel)
			{
				_model.OnResourcesChanged(e);
			}
		}

		protected abstract void SetName(string name);
		protected abstract string GetName();

		protected abstract void SetID(string id);
		protected abstract string GetID();

		protected abstract void SetInfo(string info);
		protected abstract string GetInfo();

		protected abstract void SetMaxUnits(float maxUnits);
		protected abstract float GetMaxUnits();

		protected abstract object GetCustomProperty(string name);
		protected abstract void SetCustomProperty(string name, object value);

		/// <summary>
		/// Custom properties must be declared in the model's CustomResourceProperties; an
		/// undeclared name throws MissingMemberException for both get and set.
		/// </summary>
		public object this[string name]
		{
			get
			{
				PropertyDescriptor pd = _model.CustomResourceProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}
				return GetCustomProperty(name);
			}
			set
			{
				PropertyDescriptor pd = _model.CustomResourceProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}

				object olderValue = GetCustomProperty(name);
				// Equal means the same reference or Equals, so re-setting an equal boxed value
				// raises no events.
				if (olderValue == value || (olderValue != null && value != null && olderValue.Equals(value)))
				{
					return;
				}

				ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, name, value, olderValue);
				OnResourceChanging(arg);
				if (arg.Cancel)
					return;
				SetCustomProperty(name, arg.Value);
				OnResourceChanged(arg);
			}
		}

		/// <summary>
		/// noCustomTypeDesc is true so TypeDescriptor reflects on this object instead of calling
		/// back into this implementation.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true /* noCustomTypeDesc */);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true /* noCustomTypeDesc */);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true /* noCustomTypeDesc */);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true /* noCustomTypeDesc */);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true /* noCustomTypeDesc */);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true /* noCustomTypeDesc */);
		}

		object ICustomTypeDescriptor.GetEditor(Type type)
		{
			return TypeDescriptor.GetEditor(this, type, true /* noCustomTypeDesc */);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true /* noCustomTypeDesc */);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attrs)
		{
			return TypeDescriptor.GetEvents(this, attrs, true /* noCustomTypeDesc */);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null /* attrs */);
		}

		/// <summary>
		/// Properties come from the model, keyed by IResource and the runtime type, so
		/// model-declared custom resource properties appear in property grids.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attrs)
		{
			return ((IPropertyDescriptorProvider)_model).GetProperties(typeof(IResource), this.GetType(), attrs);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		internal void SetParent(BaseResource parent)
		{
			_parent = parent;
		}

		internal void SetInModel(bool value)
		{
			_isInModel = value;
		}

		public override string ToString()
		{
			// Shows the name when it is non-empty; otherwise falls back to the ID, which may
			// itself be null.
			string name = Name;
			if (name != null && name.Length != 0)
			{
				return Name;
			}
			else
			{
				return ID;
			}
		}
	}

	/// <summary>
	/// An simple implementation of an IResource.
	/// </summary>
	/// <see cref="IResource">IResource</see>
	public class SimpleResource : BaseResource
	{
		/// <summary>
		/// Starts null, unlike the other string fields, which start empty to match their
		/// DefaultValue attributes.
		/// </summary>
		string _id;
		string _name		= "";
		string _info		= "";
		float _maxUnits = 1;
		/// <summary>
		/// Created on first store and set back to null when emptied; names without an entry read as
		/// the model default.
		/// </summary>
		Hashtable _customProperties;

		/// <summary>
		/// Creates a simple resource.
		/// </summary>
		///	<param name="model">The model this resource belongs to.</param>
		protected internal SimpleResource(SimpleGanttModel model)
			: base(model)
		{
		}

		protected override void SetName(string name)
		{
			_name = name;
		}

		protected override string GetName()
		{
			return _name;
		}

		protected override void SetID(string id)
		{
			_id = id;
		}
		protected override string GetID()
		{
			return _id;
		}

		protected override void SetInfo(string info)
		{
			_info = info;
		}

		protected override string GetInfo()
		{
			return _info;
		}

		protected override void SetMaxUnits(float maxUnits)
		{
			_maxUnits = maxUnits;
		}

		protected override float GetMaxUnits()
		{
			return _maxUnits;
		}

		/// <summary>
		/// Same lookup order as for reservations: a stored value that still fits its descriptor,
		/// then a stored null, then the model default; stale values whose descriptor vanished or
		/// whose type changed are deleted while reading.
		/// </summary>
		protected override object GetCustomProperty(string name)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			if (_customProperties != null && _customProperties.ContainsKey(name))
			{
				object value = _customProperties[name];
				if (value != null)
				{
					PropertyDescriptor pd = model.CustomResourceProperties[name];
					if (pd == null || !(pd.PropertyType.IsInstanceOfType(value)))
					{
						_customProperties.Remove(name);
						if (_customProperties.Count == 0)
						{
							_customProperties = null;
						}
					}
					else
					{
						return value;
					}
				}
				else
				{
					return null;
				}
			}
			if (model == null)
			{
				return null;
			}
			return model.CustomResourceProperties.GetDefaultValue(name);
		}

		/// <summary>
		/// When the table exists, storing the model default deletes the entry instead, so the table
		/// holds only non-default values.
		/// </summary>
		protected override void SetCustomProperty(string name, object value)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			object defaultValue = model != null ? model.CustomResourceProperties.GetDefaultValue(name) : null;
			if (_customProperties != null)
			{
				if (value == defaultValue || (value != null && defaultValue != null && value.Equals(defaultValue)))
				{
					_customProperties.Remove(name);
					if (_customProperties.Count == 0)
					{
						_customProperties = null;
					}
					return;
				}
			}
			if (_customProperties == null)
			{
				_customProperties = new Hashtable();
			}
			_customProperties[name] = value;
		}
	}

	/// <summary>
	/// A Scheduling resource.
	/// </summary>
	public class SchedulingResource : SimpleResource
	{
		ResourceType _type;
		/// <summary>
		/// Null means the resource has no calendar of its own and BaseCalendar reports the model
		/// calendar; when set, it is a derived calendar whose Changed event this resource handles.
		/// </summary>
		WorkCalendar _calendar;

		/// <summary>
		/// Creates a scheduling resource.
		/// </summary>
		/// <param name="model">The scheduling project model this resource belongs to.</param>
		protected internal SchedulingResource(ProjectSchedulingModel model)
			: base(model)
		{
		}

		/// <summary>
		/// The scheduling project model this resource belongs to.
		/// </summary>
		[GanttProperty(false /* not streamable */, false /* Not observables */)]
		public new ProjectSchedulingModel GanttModel
		{
			get { return (ProjectSchedulingModel)base.GanttModel; }
		}

		/// <summary>
		/// The name of the resource.
		/// </summary>
		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// The calendar is given the same name passed in, so it stays named after the
				// resource.
				base.Name = value;
				if (_calendar != null)
				{
					_calendar.CalendarName = value;
				}
			}
		}

		/// <summary>
		/// The base calendar of the resource.
		/// </summary>
		[TypeConverter(typeof(BaseCalendarsTypeConverter))]
		[GanttProperty(true /* streamable */, false /* Not observables */)]
		public WorkCalendar BaseCalendar
		{
			get
			{
				if (_calendar != null)
				{
					return _calendar.BaseCalendar;
				}
				// Without its own calendar, the resource reports the model's calendar as its base
				// calendar.
				return GanttModel.Calendar;
			}
			set
			{
				// Only a base calendar already in the model's BaseCalendars list is accepted; null
				// also throws ArgumentException.
				if (value == null || !value.IsBaseCalendar)
				{
					throw new ArgumentException("calendar must be a base calendar");
				}
				if (!GanttModel.BaseCalendars.Contains(value))
				{
					throw new ArgumentException("calendar must in the list of base calendars of the model");
				}

				if (value != BaseCalendar)
				{
					ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "BaseCalendar", value, BaseCalendar);
					OnResourceChanging(arg);
					if (!arg.Cancel)
					{
						// On first assignment a derived calendar named after the resource is
						// created on top of the chosen base, and its Changed event is subscribed;
						// later assignments rebase that existing calendar.
						if (_calendar == null)
						{
							_calendar = new WorkCalendar(Name, value);
							_calendar.Changed += new EventHandler(CalendarChanged);
						}
						else
						{
							// This calendar keeps its Changed handler, so later edits to it
							// invalidate the schedule.
							_calendar.BaseCalendar = value;
						}
						OnResourceChanged(arg);
					}
				}
			}
		}

		/// <summary>
		/// The calendar of the resource. It must inherit from a base calendar present in the model.
		/// </summary>
		[GanttProperty(false /* Not streamable*/, false /* Not observables */)]
		public WorkCalendar Calendar
		{
			get { return _calendar; }
			set
			{
				// Null is allowed and removes the resource calendar. A non-null calendar must be
				// derived, not base, and its base must be in the model's BaseCalendars list.
				if (value != null && value.IsBaseCalendar)
				{
					throw new ArgumentException("calendar must not be a base calendar");
				}
				if (value != null && !GanttModel.BaseCalendars.Contains(value.BaseCalendar))
				{
					throw new ArgumentException("Calendar must inherit from a base calendar in the list of base calendars of the model");
				}

				if (value != _calendar)
				{
					ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "Calendar", value, _calendar);
					OnResourceChanging(arg);
					if (!arg.Cancel)
					{
						// The handler moves from the old calendar to the new one, so only the
						// current calendar can invalidate the schedule.
						if (_calendar != null)
						{
							_calendar.Changed -= new EventHandler(CalendarChanged);
						}
						_calendar = value;
						if (_calendar != null)
						{
							_calendar.Changed += new EventHandler(CalendarChanged);
						}
						OnResourceChanged(arg);
					}
				}
			}
		}

		/// <summary>
		/// Runs after any edit to the resource calendar: it throws from inside the calendar's
		/// Changed event if the calendar has become a base calendar or its base is no longer in the
		/// model. Otherwise it makes the model recompute its schedule, but only while the resource
		/// is in the model.
		/// </summary>
		void CalendarChanged(object sender, EventArgs e)
		{
			if (_calendar != null && _calendar.IsBaseCalendar)
			{
				throw new ArgumentException("calendar must not be a base calendar");
			}
			if (_calendar != null && !GanttModel.BaseCalendars.Contains(_calendar.BaseCalendar))
			{
				throw new ArgumentException("Calendar must inherit from a base calendar in the list of base calendars of the model");
			}

			if (IsInModel)
			{
				GanttModel.InvalidateSchedule();
			}
		}

		/// <summary>
		/// The type of this resource.
		/// </summary>
		/// <seealso cref="ResourceType"/>
		[GanttProperty(true /* streamable */, false /* Not observables */)]
		public ResourceType Type
		{
			get { return _type; }
			set
			{
				if (value != _type)
				{
					// Same pattern as the other setters, except value itself is stored, so a
					// changing handler can cancel the change but not substitute the type.
					ResourcesChangeEventArgs arg = new ResourcesChangeEventArgs(this, "Type", value, _type);
					OnResourceChanging(arg);
					if (!arg.Cancel)
					{
						_type = value;
						OnResourceChanged(arg);
					}
				}
			}
		}
	}
}

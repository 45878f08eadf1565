/*
 * Models one activity's use of one resource, with changes reported through the owning Gantt model.
 * BaseReservation checks that the activity and resource belong to the model it is given. Its
 * setters share one pattern: read the old value, raise a cancellable changing event, store
 * arg.Value through a hook, then raise a changed event. Events reach the model only after
 * SetInModel(true). SimpleReservation keeps units, info and a sparse table of custom values in
 * fields, and a nested converter maps resource names typed in property editors to resources.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
	/// <summary>
	/// Helper class for implementing reservations.
	/// </summary>
	/// <see cref="IReservation">IReservation</see>
	public abstract class BaseReservation : IReservation, INamedIndexerProvider, ICustomTypeDescriptor
	{
		/// <summary>
		/// Set once by the constructor and never null afterwards; used to route change events and
		/// to look up custom property descriptors and defaults.
		/// </summary>
		BaseGanttModel _model;
		BaseActivity _activity;
		BaseResource _resource;
		/// <summary>
		/// Stays false until SetInModel(true) is called; while it is false, values are still stored
		/// but the model receives no changing or changed events.
		/// </summary>
		bool _inModel;

		/// <summary>
		/// Create a new reservation.
		/// </summary>
		/// <param name="model">The model this reservation belongs to.</param>
		/// <param name="activity">The activity for which resource is used.</param>
		/// <param name="resource">The resource being reserved.</param>
		protected internal BaseReservation(BaseGanttModel model, BaseActivity activity, BaseResource resource)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model", "The model of a reservation cannot be null !");
			}
			if (activity == null)
			{
				throw new ArgumentNullException("activity", "The activity of the reservation cannot be null !");
			}
			if (resource == null)
			{
				throw new ArgumentNullException("resource", "The resource of the reservation cannot be null !");
			}
			// Both operands are cast to object, so this is a reference comparison that no
			// overloaded equality operator can affect; activity and resource must belong to this
			// very model instance.
			if ((object) activity.GanttModel != (object) model)
			{
				throw new ArgumentException("The activity of the reservation is not part of the model !", "fromActivity");
			}
			if ((object) resource.GanttModel != (object) model)
			{
				throw new ArgumentException("The resource of the reservation is not part of the model !", "toActivity");
			}
			this._model = model;
			this._activity = activity;
			this._resource = resource;
		}

		/// <summary>
		/// The model the reservation belongs to.
		/// </summary>
		[GanttProperty(false /* not streamable */)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		/// <summary>
		/// The On...Changing and On...Changed methods below check this flag before they forward
		/// anything to the model.
		/// </summary>
		[GanttProperty(false /* not streamable */)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// The activity that use the resource.
		/// </summary>
		public IActivity Activity
		{
			get { return _activity; }
		}

		/// <summary>
		/// The resource being used.
		/// </summary>
		[TypeConverter(typeof(ResourceConverter))]
		public virtual IResource Resource
		{
			get { return _resource; }
			set
			{
				// Null is rejected before any event is raised, so a reservation keeps a resource
				// for its whole life.
				if (value == null)
				{
					throw new ArgumentNullException("value", "The resource of a reservation cannot be null");
				}
				// Assigning the current resource again is a no-op and raises no events.
				if (_resource != value)
				{
					ReservationsChangeEventArgs arg = new ReservationsChangeEventArgs(this, "Resource", value, _resource);
					OnReservationChanging(arg);
					if (arg.Cancel)
						return;
					// The value stored is arg.Value rather than value, so a changing handler can
					// substitute another resource; that substitute must be a BaseResource or the
					// cast throws.
					_resource = (BaseResource)arg.Value;
					OnReservationChanged(arg);
				}
			}
		}

		[DefaultValue(1f)]
		public virtual float Units
		{
			get { return GetUnits(); }
			set
			{
				// Exact float equality: setting the same units again raises no events.
				float olderValue = GetUnits();
				if (olderValue == value)
					return;
				ReservationsChangeEventArgs arg = new ReservationsChangeEventArgs(this, "Units", value, olderValue);
				OnReservationChanging(arg);
				if (arg.Cancel)
					return;
				// As with Resource, a changing handler may replace arg.Value; it must stay a float
				// or the unboxing cast throws.
				SetUnits((float)arg.Value);
				OnReservationChanged(arg);
			}
		}

		/// <summary>
		/// Additional information about the reservation.
		/// </summary>
		[DefaultValue("")]
		public virtual string Info
		{
			get { return GetInfo(); }
			set
			{
				string olderValue = GetInfo();
				// Strings are compared by value, so assigning equal text raises no events.
				if (olderValue == value)
					return;
				ReservationsChangeEventArgs arg = new ReservationsChangeEventArgs(this, "Info", value, olderValue);
				OnReservationChanging(arg);
				if (arg.Cancel)
					return;
				SetInfo((string)arg.Value);
				OnReservationChanged(arg);
			}
		}

		/// <summary>
		/// An override that skips the base call stops the model from seeing reservation changes.
		/// </summary>
		protected virtual void OnReservationChanging(ReservationsChangeEventArgs e)
		{
			if (IsInModel)
				_model.OnReservationsChanging(e);
		}

		protected virtual void OnReservationChanged(ReservationsChangeEventArgs e)
		{
			if (IsInModel)
				_model.OnReservationsChanged(e);
		}

		/// <summary>
		/// Storage hooks behind Info, Units and the named indexer; the public members handle events
		/// and leave storage to these.
		/// </summary>
		protected abstract void SetInfo(string info);
		protected abstract string GetInfo();

		protected abstract void SetUnits(float units);
		protected abstract float GetUnits();

		protected abstract object GetCustomProperty(string name);
		protected abstract void SetCustomProperty(string name, object value);

		/// <summary>
		/// Custom properties must be declared in the model's CustomReservationProperties; an
		/// undeclared name throws MissingMemberException for both get and set.
		/// </summary>
		public object this[string name]
		{
			get
			{
				PropertyDescriptor pd = _model.CustomReservationProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}
				return GetCustomProperty(name);
			}
			set
			{
				PropertyDescriptor pd = _model.CustomReservationProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}

				object olderValue = GetCustomProperty(name);
				// Equal means the same reference or Equals; two separately boxed 5s count as
				// equal, so no events are raised.
				if (olderValue == value || (olderValue != null && value != null && olderValue.Equals(value)))
				{
					return;
				}

				ReservationsChangeEventArgs arg = new ReservationsChangeEventArgs(this, name, value, olderValue);
				OnReservationChanging(arg);
				if (arg.Cancel)
					return;
				// arg.Value is stored, so a changing handler can substitute the value.
				SetCustomProperty(name, arg.Value);
				OnReservationChanged(arg);
			}
		}

		/// <summary>
		/// Passing noCustomTypeDesc as true makes TypeDescriptor use reflection on this object
		/// instead of calling back into this ICustomTypeDescriptor implementation, which would
		/// recurse.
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
		/// The property list comes from the model, keyed by the IReservation interface and the
		/// runtime type, so model-declared custom reservation properties show in property grids;
		/// the model must implement IPropertyDescriptorProvider or the cast throws.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attrs)
		{
			return ((IPropertyDescriptorProvider)_model).GetProperties(typeof(IReservation), this.GetType(), attrs);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public override string ToString()
		{
			// Relies on the activity's and resource's ToString; for example, activity "Design" and
			// resource "Welder" give "Design / Welder".
			return _activity + " / " +  _resource;
		}

		internal void SetInModel(bool value)
		{
			_inModel = value;
		}

		/// <summary>
		/// Attached to the Resource property: it turns a typed name into a resource of the edited
		/// object's model and offers that model's resources as a closed drop-down list.
		/// </summary>
		private class ResourceConverter : TypeConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				if (value is string)
				{
					//
					// Parameterized with context information
					//
					if (context != null)
					{
						// The model is found from the object being edited, which may be a model,
						// reservation, activity, resource or constraint; any other object gives
						// null.
						IGanttModel model     = GetGanttModel(context.Instance);

						if (model != null)
						{
							// FindResource is tried first; if it returns null, every resource is
							// scanned for an exact Name match, so a resource is also found by its
							// displayed name. If both fail, null is returned rather than an
							// exception.
							IResource resource = model.FindResource((string)value);

							//
							// When it does not work try the slow way
							//
							if (resource == null)
							{
								foreach (IResource candidate in GanttModelUtil.GetResources(model))
								{
									if (candidate.Name == (string)value)
									{
										return candidate;
									}
								}
							}

							return resource;
						}
					}
					// With no context, or no model found from it, any string converts to null.
					return null;
				}

				return base.ConvertFrom(context, culture, value);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				return base.ConvertTo(context, culture, value, destinationType);
			}

			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				// Exclusive means only values from GetStandardValues can be chosen in the editor.
				return true;
			}

			private IGanttModel GetGanttModel(object instance)
			{
				if (instance is IGanttModel)
				{
					return (IGanttModel)instance;
				}
				if (instance is IReservation)
				{
					return ((IReservation)instance).GanttModel;
				}
				if (instance is IActivity)
				{
					return ((IActivity)instance).GanttModel;
				}
				if (instance is IResource)
				{
					return ((IResource)instance).GanttModel;
				}
				if (instance is IConstraint)
				{
					return ((IConstraint)instance).GanttModel;
				}

				return null;
			}

			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				// 2048 only presets the list capacity; more resources still fit. With no context
				// or model the drop-down list is empty.
				ArrayList list = new ArrayList(2048);
				if (context != null)
				{
					IGanttModel model = GetGanttModel(context.Instance);
					if (model != null)
					{
						list.AddRange(GanttModelUtil.GetResources(model));
					}
				}

				return new StandardValuesCollection(list);
			}
		}
	}


	/// <summary>
	/// An implementation of a reservation.
	/// </summary>
	/// <see cref="IReservation">IReservation</see>
	/// <seealso cref="SchedulingReservation">SchedulingReservation</seealso>
	public class SimpleReservation : BaseReservation
	{
		/// <summary>
		/// Initial values match the DefaultValue attributes on Info ("") and Units (1) in the base
		/// class.
		/// </summary>
		string _info = "";
		float _units = 1;
		/// <summary>
		/// Created on first store and set back to null when its last entry is removed; missing
		/// entries read as the model default.
		/// </summary>
		Hashtable _customProperties;

		/// <summary>
		/// Create a reservation.
		/// </summary>
		/// <param name="model">The scheduling project model this reservation belongs to.</param>
		/// <param name="activity">The activity using the resource.</param>
		/// <param name="resource">The resource being used.</param>
		/// <seealso cref="SimpleReservation">SimpleReservation</seealso>
		/// <seealso cref="SchedulingReservation">SchedulingReservation</seealso>
		protected internal SimpleReservation(SimpleGanttModel model, SimpleActivity activity, SimpleResource resource)
			: base(model, activity, resource)
		{
		}

		protected override void SetInfo(string info)
		{
			_info = info;
		}
		protected override string GetInfo()
		{
			return _info;
		}
		protected override void SetUnits(float units)
		{
			_units = units;
		}
		protected override float GetUnits()
		{
			return _units;
		}

		/// <summary>
		/// Lookup order: a stored non-null value whose type still fits the model's descriptor, then
		/// a stored null, then the model default. A stored value whose descriptor is gone or whose
		/// type no longer matches is deleted as a side effect; for example, an int 3 stored under a
		/// name later declared as string is removed and the string default is returned.
		/// </summary>
		protected override object GetCustomProperty(string name)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			if (_customProperties != null && _customProperties.ContainsKey(name))
			{
				object value = _customProperties[name];
				if (value != null)
				{
					PropertyDescriptor pd = model.CustomReservationProperties[name];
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
			return model.CustomReservationProperties.GetDefaultValue(name);
		}

		/// <summary>
		/// When the table exists, storing a value equal to the model default deletes the entry
		/// instead, so reads fall back to the default and the table stays sparse.
		/// </summary>
		protected override void SetCustomProperty(string name, object value)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			object defaultValue = model != null ? model.CustomReservationProperties.GetDefaultValue(name) : null;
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
	/// A scheduling reservation.
	/// </summary>
	public class SchedulingReservation : SimpleReservation
	{
		/// <summary>
		/// Create a scheduling reservation.
		/// </summary>
		/// <param name="model">The scheduling project model this reservation belongs to.</param>
		/// <param name="activity">The activity using a resource.</param>
		/// <param name="resource">The resource being used.</param>
		protected internal SchedulingReservation(ProjectSchedulingModel model, SchedulingActivity activity, SchedulingResource resource)
			: base(model, activity, resource)
		{
		}

		/// <summary>
		/// The scheduling project model this reservation belongs to.
		/// </summary>
		[GanttProperty(false /* not streamable */, false /* Not observables */)]
		public new ProjectSchedulingModel GanttModel
		{
			get { return (ProjectSchedulingModel)base.GanttModel; }
		}
	}
}

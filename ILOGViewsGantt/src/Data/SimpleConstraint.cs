using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
	/// <summary>
	/// Helper class for implementing constraints.
	/// </summary>
	/// <see cref="IConstraint">IConstraint</see>
	public abstract class BaseConstraint : IConstraint, INamedIndexerProvider, ICustomTypeDescriptor
	{
		BaseGanttModel _model;
		BaseActivity _fromActivity;
		BaseActivity _toActivity;
		bool _inModel;

		/// <summary>
		/// Create a new constraint.
		/// </summary>
		/// <param name="model">The model this constraint belongs to.</param>
		/// <param name="fromActivity">The source activity.</param>
		/// <param name="toActivity">The target activity.</param>
		protected internal BaseConstraint(BaseGanttModel model, BaseActivity fromActivity, BaseActivity toActivity)
		{
			if (model == null)
			{
				throw new ArgumentNullException("model", "The model of a constraint cannot be null !");
			}
			if (fromActivity == null)
			{
				throw new ArgumentNullException("fromActivity", "The source activity of the constraint cannot be null !");
			}
			if (toActivity == null)
			{
				throw new ArgumentNullException("toActivity", "The target activity of the constraint cannot be null !");
			}
			if ((object) fromActivity.GanttModel != (object) model)
			{
				throw new ArgumentException("The source activity of the constraint is not part of the model !", "fromActivity");
			}
			if ((object) toActivity.GanttModel != (object) model)
			{
				throw new ArgumentException("The target activity of the constraint is not part of the model !", "toActivity");
			}
			this._model = model;
			this._fromActivity = fromActivity;
			this._toActivity = toActivity;
		}

		/// <summary>
		/// The model the constraint belongs to.
		/// </summary>
		[GanttProperty(false /* not streamable */)]
		public IGanttModel GanttModel
		{
			get { return _model; }
		}

		[GanttProperty(false /* not streamable */)]
		public bool IsInModel
		{
			get { return _inModel; }
		}

		/// <summary>
		/// The source activity.
		/// </summary>
		public IActivity FromActivity
		{
			get { return _fromActivity; }
		}

		/// <summary>
		/// The target activity.
		/// </summary>
		public IActivity ToActivity
		{
			get { return _toActivity; }
		}

		/// <summary>
		/// The type of the dependency.
		/// </summary>
		public virtual ConstraintType Type
		{
			get { return GetConstraintType(); }
			set
			{
				ConstraintType olderValue = GetConstraintType();
				if (olderValue == value)
					return;
				ConstraintsChangeEventArgs arg = new ConstraintsChangeEventArgs(this, "Type", value, olderValue);
				OnConstraintChanging(arg);
				if (arg.Cancel)
					return;
				SetConstraintType((ConstraintType)arg.Value);
				OnConstraintChanged(arg);
			}
		}

		/// <summary>
		/// Additional information about the constraint.
		/// </summary>
		[DefaultValue("")]
		public virtual string Info
		{
			get { return GetInfo(); }
			set
			{
				string olderValue = GetInfo();
				if (olderValue == value)
					return;
				ConstraintsChangeEventArgs arg = new ConstraintsChangeEventArgs(this, "Info", value, olderValue);
				OnConstraintChanging(arg);
				if (arg.Cancel)
					return;
				SetInfo((string)arg.Value);
				OnConstraintChanged(arg);
			}
		}

		protected virtual void OnConstraintChanging(ConstraintsChangeEventArgs e)
		{
			// Before the constraint is in the model, changes apply silently and cannot be
			// cancelled.
			if (IsInModel)
				_model.OnConstraintsChanging(e);
		}

		protected virtual void OnConstraintChanged(ConstraintsChangeEventArgs e)
		{
			if (IsInModel)
				_model.OnConstraintsChanged(e);
		}

		protected abstract void SetConstraintType(ConstraintType type);
		protected abstract ConstraintType GetConstraintType();

		protected abstract void SetInfo(string info);
		protected abstract string GetInfo();

		protected abstract object GetCustomProperty(string name);
		protected abstract void SetCustomProperty(string name, object value);

		public object this[string name]
		{
			get
			{
				PropertyDescriptor pd = _model.CustomConstraintProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}
				return GetCustomProperty(name);
			}
			set
			{
				PropertyDescriptor pd = _model.CustomConstraintProperties[name];
				if (pd == null)
				{
					throw new MissingMemberException(GetType().Name, name);
				}

				object olderValue = GetCustomProperty(name);
				if (olderValue == value || (olderValue != null && value != null && olderValue.Equals(value)))
				{
					return;
				}

				ConstraintsChangeEventArgs arg = new ConstraintsChangeEventArgs(this, name, value, olderValue);
				OnConstraintChanging(arg);
				if (arg.Cancel)
					return;
				SetCustomProperty(name, arg.Value);
				OnConstraintChanged(arg);
			}
		}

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

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attrs)
		{
			// Property lists come from the model so custom constraint properties appear in the
			// property grid.
			return ((IPropertyDescriptorProvider)_model).GetProperties(typeof(IConstraint), this.GetType(), attrs);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public override string ToString()
		{
			return _fromActivity + " -> " + _toActivity;
		}

		internal void SetInModel(bool value)
		{
			_inModel = value;
		}
	}

	/// <summary>
	/// An implementation of a constraint.
	/// </summary>
	/// <see cref="IConstraint">IConstraint</see>
	/// <seealso cref="SchedulingConstraint">SchedulingConstraint</seealso>
	public class SimpleConstraint : BaseConstraint
	{
		ConstraintType _type;
		string _info = "";
		/// <summary>
		/// Created on first non-default value and set back to null once empty, as for reservations.
		/// </summary>
		Hashtable _customProperties;

		/// <summary>
		/// Create a constraint.
		/// </summary>
		/// <param name="model">The model this constraint belongs to.</param>
		/// <param name="fromActivity">The source activity.</param>
		/// <param name="toActivity">The target activity.</param>
		/// <param name="type">The type of the dependency.</param>
		protected internal SimpleConstraint(SimpleGanttModel model, SimpleActivity fromActivity, SimpleActivity toActivity, ConstraintType type)
			: base(model, fromActivity, toActivity)
		{
			_type = type;
		}

		protected override void SetConstraintType(ConstraintType type)
		{
			_type = type;
		}
		protected override ConstraintType GetConstraintType()
		{
			return _type;
		}
		protected override void SetInfo(string info)
		{
			_info = info;
		}
		protected override string GetInfo()
		{
			return _info;
		}

		protected override object GetCustomProperty(string name)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			if (_customProperties != null && _customProperties.ContainsKey(name))
			{
				object value = _customProperties[name];
				if (value == null)
				{
					return null;
				}
				PropertyDescriptor pd = model.CustomConstraintProperties[name];
				// Values whose property was unregistered or whose type no longer matches are
				// dropped and the default is returned.
				if (pd != null && pd.PropertyType.IsInstanceOfType(value))
				{
					return value;
				}
				_customProperties.Remove(name);
				if (_customProperties.Count == 0)
				{
					_customProperties = null;
				}
			}
			return model.CustomConstraintProperties.GetDefaultValue(name);
		}

		protected override void SetCustomProperty(string name, object value)
		{
			BaseGanttModel model = (BaseGanttModel)GanttModel;
			object defaultValue = model.CustomConstraintProperties.GetDefaultValue(name);
			// Storing the default removes the entry so the constraint keeps following the
			// model's default.
			if (value == defaultValue || (value != null && defaultValue != null && value.Equals(defaultValue)))
			{
				if (_customProperties != null)
				{
					_customProperties.Remove(name);
					if (_customProperties.Count == 0)
					{
						_customProperties = null;
					}
				}
				return;
			}
			if (_customProperties == null)
			{
				_customProperties = new Hashtable();
			}
			_customProperties[name] = value;
		}
	}
}

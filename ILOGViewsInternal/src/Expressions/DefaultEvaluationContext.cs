/*
 * Resolves variable names, conversions and format providers while expressions are evaluated. Names
 * that start with '$' are looked up, without the '$', in a table of global variables. Other names
 * are read as properties of Instance through TypeDescriptor, and "this" in any letter case returns
 * Instance itself. ConvertTo turns an operand into a requested type. For strings produced from a
 * variable node it first tries that property's own TypeConverter. The class also acts as its own
 * ITypeDescriptorContext, with no container, no services and no property descriptor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Permissions;

using ILOG.Views.Internal.Drawing;

namespace ILOG.Views.Internal.Expressions
{
	internal class DefaultEvaluationContext : IEvaluationContext,
		ITypeDescriptorContext, IServiceProvider
	{
		//
		// Constructors
		//

		public DefaultEvaluationContext ()
		{
		}
		
		//
		// Public methods
		//

		public void AddGlobalVariable (string variable,
			                           object value)
		{
			// The indexer adds or replaces, so adding a name that already exists overwrites its
			// value instead of throwing.
			_variables [variable] = value;
		}
		
		public void RemoveGlobalVariable (string variable)
		{
			// Removing a name that is not in the table does nothing.
			_variables.Remove (variable);
		}

		public string[] GetGlobalVariables ()
		{
			// The array is a snapshot of the names. Its order follows Hashtable enumeration, not
			// the order in which names were added.
			string[] array = new string [_variables.Count];
			_variables.Keys.CopyTo (array, 0);
			return array;
		}
		
		//
		// Public properties
		//
		
		public IFormatProvider FormatInfo
		{
			get
			{
				return _formatInfo;
			}
			set
			{
				_formatInfo = value;
			}
		}
		
		public virtual IFormatProvider GetFormatProvider (object value)
		{
			// The value is ignored here, so every value gets the same provider. That provider is
			// null until FormatInfo is set. Subclasses can override this to pick a provider per
			// value.
			return _formatInfo;
		}
		
		public virtual bool GetGlobalVariableValue (string variable,
			                                        out object value)
		{
			// Contains separates a missing name from a name stored with a null value. Both leave
			// value null, but only the stored one returns true.
			if (!_variables.Contains (variable)) {
				value = null;
				return false;
			}
			value = _variables [variable];
			return true;
		}

		public virtual bool GetVariableValue (string var,
			                                  out object value)
		{
			// Example: "$count" reads the global "count", while "Width" or the empty string goes
			// to GetPropertyValue.
			if (var.Length == 0 || var [0] != '$')
				return GetPropertyValue (var, out value);
			return GetGlobalVariableValue (var.Substring (1), out value);
		}
		
		// ILOG: want to retrieve the public members (properties, fields) of an object
		[SuppressMessage("Microsoft.Security", "CA2124:WrapVulnerableFinallyClausesInOuterTry",
			Justification = "ILOG: no, the method do not throw exceptions")]
		[ReflectionPermission(SecurityAction.Assert)]
		public virtual bool GetPropertyValue (string property,
			                                  out object value)
		{
			// Instance is this by default, so unless a subclass overrides it, the properties read
			// are the context's own.
			object self = Instance;
			// The name is compared in invariant upper case, so "this", "This" and "THIS" all
			// return the instance.
			if (property.ToUpperInvariant() == "THIS") {
				value = self;
				return true;
			}
			PropertyDescriptorCollection props =
				TypeDescriptor.GetProperties (self);
			// A name that the object does not expose as a property gives null, and the method
			// reports false.
			PropertyDescriptor pd = props [property];
			if (pd == null) {
				value = null;
				return false;
			}
			value = pd.GetValue (self);
			return true;
		}
		
		public virtual bool GetFunctionValue (string function,
			                                  object [] args,
			                                  out object value)
		{
			// No functions are known by default. A subclass must override this to supply any.
			value = null;
			return false;
		}

		public virtual string ConvertPropertyValueToString (string property,
			                                                object value,
			                                                IFormatProvider formatProvider)
		{
			PropertyDescriptorCollection props =
				TypeDescriptor.GetProperties (Instance);
			PropertyDescriptor pd = props [property];
			if (pd != null) {
				CultureInfo culture = formatProvider as CultureInfo;
				TypeConverter converter = pd.Converter;
				// The type's default converter is fetched so it can be told apart from a converter
				// attached to the property itself.
				TypeConverter tc = TypeDescriptor.GetConverter (pd.PropertyType);
				// Only a property-specific converter that can produce strings is used. Plain
				// properties return null, which sends ConvertTo to its string.Format path.
				if (converter != null &&
					converter != tc &&
					converter.CanConvertTo (this,
					                        typeof(string))) {
					// The culture overload is used only when the provider is a CultureInfo. Any
					// other kind of provider is dropped here.
					if (culture == null)
						return converter.ConvertToString (this,
							                              value);
					return converter.ConvertToString (this,
						                              culture,
						                              value);
				}
			}
			return null;
		}
		
		[SuppressMessage("Microsoft.Reliability", "CA2006:UseSafeHandleToEncapsulateNativeResources",
			Justification = "ILOG: no need for that")]
		public virtual object ConvertTo (object value,
			                             Type type,
			                             IEvaluationNode node)
		{
			// FormatException and InvalidCastException are swallowed and turn into a null result.
			// Any other exception from the conversion reaches the caller.
			try {
				IFormatProvider formatProvider = GetFormatProvider (value);
				if (type == typeof (string)) {
					if (value is string)
						return value;
					// Only a variable node has a property name whose converter can format the
					// value. For example, a node named "Color" holding a value is formatted by the
					// Color property's converter if it has one.
					if (node is VariableNode) {
						VariableNode varExp =
							(VariableNode)node;
						string vrl = ConvertPropertyValueToString (
							varExp.Name,
							value,
							formatProvider);
						if (vrl != null)
							return vrl;
					}
					// Any other value is formatted with "{0}" and the context's provider. A null
					// value becomes the empty string.
					return string.Format (formatProvider, "{0}", value);
				}
				// Non-string targets go through Convert.ChangeType. For example, the string "12"
				// with target int yields 12, and "abc" yields null through the caught
				// FormatException.
				return Convert.ChangeType (value,
					type,
					formatProvider);
			} catch (FormatException) {
			} catch (InvalidCastException) {
			}
			return null;
		}

		// ITypeDescriptorContext interface
		//

		public void OnComponentChanged ()
		{
		}

		public IContainer Container
		{
			get
			{
				return null;
			}
		}

		public bool OnComponentChanging ()
		{
			return false;
		}

		public virtual object Instance
		{
			get
			{
				return this;
			}
		}
		
		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Converters that ask this context for a service always receive null.
		/// </summary>
		public object GetService (Type serviceType)
		{
			return null;
		}
		
		//
		// Data members
		//

		private IFormatProvider _formatInfo;
		/// <summary>
		/// Maps global variable names, without their '$', to values. Keys are compared by string
		/// equality, so letter case matters.
		/// </summary>
		private Hashtable _variables = new Hashtable ();
	}
}

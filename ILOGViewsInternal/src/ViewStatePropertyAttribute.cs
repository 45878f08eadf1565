/*
 * Persists component properties into a view state dictionary keyed by property name and restores
 * them from it. The attribute marks a property and may name a TypeConverter and a target type,
 * which turn values into a storable form and back. SaveViewState writes values,
 * GetViewStateProperties lists the marked properties, and LoadViewState reads values back.
 * Properties with Content visibility are handled as nested objects: without a converter they are
 * saved as a nested Hashtable of their own properties and restored recursively into the existing
 * object.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace ILOG.Views.Internal 
{
  /// <summary>
  /// Equality compares both names, while Match accepts any instance of this attribute.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  [AttributeUsage(AttributeTargets.Property)]
  internal sealed class ViewStatePropertyAttribute : Attribute
  {
    /// <summary>
    /// Context handed to converters. It exposes only the component and the property, with no
    /// container or services, and it reports that component changes may not proceed.
    /// </summary>
    internal class ViewStateDescriptorContext : ITypeDescriptorContext, IServiceProvider
    {
      object _instance;
      PropertyDescriptor _pd;
      
      public ViewStateDescriptorContext(object instance, PropertyDescriptor pd)
      {
	_instance = instance;
	_pd = pd;
      }
      
      public IContainer Container
      {
	get { return null; }
      }
      
      public object Instance
      {
	get { return _instance; }
      }
    
      public PropertyDescriptor PropertyDescriptor
      {
	get { return _pd; }
      }
    
      public void OnComponentChanged() { }
      
      public bool OnComponentChanging()
      {
	return false;
      }
      
      public object GetService(Type type)
      {
	return null;
      }
    }

    /// <summary>
    /// An empty converter name means no conversion is done for the property.
    /// </summary>
    string _converterTypeName;
    string _typeName;

    /// <summary>
    /// Empty names give a marker with no converter, as used by the Attrs filter.
    /// </summary>
    public ViewStatePropertyAttribute()
    {
      _converterTypeName = "";
      _typeName = "";
    }
    public ViewStatePropertyAttribute(string converterTypeName, string typeName)
    {
      // String names are kept as given, just as Type overloads keep the
      // exact assembly-qualified name.
      _converterTypeName = converterTypeName;
      _typeName = typeName;
    }
    public ViewStatePropertyAttribute(Type converterType, Type type)
    {
      _converterTypeName = converterType.AssemblyQualifiedName;
      _typeName = type.AssemblyQualifiedName;
    }
    public ViewStatePropertyAttribute(string converterTypeName, Type type)
    {
      _converterTypeName = converterTypeName;
      _typeName = type.AssemblyQualifiedName;
    }

    public override bool Equals(object obj)
    {
      ViewStatePropertyAttribute attr = obj as ViewStatePropertyAttribute;
      if (attr == null)
	return false;
      else
	return attr.ConverterTypeName == this.ConverterTypeName
	  && attr.TypeName == this.TypeName;
    }
    
    public override int GetHashCode()
    {
      return this.ConverterTypeName.GetHashCode() % this.TypeName.GetHashCode();
    }
    
    /// <summary>
    /// Match ignores the names, so filtering properties with any instance of this attribute selects
    /// every property that carries it, whatever converter that property names.
    /// </summary>
    public override Boolean Match(Object obj)
    {
      ViewStatePropertyAttribute attr = obj as ViewStatePropertyAttribute;
      if (attr == null)
	return false;
      else
	return true;
    }

    public string ConverterTypeName
    {
      get { return _converterTypeName; }
    }
    public string TypeName
    {
      get { return _typeName; }
    }

    /// <summary>
    /// Resolves the converter name with Type.GetType and invokes its public parameterless
    /// constructor. Returns null if the type cannot be loaded or has no such constructor, which
    /// callers turn into a TypeLoadException for Content properties.
    /// </summary>
    private TypeConverter CreateTypeConverter()
    {
      Type t = Type.GetType(this.ConverterTypeName);
      if (t != null) {
	ConstructorInfo ci = t.GetConstructor(Type.EmptyTypes);
	if (ci != null)
	  return (TypeConverter)ci.Invoke(null);
      }
      return null;
    }

    /// <summary>
    /// Writes each eligible property's value under its name. It removes the entry when
    /// ShouldSerializeValue is false or the value ends up null, so the dictionary mirrors only
    /// non-default state.
    /// </summary>
    public static void SaveViewState(object component, IDictionary viewState, ICollection pds)
    {
      foreach (PropertyDescriptor pd in pds) {
	DesignerSerializationVisibilityAttribute serAttr 
	  = (DesignerSerializationVisibilityAttribute)pd.Attributes[typeof(DesignerSerializationVisibilityAttribute)];
	// Skips Hidden properties, and read-only properties unless they are Content; a read-only
	// collection marked Content is still saved.
	if (!((serAttr == null
	       || serAttr.Visibility != DesignerSerializationVisibility.Hidden)
	      && (!pd.IsReadOnly
		  || serAttr != null
		  && serAttr.Visibility == DesignerSerializationVisibility.Content)))
	  continue;
	if (pd.ShouldSerializeValue(component)) {
	  object val = pd.GetValue(component);
	  ViewStatePropertyAttribute vcpattr 
	    = pd.Attributes[typeof(ViewStatePropertyAttribute)] as ViewStatePropertyAttribute;
	  if (serAttr != null
	      && serAttr.Visibility == DesignerSerializationVisibility.Content) {
	    // For Content properties a named converter must work: a converter that cannot be created,
	    // or an unsupported target type, throws instead of saving the raw value.
	    if (vcpattr != null && vcpattr.ConverterTypeName.Length != 0) {
	      TypeConverter converter = vcpattr.CreateTypeConverter();
	      if (converter != null) {
		ITypeDescriptorContext context = new ViewStateDescriptorContext(component, pd);
		Type type = Type.GetType(vcpattr.TypeName);
		if (converter.CanConvertTo(context, type))
		  val = converter.ConvertTo(context, 
					    CultureInfo.InvariantCulture, 
					    val,
					    type);
		else
		  throw new InvalidOperationException("Cannot convert a " + val.GetType().Name + " to a " + type.Name + "" );
	      }
	      else
		throw new TypeLoadException("Cannot create TypeConverter : " + vcpattr.ConverterTypeName); 
	    }
	    else {
	      // Only persist non-default properties.
	      Hashtable table = new Hashtable();
	      SaveViewState(val, 
			    table,
			    TypeDescriptor.GetProperties(val));
	      // An empty nested table becomes null, so the key is removed.
	      val = (table.Count > 0) ? table : null;
	    }
	  }
	  else {
	    // For other properties conversion is optional, and the raw value is stored when the
	    // converter cannot be used.
	    if (vcpattr != null && vcpattr.ConverterTypeName.Length != 0) {
	      TypeConverter converter = vcpattr.CreateTypeConverter();
	      if (converter != null) {
		ITypeDescriptorContext context = new ViewStateDescriptorContext(component, pd);
		Type type = Type.GetType(vcpattr.TypeName);
		if (converter.CanConvertTo(context, type))
		  val = converter.ConvertTo(context, 
					    CultureInfo.InvariantCulture, 
					    val,
					    type);
	      }
	    }
	  }

	  if (val != null)
	    viewState[pd.Name] = val;
	  else
	    viewState.Remove(pd.Name);
	}
	else {
	  viewState.Remove(pd.Name);
	}
      }
    }
    
    /// <summary>
    /// Filter used with GetProperties; because of Match, it selects every property that carries the
    /// attribute.
    /// </summary>
    private static Attribute[] Attrs = new Attribute[] {
      new ViewStatePropertyAttribute()
    };
    
    /// <summary>
    /// Maps each property name to its descriptor for the component's properties that carry the
    /// attribute.
    /// </summary>
    public static IDictionary GetViewStateProperties(object component)
    {
      PropertyDescriptorCollection pds
	= TypeDescriptor.GetProperties(component,
				       Attrs);
      
      Hashtable table = new Hashtable(pds.Count);
      foreach (PropertyDescriptor pd in pds)
	table[pd.Name] = pd;
      return table;
    }

    /// <summary>
    /// Restores only values that are present and non-null in viewState, processing properties in
    /// the name order given by Sort. The nested call passes null attributes, so all properties of a
    /// Content object are considered, not only marked ones.
    /// </summary>
    private static void LoadViewState(object component, IDictionary viewState, Attribute[] attrs)
    {
      PropertyDescriptorCollection pds
	= TypeDescriptor.GetProperties(component, attrs).Sort();

      foreach (PropertyDescriptor pd in pds) {
	object val = viewState[pd.Name];
	if (val != null) {
	  DesignerSerializationVisibilityAttribute serAttr 
	    = (DesignerSerializationVisibilityAttribute)pd.Attributes[typeof(DesignerSerializationVisibilityAttribute)];
	  if (!((serAttr == null
		 || serAttr.Visibility != DesignerSerializationVisibility.Hidden)
		&& (!pd.IsReadOnly
		    || serAttr != null
		    && serAttr.Visibility == DesignerSerializationVisibility.Content)))
	    continue;

	  ViewStatePropertyAttribute vcpattr 
	    = pd.Attributes[typeof(ViewStatePropertyAttribute)] as ViewStatePropertyAttribute;

	  if (serAttr != null
	      && serAttr.Visibility == DesignerSerializationVisibility.Content) {
	    if (vcpattr != null && vcpattr.ConverterTypeName.Length != 0) {
	      TypeConverter converter = vcpattr.CreateTypeConverter();
	      if (converter != null) {
		ITypeDescriptorContext context = new ViewStateDescriptorContext(component, pd);
		Type type = Type.GetType(vcpattr.TypeName);
		if (converter.CanConvertFrom(context, type))
		  val = converter.ConvertFrom(context, CultureInfo.InvariantCulture, val);
		else
		  throw new InvalidOperationException("Cannot convert a " + val.GetType().Name + " to a " + type.Name + "" );
		// The converted value must be exactly the property type, not a subtype, or an
		// InvalidCastException is thrown.
		if (val != null) {
		  if (val.GetType() != pd.PropertyType)
		    throw new InvalidCastException("Bad type (" + val.GetType() + ") for property " + pd.Name);
		  if (!pd.IsReadOnly)
		    pd.SetValue(component, val);
		  else {
		    // A read-only Content property cannot be replaced, so its existing object is updated
		    // in place. A list is cleared and refilled with the converted list's items; otherwise
		    // each writable property is copied from the converted value.
		    object o = pd.GetValue(component);
		    // Handle the case where the owned object is an IList.
		    if (o is IList) {
		      IList ilist = o as IList;
		      IList otherlist = val as IList;
		      ilist.Clear();

		      foreach (object p in otherlist)
			ilist.Add(p);
		    }
		    else {
		      foreach (PropertyDescriptor opd in TypeDescriptor.GetProperties(o).Sort()) {
			if (opd.IsReadOnly)
			  continue;
			opd.SetValue(o, opd.GetValue(val));
		      }
		    }
		  }
		}
	      }
	      else
		throw new TypeLoadException("Cannot create TypeConverter : " + vcpattr.ConverterTypeName); 
	    }
	    else {
	      // Without a converter the stored value is the nested Hashtable written by SaveViewState,
	      // and it is loaded into the object the property currently holds.
	      Hashtable table = val as Hashtable;
	      LoadViewState(pd.GetValue(component), 
			    table,
			    null);
	    }
	  }
	  else {
	    if (vcpattr != null && vcpattr.ConverterTypeName.Length != 0) {
	      TypeConverter converter = vcpattr.CreateTypeConverter();
	      if (converter != null) {
		ITypeDescriptorContext context = new ViewStateDescriptorContext(component, pd);
		Type type = Type.GetType(vcpattr.TypeName);
		if (converter.CanConvertFrom(context, type))
		  val = converter.ConvertFrom(context, CultureInfo.InvariantCulture, val);
	      }
	    }
	    // Values the setter rejects are skipped silently, leaving the property unchanged.
	    if (val != null) {
	      try {
		pd.SetValue(component, val);
	      }
	      catch (Exception) {
		// Do not set value if cannot be done.
	      }
	    }
	  }
	}
      }
    }
      
    /// <summary>
    /// Entry point that limits the top level to properties carrying the attribute.
    /// </summary>
    public static void LoadViewState(object component, IDictionary viewState)
    {
      LoadViewState(component, viewState, Attrs);
    }
  }
}

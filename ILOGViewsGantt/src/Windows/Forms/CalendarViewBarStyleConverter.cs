/*
 * Lets the designer turn a bar style into an InstanceDescriptor, so generated code creates it with
 * a parameterless constructor; any other target type is left to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace ILOG.Views.Gantt.Windows.Forms
{
  internal class CalendarViewBarStyleConverter : TypeConverter
  {
    /// <summary>
    /// Creates a new converter.
    /// </summary>
    public CalendarViewBarStyleConverter()
      : base()
    {
    }

	public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destType)
	{
		if (destType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
			return true;

		return base.CanConvertTo(context, destType);
	}

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
	{
		if(destType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) 
		{
			// Uses the runtime type of the value, so a subclass is built with its own empty
			// constructor.
			ConstructorInfo ctor = value.GetType().GetConstructor(new Type[0]);
			// Passing false marks the description incomplete, so the serializer still writes the
			// property settings after construction.
			return new InstanceDescriptor(ctor,null,false);
		}
		
		return base.ConvertTo(context,culture,value,destType);
	}
  }

}

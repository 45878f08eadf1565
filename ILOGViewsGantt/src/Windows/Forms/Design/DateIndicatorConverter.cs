using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <summary>
  /// Type converter to serialize a DateIndicator: like the time grids, an indicator is recreated
  /// through the constructor without parameters of its own type, then its changed properties are
  /// set.
  /// </summary>
  class DateIndicatorConverter : TypeConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
    {
      if (destType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
    {
      if (destType == typeof(InstanceDescriptor))
        return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
      return base.ConvertTo(context, culture, value, destType);
    }
  }
}

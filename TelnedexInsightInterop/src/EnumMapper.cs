using System;

namespace Telnedex.Insight.Interop
{
    internal static class EnumMapper<TEnumType>
    {
        // Gets the enum value corresponding with the input string.
        // If value[0] is a digit, prefix it with "_" to make a legal
        // enum name before doing the mapping
        internal static TEnumType FromString (String value)
        {
            String enumValStr;

            if (Char.IsDigit(value[0]))
            {
                enumValStr = "_" + value;
            }
            else
            {
                enumValStr = value;
            }

            return (TEnumType) Enum.Parse (typeof (TEnumType), enumValStr, true);
        }
    }
}

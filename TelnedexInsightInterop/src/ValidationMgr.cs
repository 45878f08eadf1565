using System;
using System.Reflection;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Marks a float parameter with the range its values must lie in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class FloatParameterValidatorAttribute : Attribute
    {
        public NumericRange Range { get; private set; }

        public FloatParameterValidatorAttribute(float min, bool minInclusive, float max, bool maxInclusive)
        {
            this.Range = new NumericRange(min, minInclusive, max, maxInclusive);
        }
    }

    /// <summary>
    /// Marks a float property with the range its values must lie in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class FloatPropertyValidatorAttribute : Attribute
    {
        public NumericRange Range { get; private set; }

        public FloatPropertyValidatorAttribute(float min, bool minInclusive, float max, bool maxInclusive)
        {
            this.Range = new NumericRange(min, minInclusive, max, maxInclusive);
        }
    }

    /// <summary>
    /// Checks a value against the validator attribute of the parameter or property it is meant
    /// for, and throws ArgumentOutOfRangeException when it lies outside the range.
    /// </summary>
    internal static class ValidationMgr
    {
        internal static void ValidateParam(object owner, string methodName, string paramName, float value)
        {
            MethodInfo method = owner.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            foreach (ParameterInfo param in method.GetParameters())
            {
                if (param.Name != paramName)
                    continue;
                var validator = (FloatParameterValidatorAttribute)Attribute.GetCustomAttribute(param, typeof(FloatParameterValidatorAttribute));
                if (validator != null && !value.InRange(validator.Range))
                    throw new ArgumentOutOfRangeException(paramName, value, string.Format("{0}: value out of range.", methodName));
            }
        }

        internal static void ValidateProp(object owner, string propName, float value)
        {
            PropertyInfo prop = owner.GetType().GetProperty(propName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            var validator = (FloatPropertyValidatorAttribute)Attribute.GetCustomAttribute(prop, typeof(FloatPropertyValidatorAttribute));
            if (validator != null && !value.InRange(validator.Range))
                throw new ArgumentOutOfRangeException(propName, value, string.Format("{0}: value out of range.", propName));
        }
    }
}

namespace ILOG.Views.Internal.Expressions
{
  using System;

  /// <summary>
  /// Represents an evaluation context for parsed expressions.
  /// The context provides means to obtain variable and function values, and means to
  /// convert objects for typed expressions.
  /// </summary>
  public interface IEvaluationContext
  {
    /// <summary>
    /// Returns a format provider to use when converting objects to and from strings.
    /// </summary>
    /// <param name="value">The object to convert.</param>
    /// <returns>A format provider.</returns>
    IFormatProvider GetFormatProvider(object value);

    /// <summary>
    /// Returns the value of a variable.
    /// </summary>
    /// <param name="variable">The name of the variable.</param>
    /// <param name="value">The variable value.</param>
    /// <returns><see langword="true"/> if the variable was bound,
    /// <see langword="false"/> otherwise.</returns>
    bool GetVariableValue(string variable, out object value);

    /// <summary>
    /// Converts a value to a given type.
    /// </summary>
    /// <param name="value">The object to be converted.</param>
    /// <param name="type">The type to which to convert the value.</param>
    /// <param name="node">The node corresponding to the value.</param>
    /// <returns>The converted value.</returns>
    object  ConvertTo(object value, Type type, IEvaluationNode node);

    /// <summary>
    /// Returns the value associated with a function.
    /// </summary>
    /// <param name="function">The name of the function.</param>
    /// <param name="args">The function-call arguments.</param>
    /// <param name="value">The function value.</param>
    /// <returns><see langword="true"/> if the function was bound,
    /// <see langword="false"/> otherwise.</returns>
    bool GetFunctionValue(string function, object[] args, out object value);
  }
}

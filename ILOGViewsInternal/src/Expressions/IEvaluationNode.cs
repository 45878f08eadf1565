namespace ILOG.Views.Internal.Expressions
{
  using System;

  /// <summary>
  /// Represents a node for expression evaluation.
  /// </summary>
  public interface IEvaluationNode
  {
    /// <summary>
    /// Returns the type of a node for future evaluation.
    /// </summary>
    Type NodeType { get; }

    /// <summary>
    /// Evaluates this node in a given context.
    /// </summary>
    /// <param name="context">The evaluation context.</param>
    /// <param name="resultNode">The resulting node.</param>
    /// <returns>The evaluated value.</returns>
    object Eval(IEvaluationContext context, out IEvaluationNode resultNode);

    /// <summary>
    /// Returns whether this node is constant.
    /// </summary>
    bool IsConstant { get; }
  }
}

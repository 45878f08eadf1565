/*
 * Leaf node holding a numeric literal as a double. It is always constant, evaluates to the boxed
 * value and reports itself as the result node.
 */
namespace ILOG.Views.Internal.Expressions
{
  using System;

  internal class NumberNode : IEvaluationNode
  {
    public Type NodeType
    {
      get { return typeof(double); }
    }

    double value; 

    public NumberNode(double v)
    {
      value = v;
    }

    public  object Eval(IEvaluationContext ctx, out IEvaluationNode resultNode)
    {
      resultNode = this;
      return value;
    }

    public override string ToString()
    {
      return value.ToString();
    }

    public bool IsConstant
    {
      get { return true; }
    }
  }
}

/*
 * A call node in the expression tree. It evaluates the argument nodes in order into an array, then
 * applies a Function found at parse time, or, when only a name is held, asks the context for the
 * value. A name the context does not bind raises a FormatException.
 */
namespace ILOG.Views.Internal.Expressions
{
  using System;
  using System.Collections;

  internal class FunctionNode : IEvaluationNode
  {
    string _name = null;
    Function _function = null;
    ICollection _args = null;

    public FunctionNode(Function function,  ICollection args)
    {
      _function = function;
      _args = args;
    }

    public FunctionNode(string function,  ICollection args)
    {
      _name = function;
      _args = args;
    }

    public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
    {
      resultNode = this;
      object[] array = new object[_args.Count];
      int i = 0;
      IEvaluationNode r;
      foreach (IEvaluationNode n in _args)
        array[i++] = n.Eval(context, out r);
      if (_function != null)
        return _function.Eval(array);
      if (_name != null && _name.Length > 0 && context != null)
      {
        object o;
        if (context.GetFunctionValue(_name, array, out o))
          return o;
      }
      throw new FormatException("The function '" + _name + "' cannot be bound !");
    }

    public override string ToString()
    {
      return (_function != null ? _function.GetName() : _name) + "(" + _args.ToString() + ")";
    }

    public Type NodeType
    {
      get { return _function != null ? _function.GetNodeType() : typeof(object); }
    }

    /// <summary>
    /// Constant only when every argument is constant and the function is not the one named
    /// "random".
    /// </summary>
    public bool IsConstant
    {
      get {
        if (_function != null && _function.GetName() == "random")
          return false;
        foreach (IEvaluationNode n in _args)
          if (!n.IsConstant)
            return false;

        return true;
      }
    }
  }
}

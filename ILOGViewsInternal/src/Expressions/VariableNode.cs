/*
 * Expression node for a named variable. Evaluation asks the context for the value by name, returns
 * it unchanged and reports itself as the result node. A null context or an unbound name raises
 * FormatException. The node is never constant and declares String as its type.
 */
using global::System;

namespace ILOG.Views.Internal.Expressions
{
	internal class VariableNode : IEvaluationNode
	{
		string _name;

		public VariableNode(String name) {
			this._name = name;
		}

		public String Name => _name;

		public object Eval(IEvaluationContext context, out IEvaluationNode resultNode) {
			resultNode = this;
			Object s;
			if ((context != null) && context.GetVariableValue(Name, out s))
				return s;
			throw new System.FormatException("The variable '" + Name + "' cannot be bound !");
		}

		public Type NodeType => typeof (String);

		public override String ToString() => "v[" + Name + "]";

		public bool IsConstant => false;
	}
}

using System;

namespace ILOG.Views.Internal.Expressions
{
	/// <summary>
	/// A literal value of the expression: quoted text, a #date# or #timespan#, pi, true or false.
	/// </summary>
	internal class ConstantNode : IEvaluationNode
	{
		private object _value;

		public ConstantNode(object value)
		{
			_value = value;
		}

		public Type NodeType
		{
			get { return _value == null ? typeof(object) : _value.GetType(); }
		}

		public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
		{
			resultNode = this;
			return _value;
		}

		public override string ToString()
		{
			return _value == null ? "null" : _value.ToString();
		}

		public bool IsConstant
		{
			get { return true; }
		}
	}
}

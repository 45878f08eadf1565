using System;

namespace ILOG.Views.Internal.Expressions
{
	/// <summary>
	/// "{expr}" or "{expr:format}": the value of expr as text, formatted with the format string
	/// (as in String.Format "{0:format}") and the context's format provider.
	/// </summary>
	internal class StringFormatNode : IEvaluationNode
	{
		private IEvaluationNode _node;
		private string _format;

		public StringFormatNode(IEvaluationNode node, string format)
		{
			_node = node;
			_format = format;
		}

		public Type NodeType
		{
			get { return typeof(string); }
		}

		public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
		{
			IEvaluationNode valueNode;
			object value = _node.Eval(context, out valueNode);
			resultNode = this;
			if (value == null)
				return String.Empty;
			if (_format == null)
			{
				object s = context != null ? context.ConvertTo(value, typeof(string), valueNode) : null;
				return s != null ? (string)s : value.ToString();
			}
			IFormatProvider provider = context != null ? context.GetFormatProvider(value) : null;
			IFormattable f = value as IFormattable;
			return f != null ? f.ToString(_format, provider) : value.ToString();
		}

		public override string ToString()
		{
			return "{" + _node + (_format != null ? ":" + _format : "") + "}";
		}

		public bool IsConstant
		{
			get { return _node.IsConstant; }
		}
	}
}

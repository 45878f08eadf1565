using System;

namespace ILOG.Views.Internal.Expressions
{
	/// <summary>
	/// The node for parenthesis.
	/// </summary>
	class Parenthesis: IEvaluationNode
	{
		/// <summary>
		/// Construct a new node for parenthesis with one child.
		/// </summary>
		public Parenthesis(IEvaluationNode n)
		{
			node = n;
		}

		/// <summary>
		/// Get the type of the evaluation node.
		/// </summary>
		public Type NodeType
		{
			get { return node.NodeType; }
		}

		/// <summary>
		/// Evaluate the node.
		/// </summary>
		public object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
		{
			// Grouping only matters to the parser. Evaluation, type and constness all come from
			// the child unchanged.
			return node.Eval(context, out resultNode);
		}

		/// <summary>
		/// Return a human readable string for debugging purpose.
		/// </summary>
		public override string ToString()
		{
			// The parentheses appear only here, so a child printing a+b shows as (a+b).
			return "(" + node.ToString() + ")";
		}

		/// <summary>
		/// True if the node is a constant.
		/// </summary>
		public bool IsConstant
		{
			get { return node.IsConstant; }
		}

		internal IEvaluationNode node;
	}
}

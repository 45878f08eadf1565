/*
 * A last-in, first-out list of parse nodes kept in an ArrayList. top peeks and returns null when
 * the list is empty, while Pop throws FormatException on an empty list. TopOp searches from the
 * top down for the nearest operator node, passing over operand nodes.
 */
using System;
using System.Collections;

namespace ILOG.Views.Internal.Expressions
{
	internal class ExpressionStack
	{
		private ArrayList l = new ArrayList();

		public IEvaluationNode top()
		{
			return Empty() ? null : (IEvaluationNode)l[l.Count - 1];
		}

		public void Push( IEvaluationNode n )
		{
			l.Add( n );
		}

		public IEvaluationNode Pop()
		{
			IEvaluationNode t = top();
			if (Empty())
				throw new FormatException("parse error: empty stack");
			l.RemoveAt( l.Count - 1 );
			return t;
		}

		public OperatorNode TopOp()
		{
			// Operands above an operator are skipped. It returns null when no operator node is
			// present.
			for( int i = l.Count - 1; i >= 0; i-- )
			{
				IEvaluationNode inode = (IEvaluationNode)l[i];
				if( inode is OperatorNode )
					return (OperatorNode)inode;
			}
			return null;
		}

		public bool Empty()
		{
			return l.Count == 0;
		}
	}
}

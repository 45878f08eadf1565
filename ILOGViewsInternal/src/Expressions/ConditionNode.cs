/*
 * Evaluates a ternary condition ? a : b in an expression tree. The three child nodes must be set
 * through the setters before Eval runs. Eval evaluates the condition first, then only the chosen
 * branch, and returns that branch's result node through the out parameter.
 */
using System;

namespace ILOG.Views.Internal.Expressions
{
    class ConditionNode : IEvaluationNode
    {
        private IEvaluationNode condition;
        private IEvaluationNode ifTrue;
        private IEvaluationNode ifFalse;

        public ConditionNode()
        {
        }

        public void SetCondition(IEvaluationNode n)
        {
            condition = n;
        }

        public void SetTrue(IEvaluationNode n)
        {
            ifTrue = n;
        }

        public void SetFalse(IEvaluationNode n)
        {
            ifFalse = n;
        }

        public Type NodeType
        {
            get
            {
                return ifTrue.NodeType;
            }
        }

        /// <summary>
        /// Null, false or zero selects ifFalse. A string Convert.ToBoolean cannot parse, such as
        /// "yes", throws FormatException and also selects ifFalse, as does a FormatException raised
        /// inside the true branch. A non-IConvertible condition raises InvalidCastException, which
        /// is not caught.
        /// </summary>
        public Object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
        {
            Object cond = condition.Eval(context, out resultNode);
            try
            {
                if (cond != null && Convert.ToBoolean(cond))
                {
                    return ifTrue.Eval(context, out resultNode);
                }
                else
                {
                    return ifFalse.Eval(context, out resultNode);
                }
            }
            catch (FormatException)
            {
                return ifFalse.Eval(context, out resultNode);
            }
        }

        public override string ToString()
        {
            return condition == null
                       ? "null"
                       : condition + "?" + ifTrue + ":" + ifFalse;
        }

        public bool IsConstant
        {
            get
            {
                return false;
            }
        }
    }
}

using System;
using ILOG.Views.Internal.Expressions;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// A row filter written as an expression on the properties of the rows, for example
    /// <c>Type == 'A' || Type == 'B'</c>.
    /// </summary>
    public class DefaultRowFilter : IRowFilter
    {
        Expression _expression;

        /// <summary>
        /// Creates a filter from an expression.
        /// </summary>
        public DefaultRowFilter(string filter)
        {
            _expression = new Expression(filter == null ? string.Empty : filter);
        }

        /// <summary>
        /// Gets or sets the expression; setting it filters the rows again.
        /// </summary>
        public string Filter
        {
            get { return _expression.Value; }
            set
            {
                if (value != _expression.Value)
                {
                    _expression = new Expression(value == null ? string.Empty : value);
                    if (FilterChanged != null)
                    {
                        FilterChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the expression changes.
        /// </summary>
        public event EventHandler FilterChanged;

        /// <summary>
        /// A node is accepted when the expression is true for it. A node the expression cannot be
        /// evaluated on (a property it lacks, a group row) is refused; an empty expression accepts
        /// every node.
        /// </summary>
        public virtual bool Accept(object node)
        {
            if (_expression.Value.Length == 0)
            {
                return true;
            }
            try
            {
                return _expression.EvalBoolean(new ObjectEvaluationContext(node));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

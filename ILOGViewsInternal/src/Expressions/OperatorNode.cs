/*
 * Defines the evaluator's binary and unary operators. Each OperatorFunction subclass is created
 * once as a static field, and its base constructor adds it to a shared list that Find searches by
 * symbol. Priorities are 3 for ^ and !, 5 for *, / and %, 6 for + and -, 8 for ordering
 * comparisons, 9 for equality, 13 for && and 14 for ||. An OperatorNode pairs one function with a
 * left and a right child. Its Eval hands both children to the function, which reads them through
 * GetOperandValue and rejects null values. Unary minus and not use a shared zero NumberNode as
 * their left child.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Resources;

namespace ILOG.Views.Internal.Expressions
{
	internal class OperatorNode
		: IEvaluationNode
	{
		// static stuff

		internal class InternalComparer : IComparer
		{
			/// <summary>
			/// Operands of different types are coerced first: to strings if either is a string,
			/// else to double if either is float, decimal or double, else to long. Example: the int
			/// 2 against the double 2.5 becomes 2.0 against 2.5, which is negative. The int 5
			/// against the long 5 becomes two longs and compares as 0.
			/// </summary>
			public int Compare( object a, object b )
			{
				if( a.GetType() != b.GetType() )
				{
					if( a is string || b is string ) // try to compare strings first
					{
						a = Convert.ToString(a,
							CultureInfo.InvariantCulture);
						b = Convert.ToString(b,
							CultureInfo.InvariantCulture);
					}
					else if( 
						a is float || 
						a is decimal || 
						a is double || 
						b is float || 
						b is decimal || 
						b is double ) // if one is a float, compare floats
					{
						a = Convert.ToDouble(a,
							CultureInfo.InvariantCulture);
						b = Convert.ToDouble(b,
							CultureInfo.InvariantCulture);
					}
					else // just compare longs
					{
						a = Convert.ToInt64(a,
							CultureInfo.InvariantCulture);
						b = Convert.ToInt64(b,
							CultureInfo.InvariantCulture);
					}
				}

				// Operands of the same type are compared directly by Comparer.Default, which uses
				// IComparable and the current culture for strings.
				return Comparer.Default.Compare( a, b );
			}


			public InternalComparer()
			{
			}

			/// <summary>
			/// Shared by every comparison operator below.
			/// </summary>
			public static readonly InternalComparer Instance = new InternalComparer();
		}

		private static ResourceManager res = new ResourceManager(typeof(Expression));
		/// <summary>
		/// Filled by the OperatorFunction constructor. Static initializers run in textual order, so
		/// this list must stay declared above the operator fields, or it would be null when the
		/// first operator registers.
		/// </summary>
		private static readonly ArrayList operatorFunctions = new ArrayList();	// of OperatorFunction

		// comparaison				
		private static readonly OperatorFunction lowerOrEqual =
			new LowerOrEqualOperator(8);

		// boolean functions
		private static readonly OperatorFunction orOperator = 
			new OrOperator("||", 14);
		private static readonly OperatorFunction andOperator = 
			new AndOperator(13);

		// comparaision
		private static readonly OperatorFunction equalOperator = 
			new EqualOperator(9);
		private static readonly OperatorFunction unEqualOperator = 
			new UnEqualOperator("!=", 9);
		private static readonly OperatorFunction greaterOrEqual = 
			new GreaterOrEqualOperator(">=", 8);
		private static readonly OperatorFunction greater = 
			new GreaterThanOperator(8);
		private static readonly OperatorFunction lowerThan = 
			new LowerThanOperator("<", 8);

		// arithmetic functions
		private static readonly OperatorFunction of9 =
			new PlusOperator("+", 6);
		private static readonly OperatorFunction of10 = 
			new MinusOperator("-", 6);
		private static readonly OperatorFunction multiply = 
			new MultiplyOperator("*", 5);
		private static readonly OperatorFunction divide = 
			new DivideOperator(5);
		private static readonly OperatorFunction modulus = 
			new ModulusOperator(5);
		private static readonly OperatorFunction pow =
			new PowOperator("^", 3);
		/// <summary>
		/// Not takes only a right operand. Its left child is ignored when it is evaluated.
		/// </summary>
		private static readonly OperatorFunction not =
			new NotOperator("!", 3);

		////////////////////////////////////////
		private static readonly NumberNode leftNode = 
			new NumberNode(0);

		// abstract operator function
		public abstract class OperatorFunction
		{
			/// <summary>
			/// The symbol that Find matches and that IsUnary checks for "-" and "!".
			/// </summary>
			public string name;

			/// <summary>
			/// The value that Priority reports for a node, except for a unary node that already has
			/// its left child set.
			/// </summary>
			public int priority;

			public abstract Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context );

			public int numparams = 2;

			/// <summary>
			/// Every construction registers the instance, so an extra instance would add a
			/// duplicate entry. Find would then still return the earlier one.
			/// </summary>
			public OperatorFunction( string n, int p )
			{
				priority	= p;
				name		= n;
				OperatorNode.operatorFunctions.Add( this );
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public Object GetOperandValue (IEvaluationNode node,
				IEvaluationContext context)
			{
				IEvaluationNode resultNode;
				// The result node reported by the operand is discarded. Only its value is used.
				object val = node.Eval (context, out resultNode);
				// Any operand that evaluates to null stops the whole operator with a
				// FormatException that names it.
				if (val == null)
					throw new FormatException ("Cannot evaluate operator " +
					                           name +
					                           " : an operand has a null value");
				return val;
			}
		}

		////////////////////////////////////////

		private sealed class OrOperator : OperatorFunction
		{
			public OrOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				// Short circuit: when the left operand converts to true, the right one is never
				// evaluated. For example, 1 || x returns true without reading x.
				if( Convert.ToBoolean(leftResult, CultureInfo.InvariantCulture) )
					return true;

				Object rightResult = GetOperandValue(right, context);
				return Convert.ToBoolean(rightResult, CultureInfo.InvariantCulture);
			}
		}

		////////////////////////////////////////

		private sealed class AndOperator : OperatorFunction
		{
			public AndOperator( int p ) : base( "&&", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				// Short circuit: when the left operand converts to false, the right one is never
				// evaluated.
				if( ! Convert.ToBoolean(leftResult, CultureInfo.InvariantCulture) )
					return false;

				Object rightResult = GetOperandValue(right, context);
				return Convert.ToBoolean(rightResult, CultureInfo.InvariantCulture);
			}
		}

		////////////////////////////////////////

		private sealed class EqualOperator : OperatorFunction
		{
			public EqualOperator( int p ) : base( "==", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				// Both operands are always evaluated, left first, before they are compared.
				Object rightResult = GetOperandValue(right, context);
				// try different types
				return ( ( InternalComparer.Instance.Compare(
					leftResult, rightResult) == 0 ) ? 1 : 0 ) != 0;
			}
		}

		////////////////////////////////////////

		private sealed class UnEqualOperator : OperatorFunction
		{
			public UnEqualOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				// Uses the same coercion as ==. For example, 3 != "3" compares "3" with "3" as
				// strings and returns false.
				Object rightResult = GetOperandValue(right, context);
				// try different types
				return ( ( InternalComparer.Instance.Compare(
					leftResult, rightResult) != 0 ) ? 1 : 0 ) != 0;
			}
		}

		////////////////////////////////////////

		private sealed class GreaterOrEqualOperator : OperatorFunction
		{
			public GreaterOrEqualOperator(string n, int p) : base(n, p)
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval(IEvaluationNode left, IEvaluationNode right, IEvaluationContext context)
			{
				// >= is computed as the negation of <, so it uses exactly the same coercion rules
				// as <.
				bool lt = (bool) lowerThan.Eval(left, right, context);
				return ! lt;
			}
		}

		////////////////////////////////////////

		private sealed class LowerOrEqualOperator : OperatorFunction
		{
			public LowerOrEqualOperator( int p ) : base( "<=", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				// <= is computed as the negation of >.
				bool gt = (bool) greater.Eval( left, right, context );
				return ! gt;
			}
		}

		////////////////////////////////////////

		private sealed class GreaterThanOperator : OperatorFunction
		{
			public GreaterThanOperator( int p ) : base( ">", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);
				// For example, "10" > 9 coerces both sides to strings and compares "10" with "9"
				// as text, not as numbers.
				return ( InternalComparer.Instance.Compare(
					leftResult, rightResult ) > 0 ? 1 : 0 ) != 0;
			}
		}

		////////////////////////////////////////

		private sealed class LowerThanOperator : OperatorFunction
		{
			public LowerThanOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);
				return ( InternalComparer.Instance.Compare(
					leftResult, rightResult) < 0 ? 1 : 0 ) != 0;
			}
		}

		////////////////////////////////////////

		private sealed class PlusOperator : OperatorFunction
		{
			public PlusOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);

				// When either side is a string, the other side is converted through
				// context.ConvertTo and the two are concatenated. Its node is passed so a
				// property's converter can format it. Example: "W=" + 12 gives "W=12".
				if( leftResult is String )
				{
					if( rightResult is String )
						return (String)leftResult + (String)rightResult;
					else
						return (String)leftResult + (String)context.ConvertTo(rightResult, 
							leftResult.GetType(), right);
				}
				else if( rightResult is String )
				{
					if( leftResult is String )
						return (String)leftResult + (String)rightResult;
					else
						return (String)context.ConvertTo(leftResult, 
							rightResult.GetType(), left) + (String)rightResult;
				}                    
				else if( leftResult is DateTime &&
					rightResult is TimeSpan )
				{
					// A DateTime plus a TimeSpan, in either order, yields a DateTime. Two
					// TimeSpans yield a TimeSpan.
					DateTime leftDateTime = (DateTime) leftResult;
					TimeSpan rightTimeSpan = (TimeSpan) rightResult;
					return leftDateTime.Add( rightTimeSpan );
				}
				else if( leftResult is TimeSpan &&
					rightResult is DateTime )
				{
					TimeSpan leftTimeSpan = (TimeSpan) leftResult;
					DateTime rightDateTime = (DateTime) rightResult;
					return rightDateTime.Add( leftTimeSpan );
				}
				else if( leftResult is TimeSpan &&
					rightResult is TimeSpan )
				{
					TimeSpan leftTimeSpan = (TimeSpan) leftResult;
					TimeSpan rightTimeSpan = (TimeSpan) rightResult;
					return leftTimeSpan.Add( rightTimeSpan );
				}
				else
				{
					// Everything else is added as double, so 2 + 3 returns 5.0 and true + 1
					// returns 2.0.
					return Convert.ToDouble(leftResult,
						CultureInfo.InvariantCulture) +
						Convert.ToDouble(rightResult,
						CultureInfo.InvariantCulture);
				}
			}
		}

		////////////////////////////////////////

		private sealed class MinusOperator : OperatorFunction
		{
			public MinusOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);

				// A DateTime minus a DateTime gives a TimeSpan. A TimeSpan minus a TimeSpan gives
				// a TimeSpan. A DateTime minus a TimeSpan gives a DateTime.
				if( leftResult is DateTime &&
					rightResult is DateTime )
				{
					DateTime leftDateTime = (DateTime) leftResult;
					DateTime rightDateTime = (DateTime) rightResult;
					return leftDateTime.Subtract( rightDateTime );
				}
				else if( leftResult is TimeSpan &&
					rightResult is TimeSpan )
				{
					TimeSpan leftTimeSpan = (TimeSpan) leftResult;
					TimeSpan rightTimeSpan = (TimeSpan) rightResult;
					return leftTimeSpan.Subtract( rightTimeSpan );
				}
				else if( leftResult is DateTime &&
					rightResult is TimeSpan )
				{
					DateTime leftDateTime = (DateTime) leftResult;
					TimeSpan rightTimeSpan = (TimeSpan) rightResult;
					return leftDateTime.Subtract( rightTimeSpan );
				}
				else
				{
					// Unary minus reaches this branch with the shared NumberNode(0) as its left
					// child, so -x is computed as 0 - x in double.
					return Convert.ToDouble(leftResult,
						CultureInfo.InvariantCulture) -
						Convert.ToDouble(rightResult,
						CultureInfo.InvariantCulture);
				}
			}
		}

		////////////////////////////////////////

		private sealed class MultiplyOperator : OperatorFunction
		{
			public MultiplyOperator(string n, int p) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);
				// Always a double result, so 2 * 3 returns 6.0.
				return Convert.ToDouble(leftResult,
					CultureInfo.InvariantCulture) *
					Convert.ToDouble(rightResult,
					CultureInfo.InvariantCulture);
			}
		}

		////////////////////////////////////////

		private sealed class DivideOperator : OperatorFunction
		{
			public DivideOperator( int p ) : base( "/", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);

				// Division is done in double, so 7 / 2 gives 3.5. A zero divisor gives infinity or
				// NaN rather than throwing.
				return Convert.ToDouble(leftResult,
					CultureInfo.InvariantCulture) /
					Convert.ToDouble(rightResult,
					CultureInfo.InvariantCulture);
			}
		}

		////////////////////////////////////////

		private sealed class ModulusOperator : OperatorFunction
		{
			public ModulusOperator( int p ) : base( "%", p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);
				// Both operands are converted to long first, and Convert.ToInt64 rounds to the
				// nearest even number. So 7.5 % 3 becomes 8 % 3, which is 2. A zero right operand
				// throws DivideByZeroException.
				return Convert.ToInt64(leftResult,
					CultureInfo.InvariantCulture) %
					Convert.ToInt64(rightResult,
					CultureInfo.InvariantCulture);
			}
		}

		////////////////////////////////////////

		private sealed class PowOperator : OperatorFunction
		{
			public PowOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				Object leftResult = GetOperandValue(left, context);
				Object rightResult = GetOperandValue(right, context);
				// Computed in double, so 2 ^ 10 returns 1024.0.
				return Math.Pow(Convert.ToDouble(leftResult,
					CultureInfo.InvariantCulture),
					Convert.ToDouble(rightResult,
					CultureInfo.InvariantCulture));
			}
		}

		////////////////////////////////////////

		private sealed class NotOperator : OperatorFunction
		{
			public NotOperator( string n, int p ) : base( n, p )
			{
			}

			[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "ILOG: no need for that")]
			public override Object Eval( IEvaluationNode left, IEvaluationNode right, IEvaluationContext context )
			{
				// Only the right operand is read. A bool is negated, a string is true when it is
				// empty, and anything else is true when it equals zero as a double. So !0 and !""
				// are true, and !"a" is false.
				Object rightResult = GetOperandValue(right, context);
				if(rightResult is Boolean)
					return !(bool)rightResult;
				else if(rightResult is String)
					return ((string)rightResult).Length == 0;
				else
					return Convert.ToDouble(rightResult,
						CultureInfo.InvariantCulture) == 0;
			}
		}

		////////////////////////////////////////

		// members
		private OperatorFunction _function;
		/// <summary>
		/// Both children stay null until the parser assigns them, and Eval refuses to run while
		/// either is null.
		/// </summary>
		private IEvaluationNode _left = null;
		private IEvaluationNode _right = null;

		/// <summary>
		/// Linear search with ordinal, case-sensitive matching, in registration order. An unknown
		/// symbol such as "&lt;&gt;" returns null.
		/// </summary>
		internal static OperatorFunction Find( string fun )
		{
			int n = operatorFunctions.Count;
			for( int i = 0; i < n; i++ )
			{
				OperatorFunction iof = (OperatorFunction)operatorFunctions[i];
				if( iof.name.Equals( fun ) )
					return iof;
			}
			return null;
		}

		// functions
		internal OperatorNode( OperatorFunction f )
		{
			_function = f;
		}

		/// <summary>
		/// Fills the deepest open right slot along the chain of right operator children. Example:
		/// for a + node whose right child is a unary - node with no right child, SetRight(b) sets
		/// the right child of the - node. A filled non-operator right child makes the call throw.
		/// </summary>
		public void SetRight( IEvaluationNode b )
		{
			if( _right == null )
				_right = b;
			else if( _right is OperatorNode )
				((OperatorNode)_right).SetRight( b );
			else
				throw new FormatException( "Error while parsing operator..." );
		}

		public void SetLeft( IEvaluationNode b )
		{
			// Overwrites any existing left child without checking it.
			_left = b;
		}

		public bool IsFilled
		{
			get { return _left != null && _right != null; }
		}

		public int Priority
		{
			get
			{
				// A unary operator that already has its zero left child reports 1. That is below
				// every registered priority, whose smallest value is 3.
				if( IsUnarySet )
					return 1;

				return _function.priority;
			}
		}

		public Object Eval( IEvaluationContext context, out IEvaluationNode resultNode )
		{
			// Unary nodes also need a left child here, which SetUnaryLeft supplies.
			if( _left == null || _right == null )
				throw new FormatException( "Cannot evaluate operator " + _function.name + " : an operand has a null value" );
			// The node reports itself as the result node.
			resultNode = this;
			return _function.Eval( _left, _right, context );
		}

		public override String ToString()
		{
			// Prints the symbol with both children in parentheses, for example "+(null, null)" for
			// a node with no children set.
			StringBuilder sb = new StringBuilder( _function.name );
			sb.Append( "(" );
			if( _left == null )
				sb.Append( "null" );
			else
				sb.Append( _left.ToString() );
			sb.Append( ", " );
			if( _right == null )
				sb.Append( "null" );
			else
				sb.Append( _right.ToString() );
			sb.Append( ")" );

			return sb.ToString();
		}

		public bool IsUnary
		{
			// Only - and ! can be unary. A leading + gets no special handling.
			get { return _function.name == "-" || _function.name == "!"; }
		}

		public bool IsUnarySet
		{
			// A reference comparison with the shared zero node separates unary use from binary
			// minus, whose left child is a real operand.
			get { return IsUnary && _left == leftNode; }
		}

		public void SetUnaryLeft()
		{
			_left = leftNode;
		}


		public Type NodeType
		{
			// Always reports double, even for operators whose Eval returns a bool, a string or a
			// DateTime.
			get { return typeof(double); }
		}


		public bool IsConstant
		{
			// A node counts as constant only when its left child is constant and its right child
			// is either absent or constant.
			get { return _left.IsConstant && (_right == null || _right.IsConstant); }
		}
	}
}

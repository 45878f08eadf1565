/*
 * Parses expression text into a tree of IEvaluationNode objects and evaluates that tree against an
 * IEvaluationContext. Parsing is lazy: the text is tokenized on first need, the root and a
 * ParseState are cached, and setting Value resets both so the next use parses again. The parser
 * runs over a configurable StreamTokenizer. NextNode turns one token into a node, recursing into
 * Parse for parentheses, conditionals, format braces and function arguments. Parse combines
 * operands and operators on an ExpressionStack by priority. The typed Eval methods convert the
 * result through the context and fall back to System.Convert.
 */
namespace ILOG.Views.Internal.Expressions
{
  using System;
  using System.IO;
  using System.Text;
  using System.Resources;
  using System.Collections;
  using System.Runtime.InteropServices;
  using System.Diagnostics.CodeAnalysis;
  using System.Globalization;

  internal  class Expression
  {
    /// <summary>
    /// NotParsed until Parse runs. Variable when the root depends on run-time values. Constant when
    /// it does not, or when the text produced no root. Error after a parse exception.
    /// </summary>
    public enum ParseState { NotParsed, Variable, Constant, Error }

    private string _value;

    public Expression()
        : this("")
    {
    }

    private ParseState _state = ParseState.NotParsed;
    private IEvaluationNode _root = null;
    public Expression(string v)
    {
      _value = v;
    }

    public string Value
    {
      get { return _value; }
      set 
      { 
        // A null assignment is stored as the empty string.
        _value = value == null ? "" : value; 
        Reset();
      }
    }

    /// <summary>
    /// Does nothing unless the state is NotParsed, so repeated calls reuse the cached root. A
    /// failure records Error and rethrows. Later calls return silently in that state, and only
    /// assigning a new Value clears it.
    /// </summary>
    public void Parse()
    {
      if (_state == ParseState.NotParsed)
      {
        try
        {
          _root = ParseRoot(_value);
          _state = (_root != null && !_root.IsConstant ? ParseState.Variable : 
                                                         ParseState.Constant);
        }
        catch (Exception)
        {
          _root = null;
          _state = ParseState.Error;
          throw;
        }
      }
    }

    public ParseState State
    {
      get { return _state; }
    }

    /// <summary>
    /// Parses on demand; an Error state reads as not constant.
    /// </summary>
    public bool IsConstant
    {
      get
      {
        Parse();
        return (_state == ParseState.Constant);
      }
    }

    public override string ToString()
    {
      return Value;
    }

    /// <summary>
    /// Equality and the hash code both depend on the text alone, so two instances with the same
    /// Value are equal whatever their parse state.
    /// </summary>
    public override bool Equals(object o)
    {
      if (o == null || !(o is Expression))
        return false;

      Expression e = (Expression)o;
      return (e._value == _value);
    }

    public override int GetHashCode()
    {
      return _value.GetHashCode();
    }

    /// <summary>
    /// Refuses to run after a failed parse; otherwise it parses if needed. An empty tree gives the
    /// empty string with resultNode null. Otherwise the root evaluates and reports through
    /// resultNode the node that produced the value, and the typed variants pass that node to the
    /// context for conversion.
    /// </summary>
    public virtual object Eval(IEvaluationContext context, out IEvaluationNode resultNode)
    {
      if (_state == ParseState.Error)
        throw new FormatException("Cannot evaluate : Parsing failed");
      Parse();
      resultNode = _root;
      object o = _root == null ? "": _root.Eval(context, out resultNode);
      return o;
    }

    public double EvalDouble(IEvaluationContext context)
    {
      IEvaluationNode n;
      object o = Eval(context, out n);
      if (o is double){
        return (double)o;
      }
      if (o == null){
        return 0.0;
      }
      object r = context != null ? context.ConvertTo(o, typeof(double), n) : null;
      return r != null ? (double)r : Convert.ToDouble(o);
    }

    /// <summary>
    /// The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
    /// </summary>
    public int EvalInteger(IEvaluationContext context)
    {
      return (int)EvalDouble(context);
    }

    /// <summary>
    /// Same order as EvalDouble: a string is returned as is, null gives the empty string, then the
    /// context converts, and the object's ToString is the last resort.
    /// </summary>
    public string EvalString(IEvaluationContext context)
    {
      IEvaluationNode n;
      object o = Eval(context, out n);
      if (o is string){
        return (string)o;
      }
      if (o == null){
        return String.Empty;
      }
      object r = context != null ? context.ConvertTo(o, typeof(string), n) : null;
      return r != null ? (string)r : o.ToString();
    }

    /// <summary>
    /// Same order as EvalDouble: a bool is returned as is, null gives false, then the context
    /// converts, and Convert.ToBoolean is the last resort.
    /// </summary>
    public bool EvalBoolean(IEvaluationContext context)
    {
      IEvaluationNode n;
      object o = Eval(context, out n);
      if (o is bool){
      return (bool)o;
      }
      if (o == null){
        return false;
      }
      object r = context != null ? context.ConvertTo(o, typeof(bool), n) : null;
      return r != null ? (bool)r : Convert.ToBoolean(o);
    }

    /// <summary>
    /// A term can stand without quotes only if it starts with an ASCII letter or '$' and continues
    /// with ASCII letters or digits. "x1" and "$a" need no quotes, while "", "1x" and "a_b" do.
    /// </summary>
    static bool NeedQuote(string s)
    {
      if (s.Length == 0)
        return true;
      char c = s[0];
      if ((c >= 'a' && c <= 'z') ||
          (c >= 'A' && c <= 'Z') ||
          c == '$')
        ; 
      else
        return true;
      for(int i = 1; i < s.Length; i++)
      {
        c = s[i];
        if ((c >= 'a' && c <= 'z') ||
            (c >= 'A' && c <= 'Z') || 
            (c >= '0' && c <= '9'))
          ;
        else
          return true;
      }
      return false;
    }

    /// <summary>
    /// Wraps s in double quotes. It puts the escape character before each character matched by the
    /// first two cases and before every character below 32, then still appends the character
    /// itself.
    /// </summary>
    static string Quote(string s)
    {
      StringBuilder sb = new StringBuilder(s.Length+4);
      sb.Append('"');
      for(int i = 0; i < s.Length; i++)
      {
        char c = s[i];
        switch(c)
        {
          case (char)34:
          case (char)92:
            sb.Append((char)92);
            break;
          default:
            if (c >= 32)
              break;
            sb.Append((char)92);
            break;
        }
        sb.Append(c);
      }
      sb.Append('"');
      return sb.ToString();
    }

    static string QuoteTerm(string term)
    {
      if (NeedQuote(term))
        return Quote(term);
      return term;
    }

    /// <summary>
    /// Drops the cached tree so the next Parse reads the new text.
    /// </summary>
    void Reset()
    {
      _root = null;
      _state = ParseState.NotParsed;
    }


    /// <summary>
    /// Supplies the localized parser error messages, looked up by key.
    /// </summary>
    private static ResourceManager res =
           new ResourceManager(typeof(Expression));

    /// <summary>
    /// Overridable hook that sets which characters form quotes, words and single-character tokens.
    /// NextNode and ParseTerm branch on the resulting token types, so changes here change what the
    /// grammar accepts.
    /// </summary>
    protected virtual StreamTokenizer CreateStreamTokenizer(TextReader reader)
    {
      StreamTokenizer st = new StreamTokenizer(reader);
      st.QuoteChar(34);
      st.QuoteChar(35);
      st.OrdinaryChar('$');
      st.OrdinaryChar('/');
      st.OrdinaryChar('_');
      st.WordChars('.', '.');
      st.WordChars('_', '_');
      st.WordChars('$', '$');
      st.WordChars('[', '[');
      st.WordChars(']', ']');
      st.ParseNumbers();
      st.OrdinaryChar('-');
      return st;
    }

    /// <summary>
    /// The reader is closed on both the success and the failure path, before the result returns or
    /// the exception propagates.
    /// </summary>
    IEvaluationNode ParseRoot(string value)
    {
      TextReader reader = new StringReader(value);
      StreamTokenizer st = CreateStreamTokenizer(reader);
      try
      {
        IEvaluationNode resultNode = Parse(st);
        reader.Close();
        return resultNode;
      }
      catch (Exception)
      {
        reader.Close();
        throw;
      }
    }

    /// <summary>
    /// Folds what remains on the stack into one tree. The top item is the last operand, and each
    /// operator below it takes the tree built so far as its right side and then becomes the tree.
    /// An empty stack yields an empty-string constant, and a non-operator below the top is a syntax
    /// error.
    /// </summary>
    IEvaluationNode PopStack(ExpressionStack stack)
    {
      if (stack.Empty())
        return new ConstantNode("");
      IEvaluationNode node = stack.Pop();
      while (stack.top() != null)
      {
        IEvaluationNode temp = stack.top();
        if (!(temp is OperatorNode))
          throw new FormatException(res.GetString("Error_operator") + temp.ToString());
        ((OperatorNode)temp).SetRight(node);
        node = stack.Pop();
      }
      if (node == null)
        node = new ConstantNode("");
      return node;
    }

    /// <summary>
    /// Reads nodes until NextNode returns null, which happens at end of input and at ')', '}', ':'
    /// and ','; callers check st.ttype to learn which one stopped it. Operands are pushed, and a
    /// binary operator first takes its left side from the stack. Trace for a op1 b op2 c with
    /// op1.Priority &lt;= op2.Priority: op1 takes a and is pushed, then b is pushed. op2 pops b and
    /// gives it to op1 as its right side, then pops op1 as its own left side. PopStack later gives
    /// c to op2, yielding op2(op1(a, b), c).
    /// </summary>
    IEvaluationNode Parse(StreamTokenizer st)
    {
      ExpressionStack stack = new ExpressionStack();

      // an operator that starts the expression or follows another
      // operator is a unary operator.
      IEvaluationNode node;
      IEvaluationNode prevNode = null;
      while ((node = NextNode(st)) != null)
      {
        // A '?' node arrives with both branches already parsed, so everything collected so far
        // becomes its condition.
        if (node is ConditionNode)
          ((ConditionNode)node).SetCondition(PopStack(stack));
        else if (node is OperatorNode && (prevNode == null || prevNode is OperatorNode))
        {
          OperatorNode nodeOp = (OperatorNode)node;
          
          // A unary operator that follows another operator is attached as that operator's right
          // side and is not pushed. At the start of the expression it is pushed, and it gets its
          // operand from PopStack.
          if (nodeOp.IsUnary)
          {
            nodeOp.SetUnaryLeft();
            if (prevNode != null)
            {
              ((OperatorNode)prevNode).SetRight(node);
              continue; // skip the stack.Push(node) below.
            }
          }
          else
            throw new FormatException("error: consecutive operators " + nodeOp.ToString());
         
        }
        else if (node is OperatorNode)
        {
          OperatorNode nodeOp = (OperatorNode)node;
          OperatorNode topOp;
          IEvaluationNode left = stack.Pop();
          // Each operator on the stack with priority less than or equal to the new one's takes
          // its right operand now, so the new operator then wraps them all as its left side.
          while ((topOp = stack.top() as OperatorNode) != null &&
              topOp.Priority <= nodeOp.Priority)
          {
            topOp.SetRight(left);
            left = stack.Pop();
          }
          nodeOp.SetLeft(left);
        }
        stack.Push(node);
        prevNode = node;
      }

      return PopStack(stack);
    }

    /// <summary>
    /// Maps one token to a node, or to null for a token that ends the current Parse level. Negative
    /// token values are the kinds noted in the cases; other values are single characters.
    /// </summary>
    IEvaluationNode NextNode(StreamTokenizer st)
    {
      int token = st.NextToken();
      switch (token)
      {
        case -1: // end of input
          return null;
  
        case -3: // word
        case (int)'"':
        case (int)'#':
        case (int)'\'':
          return ParseTerm(st);

        case -2: // number
          return new NumberNode(st.nval);

        case (int)'(':
          return new Parenthesis(Parse(st));

        case (int)')':
          return null;
  
        case (int)'?': 
        {
          // The true branch stops at the ':', and the false branch runs until its own terminator,
          // so the conditional extends to the end of the enclosing level.
          IEvaluationNode n1 = Parse(st);
          if (st.ttype != ':')
            throw new FormatException("Error: operator ? expects a :");
          IEvaluationNode n2 = Parse(st);
          ConditionNode c = new ConditionNode();
          c.SetTrue(n1);
          c.SetFalse(n2);
          return c;
        }

        case (int)'{':
        {
          // The inner expression stops at ':' or '}'. After a ':', the raw text up to '}' becomes
          // the format string; otherwise format stays null.
          IEvaluationNode node = Parse(st);
          string format = null;
          if (st.ttype == ':') {
            st.ReadUntil((int)'}');
            format = st.sval;
          }
          return new StringFormatNode(node, format);
        }
        case (int)'}':
          return null;

        case (int)':':
          return null;

        case ',':
          return null;

        default:
          return ParseOperator(st, token);
      }
    }

    /// <summary>
    /// Builds the operator text from the token plus, for &lt;, =, &gt;, !, &amp; and |, one token
    /// of lookahead: '&lt;' followed by '=' gives "&lt;=", and '&amp;' followed by '&amp;' gives
    /// "&amp;&amp;". A lookahead that does not match is pushed back for the next read. Operator
    /// text that is not found raises a FormatException.
    /// </summary>
    OperatorNode ParseOperator(StreamTokenizer st, int token)
    {
      string op = "" + (char) token;
      int nextToken = 0;
      switch(token){
        case '<':
        case '=':
        case '>':
        case '!':
          nextToken = st.NextToken();
          if (nextToken == '=') op = "" + (char)token + "=";
          else st.PushBack();
          break;
        case '&':
          nextToken = st.NextToken();
          if (nextToken == '&') op = "" + (char)token + "&";
          else st.PushBack();
          break;
        case '|':
          nextToken = st.NextToken();
          if (nextToken == '|') op = "" + (char)token + "|";
          else st.PushBack();
          break;
      }

      OperatorNode.OperatorFunction o = OperatorNode.Find(String.Intern(op));
      if (o == null)
        throw new FormatException(res.GetString("Error_unknown_token") + 
                                  '\'' + (char) token + "' " + op);
      return new OperatorNode(o);
    }

    /// <summary>
    /// Recognizes pi, true and false regardless of case and returns a constant for each. null tells
    /// ParseTerm to create a VariableNode instead.
    /// </summary>
    protected virtual IEvaluationNode ResolveNode(string str)
    {
      if (str.ToLowerInvariant().Equals("pi"))
        return new ConstantNode(Math.PI);
      if (str.ToLower().Equals("true"))
        return new ConstantNode(true);
      if (str.ToLower().Equals("false"))
        return new ConstantNode(false);

      return null;
    }

    /// <summary>
    /// A name known to Function.Find is bound now. Any other name is kept as text and bound at
    /// evaluation time through the context.
    /// </summary>
    protected virtual FunctionNode ResolveFunction(string function,  ICollection args)
    {
      Function o = Function.Find(function);
      return o != null ? new FunctionNode(o, args) : new FunctionNode(function, args);
    }

    /// <summary>
    /// Quoted tokens become string constants. '#' tokens become DateTime constants, or failing that
    /// TimeSpan constants. A word is examined with one token of lookahead: '(' starts a function
    /// call, and anything else is pushed back so the word resolves to a built-in constant or a
    /// variable.
    /// </summary>
    IEvaluationNode ParseTerm(StreamTokenizer st)
    {
      string str = st.sval;
      str = String.Intern(str);
      if (st.ttype == '\'' || 
          st.ttype == '"') 
        return new ConstantNode(str);
      if (st.ttype == '#') {
        try {
          return new ConstantNode(Convert.ToDateTime(str, CultureInfo.InvariantCulture));
        }
        catch (FormatException)
        {
          try {
            return new ConstantNode(TimeSpan.Parse(str));
          }
          catch (FormatException)
          {
            throw new FormatException("Cannot convert #" + str + "# to a DateTime or TimeSpan");
          }
        }
      }

      int token = st.NextToken();
      if (token == '(')
      {
        ArrayList args = new ArrayList();
        // Each argument is parsed until ',' or ')'; any other stopping token means the call was
        // not closed.
        IEvaluationNode node = Parse(st);
        if (node != null)
          args.Add(node);
        if (!(st.ttype == ')' || st.ttype == ','))
          throw new FormatException(res.GetString("Error_unclosed") + str);

        while(st.ttype == ','){
          node = Parse(st);
          if (node != null)
            args.Add(node);

          if (!(st.ttype == ')' || st.ttype == ','))
          {
            throw new FormatException(res.GetString("Error_unclosed") + str);
          }
        }
    
        return ResolveFunction(str, args);
      }

      st.PushBack();
      IEvaluationNode resolved = ResolveNode(str);
      return resolved == null ? new VariableNode(str) : resolved;
    }
  }
}

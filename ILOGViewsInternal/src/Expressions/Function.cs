/*
 * Provides the named built-in functions that expressions can call: date parts, string operations,
 * MAX and MIN, DATE, and math over doubles. Each function is a singleton created by a static field
 * initializer, and its constructor appends it to a shared static list that Find scans by exact
 * name. Callers pass already-evaluated argument values as an object array to Eval, or to
 * EvalDouble for a numeric result. GetNodeType reports the declared result type, which is string
 * unless overridden. A wrong argument count raises FormatException.
 */
using System;
using System.Collections;
using System.Globalization;

namespace ILOG.Views.Internal.Expressions
{
    abstract class Function
    {
        /// <summary>
        /// The base constructor fills this registry. It must stay declared above every function
        /// field: static initializers run in textual order, so a function created before this list
        /// exists would call Add on null and break type initialization.
        /// </summary>
        private static ArrayList functionNodes = new ArrayList();
        /// <summary>
        /// The exact key Find compares against, for example "WEEKDAY".
        /// </summary>
        private String name;

        /// <summary>
        /// Creating this instance is what registers WEEKDAY with Find; the same holds for every
        /// static Function field below.
        /// </summary>
        private static Function dayOfWeek = new DayOfWeek("WEEKDAY");

        private class DayOfWeek : Function
        {
            public DayOfWeek(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            /// <summary>
            /// Returns a System.DayOfWeek value from the current culture's calendar. An argument
            /// that is not a DateTime, including a date written as a string, yields 0 without any
            /// parsing.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetDayOfWeek((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function minute = new Minute("MINUTE");

        private class Minute : Function
        {
            public Minute(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The minute is in the range 0 to 59; a non-DateTime argument gives 0.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMinute((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function second = new Second("SECOND");

        private class Second : Function
        {
            public Second(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The second is in the range 0 to 59; a non-DateTime argument gives 0.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetSecond((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function milli = new MilliSecond("MILLISECOND");

        private class MilliSecond : Function
        {
            public MilliSecond(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // Calendar.GetMilliseconds returns a double from 0 to 999.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMilliseconds((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function hour = new Hour("HOUR");

        private class Hour : Function
        {
            public Hour(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The hour is on a 24-hour clock, 0 to 23.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetHour((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function day = new Day("DAY");

        private class Day : Function
        {
            public Day(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The day of the month starts at 1, so a result of 0 can only mean the argument
                // was not a DateTime.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetDayOfMonth((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function month = new Month("MONTH");

        private class Month : Function
        {
            public Month(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The calendar comes from the current culture, so under a non-Gregorian culture
                // calendar the month, day and year results follow that calendar's numbering.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetMonth((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function y = new Year("YEAR");

        private class Year : Function
        {
            public Year(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // The year is read through the same culture calendar, so the same instant can
                // yield different year numbers under different cultures.
                if (args[0] is DateTime)
                    return CultureInfo.CurrentCulture.DateTimeFormat.Calendar.GetYear((DateTime)args[0]);
                else
                    return 0;
            }
        }


        private static Function io = new FindString("FIND");

        private class FindString : Function
        {
            public FindString(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            /// <summary>
            /// Both arguments are compared through their ToString forms, so numbers are searched as
            /// text.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                if (args == null || (args.Length != 2 && args.Length != 3))
                    throw new FormatException("Error: function " + GetName() +
                                              " expects two" +
                                              " or three arguments.");

                // The result is the zero-based index of the second text in the first, or -1 when
                // it is absent; FIND("banana","an") gives 1. String.IndexOf(string) compares using
                // the current culture.
                if (args.Length == 2)
                    return (double)args[0].ToString().IndexOf(args[1].ToString());

                // The third argument is a start index truncated toward zero, so 2.9 becomes 2;
                // FIND("banana","an",2) skips index 1 and gives 3. A start index past the string's
                // length throws ArgumentOutOfRangeException.
                return (double)args[0].ToString().IndexOf(args[1].ToString(), (int)Convert.ToDouble(args[2], CultureInfo.InvariantCulture));
            }
        }

        private static Function subs = new Mid("MID");

        private class Mid : Function
        {
            public Mid(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 3)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects three" + 
                                              " arguments.");

                // The third argument is a length, not an end index.
                String str = args[0].ToString();
                double start = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                double end = Convert.ToDouble(args[2], CultureInfo.InvariantCulture);

                // A negative start or length returns the int -1 rather than a substring.
                if (start < 0 || end < 0)
                    return -1;

                // A start at or beyond the end also gives -1; MID("abc",3,1) returns -1.
                if (start >= str.Length)
                    return -1;

                // This clamps the length to the characters that remain. With "hello", start 1 and
                // length 10, the length becomes min(10, 4) = 4, giving "ello".
                end = Math.Min(end, str.Length - start);

                // The casts truncate, so a start of 1.7 behaves as 1.
                return str.Substring((int)start, (int)end);
            }
        }


        private static Function upper = new Upper("UPPER");

        private class Upper : Function
        {
            public Upper(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // Casing follows the current culture, so results for letters such as i can differ
                // between cultures.
                return args[0].ToString().ToUpper(CultureInfo.CurrentCulture);
            }
        }


        private static Function lower = new Lower("LOWER");

        private class Lower : Function
        {
            public Lower(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // As with UPPER, the result depends on the current culture's casing rules.
                return args[0].ToString().ToLower(CultureInfo.CurrentCulture);
            }
        }


        private static Function trim = new Trim("TRIM");

        private class Trim : Function
        {
            public Trim(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(string);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // Removes only leading and trailing white space; inner spaces are kept.
                return args[0].ToString().Trim();
            }
        }


        private static Function len = new Len("LEN");

        private class Len : Function
        {
            public Len(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");

                // Measures the argument's ToString form, so 12.5 gives 4 under a culture that
                // writes it as "12.5". The result is a boxed int.
                return args[0].ToString().Length;
            }
        }


        private static Function f1 = new Concat("CONCATENATE");

        private class Concat : Function
        {
            public Concat(String n)
                : base(n)
            {
            }

            /// <summary>
            /// No arguments give an empty string. Otherwise each argument's ToString form is
            /// appended in order, and GetNodeType keeps the base string type.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length == 0)
                    return "";

                String s = args[0].ToString();
                for (int i = 1; i < args.Length; i++)
                {
                    s += args[i].ToString();
                }
                return s;
            }
        }


        private static Function f2 = new Max("MAX");

        private class Max : Function
        {
            public Max(String n)
                : base(n)
            {
            }

            /// <summary>
            /// No arguments give null. The loop keeps the first of equal values; for MAX(3,7,5),
            /// val goes 3 → 7 and stays 7. The argument object itself is returned, not a converted
            /// copy.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length == 0)
                    return null;

                Object val = args[0];
                for (int i = 1; i < args.Length; i++)
                {
                    // Arguments must be mutually comparable. Comparing a boxed int with a boxed
                    // double, for example, makes CompareTo throw ArgumentException.
                    if (((IComparable)val).CompareTo((IComparable)(args[i])) < 0)
                        val = args[i];
                }
                return val;
            }
        }


        private static Function type = new TypeFunction("TYPE");

        private class TypeFunction : Function
        {
            public TypeFunction(String n)
                : base(n)
            {
            }

            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " argument.");
                // A boxed double gives "System.Double".
                return args[0].GetType().FullName;
            }
        }


        private static Function f3 = new Min("MIN");

        private class Min : Function
        {
            public Min(String n)
                : base(n)
            {
            }

            /// <summary>
            /// This mirrors MAX with the comparison reversed; MIN(4,2,2) returns the first 2.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                if (args == null || args.Length == 0)
                    return null;

                Object val = args[0];
                for (int i = 1; i < args.Length; i++)
                {
                    if (((IComparable)val).CompareTo((IComparable)(args[i])) > 0)
                        val = args[i];
                }
                return val;
            }
        }


        private static Function f4 = new Function4("DATE");

        private class Function4 : Function
        {
            public Function4(String n)
                : base(n)
            {
            }

            public override Object Eval(Object[] args)
            {
                // Three shapes are accepted: null args, a single empty-string argument, or three
                // to seven arguments. Any other shape throws before evaluation.
                if (args != null &&
                    !(args.Length == 1 && args[0].ToString().Equals("")) &&
                    (args.Length >= 3 && args.Length <= 7) == false)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects no argument or" + 
                                              " three to seven arguments.");

                DateTime result;
                // Three or more arguments are read as year, month, day, hour, minute, second and
                // millisecond. Null args or the single empty string fall through to the local
                // DateTime.Now.
                if (args != null && args.Length > 1)
                {
                    // Each part is parsed from its ToString form with the current culture. A
                    // double 2.0 prints as "2" and parses, but 2.5 throws FormatException.
                    int year = int.Parse(args[0].ToString());
                    int month = int.Parse(args[1].ToString());
                    int day = int.Parse(args[2].ToString());

                    int len = args.Length;
                    // Missing trailing parts default to 0, so three arguments give midnight of
                    // that day.
                    int hour = len > 3 ? int.Parse(args[3].ToString()) : 0;
                    int mn = len > 4 ? int.Parse(args[4].ToString()) : 0;
                    int second = len > 5 ? int.Parse(args[5].ToString()) : 0;
                    int ms = len > 6 ? int.Parse(args[6].ToString()) : 0;
                    // Out-of-range parts, such as month 13 or hour 24, make the DateTime
                    // constructor throw ArgumentOutOfRangeException.
                    result = new DateTime(year, month, day, 
                                          hour, mn, second, ms);
                }
                else
                    result = DateTime.Now;

                return result;
            }
        }

        #region Double functions

        /// <summary>
        /// The arc tangent of a given value taking into account the 
        /// signs of both arguments to determine the quadrant.
        /// </summary>
        private static Function df1 = new Atan2("ATAN2");

        private class Atan2 : DoubleFunction
        {
            public Atan2(String n)
                : base(n)
            {
            }

            /// <summary>
            /// The first argument is y and the second is x, as in Math.Atan2. The result is in
            /// radians within [-π, π]; ATAN2(1,-1) lands in the second quadrant at 3π/4 ≈ 2.356.
            /// </summary>
            public override double EvalDouble(Object[] args)
            {
                if (args == null || args.Length != 2)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects two and" + 
                                              " only two arguments.");
                double v1 = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
                double v2 = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                return Math.Atan2(v1, v2);
            }
        }

        /// <summary>
        /// The length of an hypothenuse computed from its coordinates
        /// (i.e. Math.sqrt(x * x + y * y)).
        /// </summary>
        private static Function df2 = new Sqrt("SQRT");

        private class Sqrt : DoubleFunction
        {
            public Sqrt(String n)
                : base(n)
            {
            }

            /// <summary>
            /// Despite its name, SQRT takes two arguments and returns the hypotenuse: SQRT(3,4) =
            /// √(9 + 16) = 5. Coordinates above about 1.3e154 make x * x overflow to infinity.
            /// </summary>
            public override double EvalDouble(Object[] args)
            {
                if (args == null || args.Length != 2)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects two and" + 
                                              " only two arguments.");
                double x = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
                double y = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                return Math.Sqrt(x * x + y * y);
            }
        }

        /// <summary>
        /// Generates a non-negative random integer.
        /// </summary>
        private static Function df3 = new Random("RANDOM");

        private class Random : DoubleFunction
        {
            public Random(String n)
                : base(n)
            {
            }

            /// <summary>
            /// Arguments are ignored. Next returns an int from 0 up to but excluding
            /// Int32.MaxValue, and it is widened to double.
            /// </summary>
            public override double EvalDouble(Object[] args)
            {
                return new System.Random().Next();
            }
        }

        /// <summary>
        /// The absolute value of a double value 
        /// (i.e. Math.abs(v)).
        /// </summary>
        private static Function uf0 = new Abs("ABS");

        private class Abs : UnaryDoubleFunction
        {
            public Abs(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Abs(v);
            }
        }

        /// <summary>
        /// The arc cosine of a given value
        /// (i.e. Math.acos(v)).
        /// </summary>
        private static Function uf1 = new Acos("ACOS");

        private class Acos : UnaryDoubleFunction
        {
            public Acos(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Inputs outside [-1, 1] return NaN, and the result is in radians.
                return Math.Acos(v);
            }
        }

        /// <summary>
        /// The arc sine of a given value
        /// (i.e. Math.asin(v)).
        /// </summary>
        private static Function uf2 = new Asin("ASIN");

        private class Asin : UnaryDoubleFunction
        {
            public Asin(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Inputs outside [-1, 1] return NaN; the result is in radians within [-π/2, π/2].
                return Math.Asin(v);
            }
        }

        /// <summary>
        /// The arc tangent of a given value
        /// (i.e. Math.atan(v)).
        /// </summary>
        private static Function uf3 = new Atan("ATAN");

        private class Atan : UnaryDoubleFunction
        {
            public Atan(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Atan(v);
            }
        }

        /// <summary>
        /// The closest double value that is greater than or equal
        /// to the argument and is equal to a mathematical integer
        /// (i.e. Math.ceiling(v)).
        /// </summary>
        private static Function uf4 = new Ceil("CEILING");

        private class Ceil : UnaryDoubleFunction
        {
            public Ceil(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Ceiling rounds toward positive infinity, so -1.5 gives -1.
                return Math.Ceiling(v);
            }
        }

        /// <summary>
        /// The cosine of a double value
        /// (i.e. Math.cos(v)).
        /// </summary>
        private static Function uf5 = new Cos("COS");

        private class Cos : UnaryDoubleFunction
        {
            public Cos(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Cos(v);
            }
        }

        /// <summary>
        /// Returns e raised to the power of a double value
        /// (i.e. Math.exp(v)).
        /// </summary>
        private static Function uf6 = new Exp("EXP");

        private class Exp : UnaryDoubleFunction
        {
            public Exp(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Inputs above about 709.78 overflow to positive infinity.
                return Math.Exp(v);
            }
        }

        /// <summary>
        /// The largest double value that is less than or equal to the 
        /// argument and is equal to a mathematical integer.
        /// (i.e. Math.floor(v)).
        /// </summary>
        private static Function uf7 = new Floor("FLOOR");

        private class Floor : UnaryDoubleFunction
        {
            public Floor(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Floor rounds toward negative infinity, so -1.5 gives -2.
                return Math.Floor(v);
            }
        }

        /// <summary>
        /// Returns the natural logarithm (base e) of a double value
        /// (i.e. Math.log(v)).
        /// </summary>
        private static Function uf8 = new Log("LOG");

        private class Log : UnaryDoubleFunction
        {
            public Log(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Log(0) is negative infinity, and a negative input gives NaN.
                return Math.Log(v);
            }
        }

        /// <summary>
        /// The double value that is closest in value 
        /// to the argument and is equal to a mathematical integer.
        /// (i.e. Math.round(v)).
        /// </summary>
        private static Function uf9 = new Rint("RINT");

        private class Rint : UnaryDoubleFunction
        {
            public Rint(String n)
                : base(n)
            {
            }
            
            public override double Eval(double v)
            {
                // Math.Round(double) rounds midpoints to the even neighbour, so 2.5 gives 2 and
                // 3.5 gives 4; RINT and ROUND therefore give the same results.
                return Math.Round(v);
            }
        }

        /// <summary>
        /// The closest integer to the argument.
        /// (i.e. Math.round(v)).
        /// </summary>
        private static Function uf10 = new Round("ROUND");

        private class Round : UnaryDoubleFunction
        {
            public Round(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                // Uses the same midpoint-to-even rounding as RINT, so ROUND(0.5) is 0.
                return Math.Round(v);
            }
        }

        /// <summary>
        /// The sine value of a double value
        /// (i.e. Math.sin(v)).
        /// </summary>
        private static Function uf11 = new Sin("SIN");

        private class Sin : UnaryDoubleFunction
        {
            public Sin(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Sin(v);
            }
        }

        /// <summary>
        /// The tangent of a double value
        /// (i.e. Math.tan(v)).
        /// </summary>
        private static Function uf13 = new Tan("TAN");

        private class Tan : UnaryDoubleFunction
        {
            public Tan(String n)
                : base(n)
            {
            }

            public override double Eval(double v)
            {
                return Math.Tan(v);
            }
        }

        /// <summary>
        /// This is the base for functions whose real work is in EvalDouble. Eval only boxes that
        /// double.
        /// </summary>
        private class DoubleFunction : Function
        {
            public DoubleFunction(String n)
                : base(n)
            {
            }

            public override Type GetNodeType()
            {
                return typeof(double);
            }

            /// <summary>
            /// Subclasses must override EvalDouble. Otherwise this Eval and Function.EvalDouble
            /// call each other until the stack overflows.
            /// </summary>
            public override Object Eval(Object[] args)
            {
                return EvalDouble(args);
            }
        }

        private class UnaryDoubleFunction : DoubleFunction
        {
            public UnaryDoubleFunction(String n)
                : base(n)
            {
            }

            public override double EvalDouble(Object[] args)
            {
                // Every unary math function shares this single-argument check, so their error text
                // differs only by name.
                if (args == null || args.Length != 1)
                    throw new FormatException("Error: function " + GetName() + 
                                              " expects one" + 
                                              " and only" + 
                                              " one argument.");
                double v;
                // The invariant culture makes the string "1.5" read as 1.5 in every locale. A null
                // argument converts to 0.
                v = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
                return Eval(v);
            }

            /// <summary>
            /// Subclasses override this with the actual operation; the base returns its input
            /// unchanged.
            /// </summary>
            public virtual double Eval(double v)
            {
                return v;
            }
        }

        #endregion


        /// <summary>
        /// This is a linear scan with a case-sensitive, ordinal match, so "weekday" returns null.
        /// If names repeat, the first registered wins. An unknown or null name returns null.
        /// </summary>
        public static Function Find(String fun)
        {
            int size = functionNodes.Count;
            for (int i = 0; i < size; i++)
            {
                if (((Function)functionNodes[i]).name.Equals(fun))
                    return (Function)functionNodes[i];
            }
            return null;
        }

        /// <summary>
        /// Every instance registers itself on construction and is never removed, so any Function
        /// created later stays findable for the life of the process.
        /// </summary>
        protected Function(String n)
        {
            this.name = n;
            functionNodes.Add(this);
        }

        public String GetName()
        {
            return name;
        }

        /// <summary>
        /// The date-part, numeric and DoubleFunction subclasses override this to report double.
        /// CONCATENATE, MAX, MIN, TYPE and DATE keep string.
        /// </summary>
        public virtual Type GetNodeType()
        {
            return typeof(string);
        }

        public virtual double EvalDouble(Object[] args)
        {
            // Converts whatever Eval returns using the invariant culture: "3.5" becomes 3.5, a
            // non-numeric string throws FormatException, and the DateTime from DATE throws
            // InvalidCastException.
            return Convert.ToDouble(Eval(args), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Receives the already-evaluated argument values, which may be null, and returns the
        /// function's result object.
        /// </summary>
        abstract public Object Eval(Object[] args);
    }
}

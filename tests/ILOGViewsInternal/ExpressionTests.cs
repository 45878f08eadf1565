/*
 * Parses text expressions with `Expression` and evaluates them against a context that supplies
 * global `$` variables and, with `ObjectEvaluationContext`, the properties of an object. The tests
 * cover operator precedence, mixed-type comparisons, functions, date literals and parse errors. In
 * a parse error, the message of the first failure is checked, and later evaluations are checked to
 * report that parsing failed.
 */
using System;
using System.Globalization;
using System.Threading;
using ILOG.Views.Internal.Expressions;
using Xunit;

namespace Tests.ILOGViewsInternal
{
    public class ExpressionTests
    {
        public class Job
        {
            public string Name { get; set; }
            public double Duration { get; set; }
            public DateTime Start { get; set; }
        }

        /// <summary>
        /// Each call gets a fresh context holding only the global `n`; the evaluation node returned
        /// through `node` is not used.
        /// </summary>
        static object Eval(string text, double n = 0)
        {
            var ctx = new DefaultEvaluationContext();
            ctx.AddGlobalVariable("n", n);
            IEvaluationNode node;
            return new Expression(text).Eval(ctx, out node);
        }

        // The job: a tooltip-like expression over an object's properties and a global variable.
        [Fact]
        public void EvaluatesAgainstObjectContext()
        {
            // Bare names read the job's properties, `$rate` reads a global, and the braces format
            // a property. Here 3 × 2 gives 6, joined to the strings. After evaluation, the state
            // is `Variable` because the result depends on the context. An expression made only of
            // literals and `pi` is constant.
            var ctx = new ObjectEvaluationContext(new Job { Name = "pack", Duration = 3, Start = new DateTime(2024, 5, 1) });
            ctx.AddGlobalVariable("rate", 2.0);
            var e = new Expression("UPPER(Name) + \": \" + {Start:yyyy-MM-dd} + \" \" + Duration * $rate");
            Assert.Equal("PACK: 2024-05-01 6", e.EvalString(ctx));
            Assert.Equal(Expression.ParseState.Variable, e.State);
            Assert.True(new Expression("2 * pi > 6").IsConstant);
        }

        // Keywords are found whatever the user's culture: in Turkish, "i" and "I" are not a case pair.
        [Fact]
        public void KeywordsAreFoundInTurkishCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                var job = new Job { Name = "pack" };
                IEvaluationNode node;
                // The keywords `this` and `PI` must be recognized under the Turkish culture. The
                // culture is restored in `finally`.
                Assert.Same(job, new Expression("this").Eval(new ObjectEvaluationContext(job), out node));
                Assert.Equal(true, Eval("PI > 3"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("10 - 2 * 3 + 1", 5.0)]
        [InlineData("2 * 3 - 4 * 5 + 6", -8.0)]
        [InlineData("2 ^ 3 * 2", 16.0)]
        [InlineData("-2 + 5", 3.0)]
        [InlineData("2 * -3", -6.0)]
        [InlineData("(1 + 2) * 3", 9.0)]
        [InlineData("7.6 % 3", 2L)]
        public void OperatorPrecedence(string text, object expected)
        {
            // For example, 10 - 2 * 3 + 1 is 10 - 6 + 1, which is 5. In "2 ^ 3 * 2", the power
            // binds first: 8 × 2 = 16. The `%` case yields a long, not a double.
            Assert.Equal(expected, Eval(text));
        }

        [Theory]
        [InlineData("1 + 2 > 2 && !false", true)]
        [InlineData("10 == \"10\"", true)]
        [InlineData("\"9\" > \"10\"", true)]
        [InlineData("$n > 3 || 1 / 0 > 0", true)]
        public void ComparisonsAndLogic(string text, bool expected)
        {
            // A number equals its text form. Two strings compare as text, so "9" sorts after "10".
            Assert.Equal(expected, Eval(text, 5));
        }

        [Theory]
        [InlineData(5, "big")]
        [InlineData(1, "small")]
        public void ConditionPicksBranch(double n, string expected)
        {
            Assert.Equal(expected, Eval("$n > 3 ? \"big\" : \"small\"", n));
        }

        [Fact]
        public void FunctionsAndDates()
        {
            // `MID` and `FIND` count from 0: "ell" starts at index 1, and "na" first occurs at
            // index 2 of "banana". A date literal plus a time span literal of one day gives the
            // next day.
            Assert.Equal("ell", Eval("MID(\"hello\", 1, 3)"));
            Assert.Equal(2.0, Eval("FIND(\"banana\", \"na\")"));
            Assert.Equal(new DateTime(2024, 5, 2), Eval("#2024-05-01# + #1.00:00:00#"));
            Assert.Equal(5.0, Eval("MAX(2, $n, 4)", 5));
            var ex = Assert.Throws<FormatException>(() => Eval("nosuch(1)"));
            Assert.Contains("cannot be bound", ex.Message);
            Assert.Throws<FormatException>(() => Eval("unknownVar + 1"));
        }

        [Theory]
        [InlineData("1 + * 2", "consecutive operators")]
        [InlineData("1 @ 2", "unknown token")]
        [InlineData("MAX(1, 2", "missing )")]
        [InlineData("1 > 0 ? 2", "expects a :")]
        [InlineData("1 2", "operator expected")]
        public void ParseErrors(string text, string message)
        {
            // After a failed parse, the state is `Error`. Evaluating the expression later throws a
            // "Parsing failed" error, even with a null context.
            var e = new Expression(text);
            Assert.Contains(message, Assert.Throws<FormatException>(() => e.Parse()).Message);
            Assert.Equal(Expression.ParseState.Error, e.State);
            Assert.Contains("Parsing failed", Assert.Throws<FormatException>(() => e.EvalString(null)).Message);
        }
    }
}

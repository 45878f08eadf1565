/*
 * Tests a duration editor, its text converter and a generic value editor. xUnit builds a fresh
 * instance for each test and disposes it afterwards, so every test runs under en-US culture and
 * the thread's earlier culture comes back after it. Stepper exposes the editor's protected button
 * and validation hooks, so tests can step and validate without a form or focus.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using ILOG.Views.Util;
using ILOG.Views.Windows.Forms;
using Xunit;

namespace Tests.ILOGViewsWindowsForms
{
    public class EditorTests : IDisposable
    {
        /// <summary>
        /// Read before the constructor replaces it, so Dispose can put back whatever culture the
        /// thread had.
        /// </summary>
        readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public EditorTests()
        {
            // Pins the culture so "2.5 days" parses and formats with a dot decimal separator on
            // any machine.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
        }

        /// <summary>Steps and validates as the buttons and focus changes do.</summary>
        class Stepper : TimeSpanUpDown
        {
            public void Up() { OnUpButtonClick(EventArgs.Empty); }
            public void Down() { OnDownButtonClick(EventArgs.Empty); }
            /// <summary>
            /// Raises Validating with a fresh CancelEventArgs; the result is true when no handler
            /// set Cancel.
            /// </summary>
            public bool Validates()
            {
                var e = new CancelEventArgs();
                OnValidating(e);
                return !e.Cancel;
            }
        }

        // The job: editing a duration; typed text is committed before a step, so the step applies
        // to what was typed, and each change is reported with its reason.
        [Fact]
        public void StepsTheTypedDuration()
        {
            var editor = new Stepper();
            ValueChangedReason last = ValueChangedReason.Programmatic;
            editor.ValueChanged += (s, e) => last = e.Reason;
            Assert.Equal("1 day", editor.Text);
            editor.Text = "2.5 days";
            // 2.5 days is 60 hours; after one Up the value is 84 hours (3.5 days), so the step
            // applies to the typed text.
            editor.Up();
            Assert.Equal(TimeSpan.FromHours(84), editor.Value);
            Assert.Equal("3.5 days", editor.Text);
            Assert.Equal(ValueChangedReason.Programmatic, last);
            editor.Text = "12 hours";
            // Stepping 12 hours down is expected to land on zero, not on a negative duration.
            editor.Down();
            Assert.Equal(TimeSpan.Zero, editor.Value);
        }

        // Text that is not a duration cancels the validation and leaves the value as it was.
        [Fact]
        public void InvalidTextCancelsValidation()
        {
            var editor = new Stepper();
            editor.Text = "soon";
            Assert.False(editor.Validates());
            // The failed validation keeps the starting value of one day.
            Assert.Equal(TimeSpan.FromDays(1), editor.Value);
            editor.Text = "3 hours";
            Assert.True(editor.Validates());
            Assert.Equal(TimeSpan.FromHours(3), editor.Value);
        }

        /// <summary>
        /// A bare number is read as days (4 gives 5760 minutes), and "1.02:00:00" is d.hh:mm:ss,
        /// which is 26 hours.
        /// </summary>
        [Theory]
        [InlineData("2.5 days", 60 * 60)]
        [InlineData("3 hours", 3 * 60)]
        [InlineData("2 weeks", 14 * 24 * 60)]
        [InlineData("90 minutes", 90)]
        [InlineData("4", 4 * 24 * 60)]
        [InlineData("1.02:00:00", 26 * 60)]
        public void ReadsDurations(string text, double minutes)
        {
            Assert.Equal(TimeSpan.FromMinutes(minutes), new PrettyTimeSpanConverter().ConvertFromString(text));
        }

        /// <summary>
        /// 36 hours is written as 1.5 days and 180 minutes as 3 hours; zero is written in days.
        /// </summary>
        [Theory]
        [InlineData(36 * 60, "1.5 days")]
        [InlineData(24 * 60, "1 day")]
        [InlineData(180, "3 hours")]
        [InlineData(45, "45 minutes")]
        [InlineData(0, "0 days")]
        public void WritesDurationsInTheLargestUnit(double minutes, string text)
        {
            Assert.Equal(text, new PrettyTimeSpanConverter().ConvertToString(TimeSpan.FromMinutes(minutes)));
        }

        // A generic editor of another type converts its text with the type's converter.
        [Fact]
        public void EditsAnyTypeThroughItsConverter()
        {
            var editor = new GenericValueEditor { EditedType = typeof(int) };
            editor.Value = 42;
            Assert.Equal("42", editor.Text);
            editor.Text = "x";
            // Unparsable text makes the wrapping cell editor's ValidateEditing throw, and the
            // editor's value stays 42.
            Assert.Throws<FormatException>(() => new DefaultTreeTableCellEditor(editor).ValidateEditing());
            Assert.Equal(42, editor.Value);
        }
    }
}

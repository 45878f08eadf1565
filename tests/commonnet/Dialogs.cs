using System;
using System.Linq;
using System.Windows.Forms;

namespace Tests.commonnet
{
    /// <summary>
    /// Answers the modal forms a test opens, in turn: a timer hands the topmost visible form to
    /// the next step until a step takes it, and the step's action runs from the form's message
    /// loop (a timer doesn't tick again while its own tick runs, so a form the action opens would
    /// go unanswered). After 20 s the topmost modal form is closed at each tick, so a test that
    /// goes wrong ends.
    /// </summary>
    internal static class Dialogs
    {
        /// <summary>Runs open, which shows the first form, and answers the steps; the number of steps taken.</summary>
        public static int Answer(Action open, params Func<Form, Action>[] steps)
        {
            int taken = 0;
            bool pending = false;
            DateTime end = DateTime.Now.AddSeconds(20);
            using (Timer t = new Timer())
            {
                t.Interval = 100;
                t.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null || pending) return;
                    if (DateTime.Now > end) { if (top.Modal) top.Close(); return; }
                    Action act = (taken < steps.Length) ? steps[taken](top) : null;
                    if (act == null) return;
                    taken++;
                    pending = true;
                    top.BeginInvoke((Action)(() => { pending = false; act(); }));
                };
                t.Start();
                open();
            }
            return taken;
        }

        /// <summary>A step that acts on a form of type T.</summary>
        public static Func<Form, Action> On<T>(Action<T> act) where T : Form
        {
            return f => (f is T) ? () => act((T)f) : (Action)null;
        }

        /// <summary>A step that presses a message box's button.</summary>
        public static Func<Form, Action> Press(string button)
        {
            return f => (f.GetType().DeclaringType == typeof(MessageBox)) ? () => Click(f, button) : (Action)null;
        }

        /// <summary>A step that answers a file dialog with the name answer gives for the one it
        /// suggests (null: cancels).</summary>
        public static Func<Form, Action> File(Func<string, string> answer)
        {
            return f =>
            {
                // the name box (its type list is a drop-down list)
                ComboBox name = f.Controls.OfType<ComboBox>().FirstOrDefault(x => x.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || f.AcceptButton == null) return null;
                return () =>
                {
                    string to = answer(name.Text);
                    if (to == null) { f.Close(); return; }
                    name.Text = to;
                    ((Button)f.AcceptButton).PerformClick();
                };
            };
        }

        /// <summary>Clicks the form's button of that name (or text).</summary>
        public static void Click(Form f, string button)
        {
            (f.Controls.Find(button, true).OfType<Button>().FirstOrDefault()
                ?? f.Controls.OfType<Button>().First(c => c.Text == button)).PerformClick();
        }

        /// <summary>The form's control of that name.</summary>
        public static Control Field(Form f, string name)
        {
            return f.Controls.Find(name, true)[0];
        }
    }
}

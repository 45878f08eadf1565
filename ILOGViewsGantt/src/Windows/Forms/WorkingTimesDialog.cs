/*
 * Edits the working times of a week on a clone of a calendar, so nothing reaches the calendar
 * until ApplyCalendarModification copies the clone back. Selecting a day loads it into the three
 * radio buttons and the times box. Checking a button writes the matching setting into the clone at
 * once, and the times box is parsed into the clone when it is validated or when its button is
 * checked. The _updating flag keeps the button changes made by ShowDay from being taken as user
 * edits. Times are parsed and formatted as invariant hh:mm pairs separated by semicolons.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// A dialog that edits the working times of each day of the week of a
    /// <see cref="WorkCalendar"/>: the default times, a nonworking day, or times of its own.
    /// </summary>
    /// <remarks>
    /// The dialog works on a copy of <see cref="Calendar"/>; <see cref="ApplyCalendarModification"/>
    /// copies the edited days into the calendar. Times are written as <c>08:00-12:00; 13:00-17:00</c>.
    /// </remarks>
    [Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
    public class WorkingTimesDialog : Form
    {
        /// <summary>
        /// The calendar passed in; it is not changed until ApplyCalendarModification.
        /// </summary>
        private WorkCalendar _calendar;
        /// <summary>
        /// The clone that receives every edit. It is null when no calendar is set, and then
        /// ShowDay, ModeChanged and TimesValidating do nothing.
        /// </summary>
        private WorkCalendar _edited;
        private bool _updating;

        private ListBox _days = new ListBox();
        private RadioButton _default = new RadioButton();
        private RadioButton _nonWorking = new RadioButton();
        private RadioButton _ownTimes = new RadioButton();
        private TextBox _times = new TextBox();
        private Label _error = new Label();
        private Button _ok = new Button();
        private Button _cancel = new Button();

        /// <summary>
        /// Creates the dialog.
        /// </summary>
        public WorkingTimesDialog()
        {
            Text = "Working Times";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 230);

            _days.SetBounds(10, 10, 130, 170);
            // Days are added in enum order, so a list index equals its DayOfWeek value: index 0 is
            // Sunday.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                _days.Items.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day));
            _days.SelectedIndexChanged += new EventHandler(DayChanged);

            _default.Text = "Use default working times";
            _default.SetBounds(150, 10, 260, 22);
            _nonWorking.Text = "Nonworking day";
            _nonWorking.SetBounds(150, 35, 260, 22);
            _ownTimes.Text = "Working times:";
            _ownTimes.SetBounds(150, 60, 260, 22);
            _default.CheckedChanged += new EventHandler(ModeChanged);
            _nonWorking.CheckedChanged += new EventHandler(ModeChanged);
            _ownTimes.CheckedChanged += new EventHandler(ModeChanged);

            _times.SetBounds(170, 85, 240, 22);
            _times.Validating += new CancelEventHandler(TimesValidating);
            _error.SetBounds(170, 112, 240, 60);
            _error.ForeColor = Color.Red;

            _ok.Text = "OK";
            _ok.SetBounds(250, 195, 75, 25);
            _ok.DialogResult = DialogResult.OK;
            _cancel.Text = "Cancel";
            _cancel.SetBounds(335, 195, 75, 25);
            _cancel.DialogResult = DialogResult.Cancel;
            // Cancel skips validation, so a wrong times text does not keep the dialog from
            // closing.
            _cancel.CausesValidation = false;
            AcceptButton = _ok;
            CancelButton = _cancel;

            Controls.AddRange(new Control[] {
                _days, _default, _nonWorking, _ownTimes, _times, _error, _ok, _cancel });
        }

        /// <summary>
        /// Gets or sets the calendar whose working times are edited.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WorkCalendar Calendar
        {
            get { return _calendar; }
            set
            {
                _calendar = value;
                // Edits go to a clone, so a cancelled dialog leaves the calendar as it was.
                _edited = value == null ? null : (WorkCalendar)value.Clone();
                _error.Text = string.Empty;
                // Setting a new index raises DayChanged, which calls ShowDay. When the index is
                // already 0 no event fires, so ShowDay is called directly.
                if (_days.SelectedIndex != 0)
                    _days.SelectedIndex = 0;
                else
                    ShowDay();
            }
        }

        /// <summary>
        /// Copies the working times edited in the dialog into <see cref="Calendar"/>.
        /// </summary>
        public void ApplyCalendarModification()
        {
            if (_calendar != null && _edited != null)
                _calendar.CopyFrom(_edited);
        }

        private DayOfWeek SelectedDay
        {
            // With no selection SelectedIndex is -1, which is read as Sunday (0).
            get { return (DayOfWeek)Math.Max(0, _days.SelectedIndex); }
        }

        private void DayChanged(object sender, EventArgs e)
        {
            ShowDay();
        }

        private void ShowDay()
        {
            if (_edited == null)
                return;
            DayOfWeek day = SelectedDay;
            _updating = true;
            try
            {
                _default.Checked = _edited.IsDefaultWorkingDay(day);
                // Exactly one button ends up checked: default comes first, then nonworking, then
                // own times.
                _nonWorking.Checked = !_default.Checked && !_edited.IsWorkingDay(day);
                _ownTimes.Checked = !_default.Checked && !_nonWorking.Checked;
                // A nonworking day shows an empty box.
                _times.Text = _edited.IsWorkingDay(day) ? FormatTimes(_edited.GetWorkingTimes(day)) : string.Empty;
                _times.Enabled = _ownTimes.Checked;
            }
            finally
            {
                _updating = false;
            }
        }

        private void ModeChanged(object sender, EventArgs e)
        {
            RadioButton button = (RadioButton)sender;
            // Unchecking a button also raises CheckedChanged; only the newly checked button acts,
            // so each switch is handled once.
            if (_updating || _edited == null || !button.Checked)
                return;
            DayOfWeek day = SelectedDay;
            _error.Text = string.Empty;
            if (button == _default)
                _edited.ResetToDefault(day);
            else if (button == _nonWorking)
                _edited.SetNonWorking(day);
            else if (_times.Text.Trim().Length == 0)
                _edited.SetWorkingTimes(day, WorkCalendar.Standard.GetWorkingTimes(DayOfWeek.Monday));
            else
                ApplyTimes();
            ShowDay();
        }

        private void TimesValidating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps the focus in the times box until its text parses.
            if (_edited != null && _ownTimes.Checked && !ApplyTimes())
                e.Cancel = true;
        }

        /// <summary>
        /// Sets the times typed for the selected day; a wrong text is reported and changes nothing.
        /// </summary>
        private bool ApplyTimes()
        {
            try
            {
                _edited.SetWorkingTimes(SelectedDay, ParseTimes(_times.Text));
                _error.Text = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                // Only format, argument and overflow errors are shown as a message; any other
                // exception is rethrown.
                if (ex is FormatException || ex is ArgumentException || ex is OverflowException)
                {
                    _error.Text = ex.Message;
                    return false;
                }
                throw;
            }
        }

        internal static string FormatTimes(WorkingTime[] times)
        {
            string[] parts = new string[times.Length];
            for (int i = 0; i < times.Length; i++)
                parts[i] = FormatTime(times[i].StartTime) + "-" + FormatTime(times[i].EndTime);
            return string.Join("; ", parts);
        }

        private static string FormatTime(TimeSpan time)
        {
            // TotalHours keeps a whole day in the hour field: a one day span is written 24:00, not
            // 00:00.
            return ((int)time.TotalHours).ToString("00", CultureInfo.InvariantCulture) + ":"
                + time.Minutes.ToString("00", CultureInfo.InvariantCulture);
        }

        internal static WorkingTime[] ParseTimes(string text)
        {
            ArrayList times = new ArrayList();
            foreach (string part in text.Split(';'))
            {
                // Empty parts are skipped, so a trailing semicolon is accepted and an empty text
                // gives no working times.
                if (part.Trim().Length == 0)
                    continue;
                string[] bounds = part.Split('-');
                // A part must hold exactly one '-': "08:00-12:00" splits into two bounds.
                if (bounds.Length != 2)
                    throw new FormatException("A working time is written start-end, as 08:00-12:00.");
                times.Add(new WorkingTime(ParseTime(bounds[0]), ParseTime(bounds[1])));
            }
            return (WorkingTime[])times.ToArray(typeof(WorkingTime));
        }

        private static TimeSpan ParseTime(string text)
        {
            string[] hm = text.Trim().Split(':');
            if (hm.Length != 2)
                throw new FormatException("A time is written hh:mm, as 08:00.");
            // int.Parse throws FormatException or OverflowException on a bad number. The TimeSpan
            // constructor carries hours and minutes past their usual range, so "25:70" becomes 26
            // hours 10 minutes.
            return new TimeSpan(int.Parse(hm[0], CultureInfo.InvariantCulture),
                                int.Parse(hm[1], CultureInfo.InvariantCulture), 0);
        }
    }
}

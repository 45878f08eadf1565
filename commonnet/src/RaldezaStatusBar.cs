/*
 * Keeps one shared status (a message, its kind, a percentage or a moving progress, and the
 * progress text) in static fields guarded by a single lock, and copies it into every open
 * RaldezaStatusBar. Each static setter changes the fields under the lock and then calls
 * RefreshAll, which refreshes each registered bar. Refresh moves itself onto the bar's own thread
 * with BeginInvoke when needed, reads the fields under the lock and writes them to the label and
 * to the StatusBarPartsProgress. A bar adds itself to the list when it is built and removes itself
 * when disposed. StatusBarPartsProgress paints its own fill, and while Infinite is set a 100 ms
 * timer moves the block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using StatusBarProgress;

namespace commonnet
{
    /// <summary>
    /// The program's status bar: a message (coloured by its StatusMsgType) and a progress part.
    /// Any part of the program writes to it through the static methods, from any thread; every
    /// status bar that is open shows the same message and progress.
    /// </summary>
    public class RaldezaStatusBar : UserControl
    {
        /// <summary>
        /// One lock guards both the list of bars and the five state fields, so a refresh never
        /// mixes a message with the progress of a different update.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly List<RaldezaStatusBar> _bars = new List<RaldezaStatusBar>();
        private static string _text = "";
        private static StatusMsgType _type = StatusMsgType.Info;
        /// <summary>
        /// Any negative value hides the progress part, because Refresh shows it only when the
        /// progress is infinite or the percentage is at least 0.
        /// </summary>
        private static int _percent = -1;       // -1: no progress shown
        private static bool _infinite = false;
        private static string _progressText = "";

        private Label lblMessage;
        private StatusBarPartsProgress progress;

        public RaldezaStatusBar()
        {
            this.lblMessage = new Label();
            this.progress = new StatusBarPartsProgress();
            this.SuspendLayout();

            this.lblMessage.Dock = DockStyle.Fill;
            this.lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Name = "lblMessage";

            this.progress.Dock = DockStyle.Right;
            this.progress.Width = 260;
            this.progress.Name = "progress";
            this.progress.Visible = false;

            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progress);
            this.Dock = DockStyle.Bottom;
            this.Height = 24;
            this.ResumeLayout(false);

            // The bar is registered only after its child controls exist, because a refresh from
            // another thread may reach it as soon as it is in the list.
            lock (_lock)
            {
                _bars.Add(this);
            }
            // Shows at once whatever message and progress were set before this bar existed.
            Refresh(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the bar before base.Dispose keeps later RefreshAll calls from reaching it;
            // a refresh that has already copied the list is stopped by the IsDisposed check in
            // Refresh.
            lock (_lock)
            {
                _bars.Remove(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>Shows a message and ends any progress.</summary>
        public static void SetStatusText(string text, StatusMsgType type)
        {
            lock (_lock)
            {
                _text = text ?? "";
                _type = type;
                _percent = -1;
                _infinite = false;
                _progressText = "";
            }
            RefreshAll();
        }

        /// <summary>Shows a message and leaves the progress as it is.</summary>
        public static void SetOnlyStatusText(string text, StatusMsgType type)
        {
            lock (_lock)
            {
                _text = text ?? "";
                _type = type;
            }
            RefreshAll();
        }

        /// <summary>
        /// Shows the engine's last message; one that starts with "error" or "warning" is shown as
        /// such. An empty message leaves the bar as it is.
        /// </summary>
        public static void UpdateLastMessage(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return;
            }
            // For example, "  Error: no file" becomes "error: no file" and is shown as an Error;
            // "Warnings follow" also starts with "warning" and is shown as a Warning.
            string lower = text.TrimStart().ToLowerInvariant();
            StatusMsgType type = lower.StartsWith("error") ? StatusMsgType.Error
                : lower.StartsWith("warning") ? StatusMsgType.Warning : StatusMsgType.Info;
            SetOnlyStatusText(text, type);
        }

        /// <summary>
        /// Told of each progress SetProgress shows (the main window puts it in its title while
        /// minimized); raised on the thread that called SetProgress.
        /// </summary>
        public delegate void ProgressEventHandler(int percentage, string msg);
        public static event ProgressEventHandler ProgressEvent;

        /// <summary>Shows the progress of a task (0 to 100) with its description.</summary>
        public static void SetProgress(int percent, string description)
        {
            lock (_lock)
            {
                // The stored value is clamped (150 becomes 100, -5 becomes 0), but the event below
                // receives the caller's unclamped percent.
                _percent = Math.Max(0, Math.Min(100, percent));
                _infinite = false;
                _progressText = description ?? "";
            }
            RefreshAll();
            // The event is copied to a local so that an unsubscribe between the null check and the
            // call cannot leave a null handler; the handler runs outside the lock.
            ProgressEventHandler handler = ProgressEvent;
            if (handler != null)
            {
                handler(percent, description ?? "");
            }
        }

        /// <summary>Shows a moving progress for a task of unknown length.</summary>
        public static void StartInfiniteProgress(string description)
        {
            lock (_lock)
            {
                _infinite = true;
                // While _infinite is set, OnPaint ignores the percentage; the 0 only makes Refresh
                // show the progress part.
                _percent = 0;
                _progressText = description ?? "";
            }
            RefreshAll();
        }

        public static void StopInfiniteProgress()
        {
            lock (_lock)
            {
                // The progress is cleared only when it is a moving one, so a fixed percentage set
                // by SetProgress survives this call.
                if (_infinite)
                {
                    _infinite = false;
                    _percent = -1;
                    _progressText = "";
                }
            }
            RefreshAll();
        }

        /// <summary>Clears the message and the progress.</summary>
        public static void ClearAll()
        {
            lock (_lock)
            {
                _text = "";
                _type = StatusMsgType.Info;
                _percent = -1;
                _infinite = false;
                _progressText = "";
            }
            RefreshAll();
        }

        /// <summary>The message shown and its kind.</summary>
        public static void GetStatusText(ref string text, ref StatusMsgType type)
        {
            lock (_lock)
            {
                text = _text;
                type = _type;
            }
        }

        private static void RefreshAll()
        {
            RaldezaStatusBar[] bars;
            lock (_lock)
            {
                // The list is copied under the lock and refreshed outside it, so a bar that is
                // built or disposed during the loop cannot change the collection being enumerated.
                bars = _bars.ToArray();
            }
            foreach (RaldezaStatusBar bar in bars)
            {
                Refresh(bar);
            }
        }

        private static void Refresh(RaldezaStatusBar bar)
        {
            if (bar.IsDisposed)
            {
                return;
            }
            // The queued call reads the fields again when it runs, so after several quick updates
            // the bar shows the latest state.
            if (bar.InvokeRequired)
            {
                // BeginInvoke throws InvalidOperationException when the control has no window
                // handle; in that case the update is dropped.
                try
                {
                    bar.BeginInvoke(new MethodInvoker(delegate { Refresh(bar); }));
                }
                catch (InvalidOperationException)
                {
                    // the window is going away
                }
                return;
            }

            string text;
            StatusMsgType type;
            int percent;
            bool infinite;
            string progressText;
            // All five fields are read in one lock so the bar shows a single consistent update.
            lock (_lock)
            {
                text = _text;
                type = _type;
                percent = _percent;
                infinite = _infinite;
                progressText = _progressText;
            }

            bar.lblMessage.Text = text;
            bar.lblMessage.ForeColor = (type == StatusMsgType.Error) ? Color.FromArgb(192, 0, 0)
                : (type == StatusMsgType.Warning) ? Color.FromArgb(160, 96, 0) : SystemColors.ControlText;
            bar.progress.Visible = infinite || percent >= 0;
            bar.progress.Infinite = infinite;
            // The Max turns the -1 that means "hidden" into 0, so the hidden control never holds a
            // negative percentage.
            bar.progress.Percent = Math.Max(percent, 0);
            bar.progress.Text = progressText;
        }
    }
}

namespace StatusBarProgress
{
    /// <summary>
    /// The progress part of the status bar: a bar filled to Percent (or moving, when Infinite)
    /// with the task's text over it.
    /// </summary>
    public class StatusBarPartsProgress : Control
    {
        private int _percent;
        private bool _infinite;
        private int _phase;
        private Timer _timer;

        public StatusBarPartsProgress()
        {
            // With these styles OnPaint does all the drawing, double buffering keeps the moving
            // block from flickering, and every resize repaints the control.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _timer = new Timer();
            _timer.Interval = 100;
            // The phase advances by 4 on each 100 ms tick and wraps at 100, so one sweep across
            // the bar takes 25 ticks, about 2.5 s.
            _timer.Tick += delegate { _phase = (_phase + 4) % 100; Invalidate(); };
        }

        public int Percent
        {
            get { return _percent; }
            set { _percent = Math.Max(0, Math.Min(100, value)); Invalidate(); }
        }

        public bool Infinite
        {
            get { return _infinite; }
            set
            {
                _infinite = value;
                // The timer runs only while the progress is moving, so a fixed percentage causes
                // no repaints.
                _timer.Enabled = value;
                Invalidate();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The rectangle is inset inside the control; at the status bar's width of 260 it is
            // 257 pixels wide.
            Rectangle r = new Rectangle(1, 2, Width - 3, Height - 5);
            g.Clear(BackColor);
            using (SolidBrush fill = new SolidBrush(Color.FromArgb(90, 160, 90)))
            {
                if (_infinite)
                {
                    int w = r.Width / 4;
                    // The block is a quarter of the width and slides over the remaining space; for
                    // a width of 200, w is 50 and phase 48 gives x = 1 + 150 * 48 / 100 = 73.
                    int x = r.X + (r.Width - w) * _phase / 100;
                    g.FillRectangle(fill, x, r.Y, w, r.Height);
                }
                else
                {
                    // Integer arithmetic truncates the fill; for a width of 257 and 40 percent,
                    // 257 * 40 / 100 = 102 pixels.
                    g.FillRectangle(fill, r.X, r.Y, r.Width * _percent / 100, r.Height);
                }
            }
            g.DrawRectangle(SystemPens.ControlDark, r);
            TextRenderer.DrawText(g, Text, Font, r, ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

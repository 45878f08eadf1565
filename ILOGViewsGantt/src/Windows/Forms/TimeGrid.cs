using System;
using System.Drawing;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// The base class to represent grids on a <see cref="T:ILOG.Views.Gantt.Windows.Forms.TimeControl"/>.
    /// </summary>
    [DesignTimeVisible(false), Designer("ILOG.Views.Gantt.Windows.Forms.Design.TimeGridDesigner"), TypeConverter("ILOG.Views.Gantt.Windows.Forms.Design.TimeGridConverter"), ToolboxItem(false)]
    public abstract class TimeGrid : Component 
    {
        private bool _visible = true;
        private TimeControl _timeControl;
        private bool _showOnTop;

        /// <summary>
        /// The method responsible for the painting of the grid.
        /// </summary>
        /// <param name="g">The graphics context to use to draw
        /// the grid.</param>
        /// <param name="rect">The location where the grid is to be drawn.
        /// </param>
        protected internal abstract void Paint(Graphics g, RectangleF rect);

        /// <summary>
        /// Occurs when the grid changes.
        /// </summary>
        [Description("Occurs when the grid changes.")]
        public event EventHandler TimeGridChanged;

        /// <summary>
        /// Gets the time control.
        /// </summary>
        [Browsable(false)]
        public TimeControl TimeControl {
            get {
                return _timeControl;
            }
        }

        /// <summary>
        /// Set by the owning control. Until then, location queries return -1 and change
        /// notifications reach only event subscribers.
        /// </summary>
        internal void SetTimeControl(TimeControl value)
        {
            _timeControl = value;
        }

        /// <summary>
        /// Gets or sets whether this grid is visible or not.
        /// </summary>
        [DefaultValue(true), Category("Appearance"), Description("Indicating whether the grid should be painted.")]
        public bool Visible 
        {
            get 
            {
                return _visible;
            }
            set 
            {
                // The equality check stops repeated assignments from raising redundant change
                // notifications and repaints.
                if (value != _visible) 
                {
                    _visible = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets/sets Show On Top.
        /// </summary>
        [DefaultValue(false), Category("Appearance"), Description("Indicating whether the grid should be a front grid.")]
        public bool ShowOnTop {
            get {
                return _showOnTop;
            }
            set {
                if (value != _showOnTop)
                {
                    _showOnTop = value;
                    OnTimeGridChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text direction
        /// is right-to-left (<see langword="true"/>) or left-to-right (<see langword="false"/>).
        /// </summary>
        /// <value>
        /// A value indicating whether to direction is
        /// right-to-left (<see langword="true"/>) or left-to-right (<see langword="false"/>).
        /// </value>
        protected bool RightToLeft {
            get {
                if (_timeControl == null)
                    return false;
                return _timeControl.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Converts time to pixel location.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <returns>the corresponding pixel location</returns>
        internal double GetLocation(DateTime time)
        {
            // -1 is the sentinel for "no control attached", not a real pixel position.
            if (_timeControl == null)
                return -1;
            return _timeControl.GetLocation(time);
        }

        /// <summary>
        /// Raises the TimeGridChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing the event data.</param>
        protected virtual void OnTimeGridChanged(System.EventArgs e)
        {
            // The owning control is told first, before outside subscribers are notified.
            if (_timeControl != null)
                _timeControl.TimeGridChanged(this);
            if (TimeGridChanged != null)
                TimeGridChanged(this, e);
        }
    }
}

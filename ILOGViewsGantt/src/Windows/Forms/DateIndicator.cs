using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// <para>Objects of this class represent vertical markings on the 
    /// time axis that are displayed in <see cref="TimeGrid"/> objects.</para></summary>
    /// 
    /// <remarks>
    /// <para>[This documentation is preliminary and is subject to change.]</para>
    /// </remarks>
    
    [TypeConverter("ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorConverter")]
    public class DateIndicator
    {
        /// <summary>
        /// This is set by the owning collection and is null while detached. While null, Invalidate
        /// and Paint do nothing.
        /// </summary>
        private TimeControl _timeControl;
        private Color _color = SystemColors.WindowText;
        /// <summary>
        /// Zero ticks is DateTime.MinValue, the time until a value is set.
        /// </summary>
        private DateTime _time = new DateTime(0);
        private DashStyle _dashStyle = DashStyle.Dot;

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public DateIndicator()
        {
        }

        /// <summary>
        /// <para>Gets or sets the color of the date indicator line.</para>
        /// </summary>
        [DefaultValue(typeof(Color), "WindowText")]
        public Color Color
        {
            get { return _color; }
            set
            {
                if (!value.Equals(_color))
                {
                    _color = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// <para>Gets or sets the date used by the date indicator.</para>
        /// </summary>
        public virtual DateTime Time
        {
            get { return _time; }
            set
            {
                // Invalidating before and after the change repaints both the old and the new line
                // positions.
                if (value != _time)
                {
                    Invalidate();
                    _time = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// <para>Gets or sets the dash style of the date indicator line.</para>
        /// </summary>
        [DefaultValue(DashStyle.Dot)]
        public DashStyle DashStyle
        {
            get
            {
                return _dashStyle;
            }
            set
            {
                if (value != _dashStyle)
                {
                    _dashStyle = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// <para>Returns the time control to which this indicator belongs, or 
        /// <b>null</b>.</para>
        /// </summary>
        [Browsable(false)]
        public TimeControl TimeControl
        {
            get { return _timeControl; }
        }

        /// <summary>
        /// <para>Sets the time control holding this indicator.</para>
        /// </summary>
        /// <param name="tc"> The time control is defined. A null value tells this 
        /// date indicator that it no longer belongs to a time control.
        /// </param>
        protected internal virtual void SetTimeControl(TimeControl tc)
        {
            _timeControl = tc;
        }


        /// <summary>
        /// <para>Calls Invalidate in the timne control where the indicator is located, 
        /// for the rectangle where the indicator is painted.</para>
        /// </summary>
        public void Invalidate()
        {
            // A detached indicator has no position to repaint.
            if (TimeControl == null)
            {
                return;
            }
            Rectangle trect = TimeControl.TimeRectangle;
            // The location is floored to a pixel column, and a 3-pixel strip centred on it is
            // invalidated over the full time rectangle height. For example, 120.7 gives x = 120,
            // so the strip covers 119 to 121.
            int tmp = (int) Math.Floor(TimeControl.GetLocation(Time));
            Rectangle rect = new Rectangle(tmp-1, trect.Y, 3, trect.Height);
            TimeControl.InternalInvalidate(rect);
        }
        
        /// <summary>
        /// <para>Paints a date indicator in the specified graphics context.</para>
        /// </summary>
        /// <param name="g">The graphics context in which to paint the indicator.</param>
        /// <param name="rect">The rectangle in which to paint the indicator.
        ///</param>
        public virtual void Paint(Graphics g, RectangleF rect)
        {
            if (TimeControl == null)
            {
                return;
            }
            // This floors the same way as Invalidate, so the drawn column always lies inside the
            // invalidated strip.
            int x = (int) Math.Floor(TimeControl.GetLocation(Time));
            // Both ends are inclusive. A time outside the rectangle horizontally draws nothing.
            if ((x >= rect.X) && (x <= rect.Right))
            {
                // A new pen is created and disposed on each paint.
                using (Pen pen = new Pen(_color))
                {
                    pen.DashStyle = DashStyle;
                    g.DrawLine(pen, x, rect.Y, x, rect.Bottom);
                }
            }
        }
    }

    /// <summary>
    /// <para>This class is the type of collection objects used to store objects of 
    /// type <see cref="DateIndicator"/></para>
    /// </summary>
    /// 
    /// <remarks>
    /// <para> [This documentation is preliminary and is subject to change.] </para>
    /// </remarks>
    /// 
    public class DateIndicatorCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// This is the control given to indicators as they are inserted. It is null for collections
        /// built with the parameterless constructor.
        /// </summary>
        private TimeControl _control;

        internal DateIndicatorCollection()
        {
            _control = null;
        }

        internal DateIndicatorCollection(TimeControl timeControl)
        {
            _control = timeControl;
        }

        /// <summary>
        /// This moves every existing indicator to the new control, or detaches them all when given
        /// null.
        /// </summary>
        internal void SetTimeControl(TimeControl control)
        {
            _control = control;
            foreach (DateIndicator item in this)
            {
                item.SetTimeControl(control);
            }
        }

        /// <summary>
        /// <para>Gets or sets the date indicator at the specified index in this 
        /// collection.</para>
        /// </summary>
        /// <param name="index">The index of the date indicator to get or set.
        ///</param>
        ///  
        /// <returns>Returns the date indicator at the specified index.</returns>
        
        public DateIndicator this[int index]
        {
            get { return (DateIndicator) List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// <para>Adds a date indicator at the end of this collection.</para>
        /// </summary>
        /// <param name="value">The date indicator to be added to the collection.
        ///</param>
        ///  
        /// <returns>Returns the index of the item in the collection that was added.
        ///</returns>
        public int Add(DateIndicator value)
        {
            return List.Add(value);
        }

        /// <summary>
        /// <para>Determines if a date indicator exists in this collection.</para>
        /// </summary>
        /// <param name="value">The date indicator to look for in the collection.
        ///</param>
        ///  
        /// <returns><b>true</b> if the specified date indicator is found in the 
        /// collection; <b>false</b> otherwise.</returns>
        public bool Contains(DateIndicator value)
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copies this collection to an array.
        /// </summary>
        /// <param name="array">The destination array to which to copy the collection.
        ///</param>
        ///  
        /// <param name="index">The zero-based index at which to begin the copy.
        ///</param>
        public void CopyTo(DateIndicator[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// <para>Returns the zero-based index in this collection of a given date 
        /// indicator.</para>
        /// </summary>
        /// <param name="value">The date indicator for which to returns its location 
        /// in the collection.</param>
        ///  
        /// <returns>Returns the zero-based index of the specified date indicator, 
        /// or -1 if the date indicator is not found in the collection.</returns>
        public int IndexOf(DateIndicator value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// <para>Inserts a date indicator into this collection at the specified index.
        /// </para></summary>
        /// <param name="index">The index at which to insert the date indicator in 
        /// the collection..</param>
        /// <param name="value">The date indicator to insert.</param>
        public void Insert(int index, DateIndicator value)
        {
            List.Insert(index, value);
        }

        /// <summary>
        /// Removes a specific date indicator from this collection.
        /// </summary>
        /// <param name="value">The date indicator to remove.</param>
        public void Remove(DateIndicator value)
        {
            List.Remove(value);
        }

        /// <summary>
        /// Perform additional custom processes when clearing the contents of the 
        /// collection.
        /// </summary>
        protected override void OnClear()
        {
            // Each item is detached before the list is emptied, so no indicator keeps a reference
            // to the control.
            foreach (DateIndicator item in this)
            {
                item.SetTimeControl(null);
            }
            base.OnClear();
        }

        /// <summary>
        /// Performs additional custom processes when inserting a new element into 
        /// the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which to insert value.
        ///</param>
        ///  
        /// <param name="value">The new date indicator to be inserted.</param>
        protected override void OnInsert(int index, object value)
        {
            ((DateIndicator) value).SetTimeControl(_control);
            // The cast runs before insertion, so a null or a non-DateIndicator value throws and
            // the list stays unchanged.
            base.OnInsert(index, value);
        }

        /// <summary>
        /// Performs additional custom processes when removing an element from 
        /// the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which value can be found.
        /// </param>
        /// 
        /// <param name="value">The date indicator to be removed.</param>
        protected override void OnRemove(int index, object value)
        {
            ((DateIndicator) value).SetTimeControl(null);
            // The removed indicator no longer refers to this collection's control.
            base.OnRemove(index, value);
        }

        /// <summary>
        /// Perform additional custom processes when setting a value in the collection.
        /// </summary>
        /// <param name="index">The zero-based index at which oldValue can be found.
        ///</param>
        ///  
        /// <param name="oldvalue">The date indicator to replace with newValue.</param>
        /// <param name="newvalue">The new value of the date indicator at index.
        ///</param>
        protected override void OnSet(int index, object oldvalue, object newvalue)
        {
            // Detaching before attaching means that setting the same indicator at its own index
            // leaves it attached.
            base.OnSet(index, oldvalue, newvalue);
            ((DateIndicator) oldvalue).SetTimeControl(null);
            ((DateIndicator) newvalue).SetTimeControl(_control);
        }
    }

    /// <summary>
    /// <para>Objects of this class represent a <see cref="DateIndicator"/>
    /// typically used to mark the current date. Whenever 
    /// attached to a time control, the indicator value is automatically 
    /// updated at a fixed interval, except when it is set to <b>null</b>.</para>
    /// </summary>
    /// 
    /// <remarks>
    /// <para> [This documentation is preliminary and is subject to change.] </para>
    /// </remarks>
    /// 
    public class CurrentDateIndicator : DateIndicator
    {
        /// <summary>
        /// The timer is started on attach and stopped on detach, so a detached indicator does not
        /// tick.
        /// </summary>
        private CurrentDateTimer _timer;

        /// <summary>
        /// This is a Windows Forms timer, so ticks run on the UI thread that owns the control.
        /// </summary>
        private class CurrentDateTimer : Timer
        {
            private CurrentDateIndicator _indicator;

            public CurrentDateTimer(CurrentDateIndicator indicator)
            {
                _indicator = indicator;
            }

            protected override void OnTick(EventArgs e)
            {
                // Each tick moves the line to the current time, and the Time setter repaints the
                // old and new positions.
                _indicator.Time = DateTime.Now;
            }
        }
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public CurrentDateIndicator()
        {
            // The timer must exist before UpdateInterval is set, because that property reads and
            // writes the timer.
            _timer = new CurrentDateTimer(this);
            Time = System.DateTime.Now;
            // 60000 ms is one minute between updates.
            UpdateInterval = 60000;
            
        }

        #region DateIndicator override
        /// <summary>
        /// Overrides the temporal value of the current date indicator.
        /// </summary>
        /// <remarks>Not available in designer or serialization because the property has 
        /// the value of the current date.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override DateTime Time
        {
            // Hidden from serialization and the grid because the value is replaced with the
            // current time on every attach and tick.
            get
            {
                return base.Time;
            }
            set
            {
                base.Time = value;
            }
        }

        /// <summary>
        /// Hook to detect when the indicator is added to a time control.
        /// </summary>
        /// <param name="tc">The time control that is using this indicator.</param>
        protected internal override void SetTimeControl(TimeControl tc)
        {
            // The base is called first so the Time assignment below invalidates against the new
            // control.
            base.SetTimeControl(tc);
            Time = System.DateTime.Now;
            // Detaching stops updates. Attaching, or moving to another control, restarts them.
            if (tc == null)
            {
                _timer.Stop();
            }
            else
            {
                _timer.Start();
            }
        }

        #endregion DateIndicator override

        #region "CurrentDateIndicator properties"

        /// <summary>
        /// Properties that defines the time laps between two updates of the 
        /// indicator.
        /// </summary>
        [DefaultValue(60000)]
        public int UpdateInterval
        {
            // The interval is in milliseconds. The Windows Forms timer rejects values below 1 with
            // ArgumentOutOfRangeException.
            get { return _timer.Interval; }

            set
            {
                _timer.Interval = value;
            }
        }
        #endregion
    }

}

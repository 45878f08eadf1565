using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ILOG.Views;
using ILOG.Views.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// TimeGrid collection for <c>TimeControl</c>.
    /// </summary>
    /// <remarks>
    /// TimeGrid collections are created internally by the time control instance
    /// using the non-public constructors.
    /// </remarks>
    [Serializable]
    [DesignerSerializer("ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionSerializer", typeof(CodeDomSerializer))]
    public class TimeGridCollection : CollectionBase
    {

        #region Constructors

        /// <summary>
        /// Constructor for internal use.
        /// </summary>
        /// <remarks>
        /// This kind of instance doesn't send any change notification to a time control.
        /// </remarks>
        internal TimeGridCollection()
		{
            _control = null;
		}

        /// <summary>
        /// Create a TimeGrid collection and sets the associated time control instance.
        /// </summary>
        /// <param name="timeControl">The time control or null.</param>
        /// <remarks>
        /// This constructor used when creating a new <c>TimeGridCollection</c> instance for an existing time control.
        /// </remarks>
        internal TimeGridCollection(TimeControl timeControl)
        {
            _control = timeControl;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Synchronize two sets of time grids.
        /// </summary>
        /// <param name="grids">The time grids to copy the time units from.</param>
        /// <remarks>
        /// Synchronize two sets of time grids, i.e copy the time units.
        /// </remarks>
        public void Synchronize(TimeGridCollection grids)
        {
            // The two counters move separately and skip anything that is not a DefaultTimeGrid.
            // The nth default grid here gets the unit and steps of the nth default grid in the
            // other collection. Other grids are left unchanged, and surplus grids on either side
            // are ignored.
            int counter1 = 0;
            int counter2 = 0;
            while (counter1 < this.Count && counter2 < grids.Count)
            {
                while (counter1 < this.Count && !(this[counter1] is DefaultTimeGrid))
                {
                    counter1++;
                }
                if (counter1 == this.Count)
                {
                    return;
                }
                while (counter2 < grids.Count && !(grids[counter2] is DefaultTimeGrid))
                {
                    counter2++;
                }
                if (counter2 == grids.Count)
                {
                    return;
                }
                DefaultTimeGrid grid = (DefaultTimeGrid) this[counter1];
                DefaultTimeGrid template = (DefaultTimeGrid) grids[counter2];

                // The template's mode decides which setter is used, so duration grids keep their
                // duration and unit grids keep their unit.
                if (template.TimeUnit == TimeUnit.None)
                {
                    grid.SetUnitDuration(template.UnitDuration, template.Steps);
                }
                else
                {
                    grid.SetTimeUnit(template.TimeUnit, template.Steps);
                }
                
                counter1++;
                counter2++;
            }
        }

        /// <summary>
        /// Synchronize a set of time grids with a set of time scale rows.
        /// </summary>
        /// <param name="rows">The set of time scale rows.</param>
        /// <remarks>
        /// Set the default time grid units and steps using the time scale rows
        /// taken from the last one backwards.
        /// </remarks>
        public void Synchronize(TimeScaleRowCollection rows)
        {
            int counter1 = 0;
            // The rows are read from last to first while the grids are read from first to last. So
            // the first default grid follows the last scale row, and the second default grid
            // follows the row before it.
            int counter2 = rows.Count - 1;
            while (counter1 < Count && counter2 >= 0)
            {
                while (counter1 < Count && !(this[counter1] is DefaultTimeGrid))
                {
                    counter1++;
                }
                if (counter1 == Count)
                {
                    return;
                }
                // Each row is cast straight to DefaultTimeGrid only after the skip loop has
                // stopped on one.
                if (rows[counter2].TimeUnit == TimeUnit.None)
                {
                    ((DefaultTimeGrid) this[counter1]).SetUnitDuration(rows[counter2].UnitDuration,
                        rows[counter2].Steps);
                }
                else
                {
                    ((DefaultTimeGrid) this[counter1]).SetTimeUnit(rows[counter2].TimeUnit,
                        rows[counter2].Steps);
                }
                counter1++;
                counter2--;
            }
        }
        #endregion

        #region ListBase
        /// <summary>
        /// Get/set a time grid in the collection at a specified index.
        /// </summary>
        public TimeGrid this[int index] 
        {
            get 
            {
                return (TimeGrid) List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Append a new time grid to the collection.
        /// </summary>
        /// <param name="value">The instance to add.</param>
        public int Add(TimeGrid value) 
        {
            return List.Add(value);
        }
        /// <summary>
        /// Add a range of time grids to the collection.
        /// </summary>
        /// <param name="value">The list of time grid instances.</param>
        public void AddRange(TimeGrid[] value) 
        {
            foreach(TimeGrid o in value)
            {
                this.Add(o);
            }
        }

        /// <summary>
        /// Append the elements from another collection to this one.
        /// </summary>
        public void AddRange(TimeGridCollection value) 
        {
            foreach (TimeGrid o in value)
            {
                this.Add(o);
            }
        }

        /// <summary>
        /// Returns true if the collection contains a specific time grid instance.
        /// </summary>
        public bool Contains(TimeGrid value) 
        {
            return List.Contains(value);
        }

        /// <summary>
        /// Copy the content of the collection to an array.
        /// </summary>
        /// <remarks>
        /// Use this method to copy the content of the collection to an array.
        /// </remarks>
        /// <param name="array">The destination array.</param>
        /// <param name="index">The start index.</param>
        public void CopyTo(TimeGrid[] array, int index) 
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Returns the index of the first occurrence of a specific time grid in the collection.
        /// </summary>
        public int IndexOf(TimeGrid value) 
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Insert a time grid at a specified index in the collection.
        /// </summary>
        public void Insert(int index, TimeGrid value) 
        {
            List.Insert(index, value);
        }
        /// <summary>
        /// Removes the first occurrence of a specific time grid from the collection.
        /// </summary>
        public void Remove(TimeGrid value) 
        {
            List.Remove(value);
        }

        #endregion

        #region OnEvent methods

        /// <summary>
        /// Called when the collection is cleared.
        /// </summary>
        protected override void OnClear() 
        {
            // Each grid is detached from the control before the list is emptied, so cleared grids
            // no longer refer to it.
            foreach (TimeGrid grid in this)
            {
                grid.SetTimeControl(null);
            }
            
            base.OnClear();
        }

        /// <summary>
        /// Called when an element is inserted in the collection.
        /// </summary>
        protected override void OnInsert(int index, object value) 
        {
            ((TimeGrid) value).SetTimeControl(_control);
            base.OnInsert(index, value);
        }

        /// <summary>
        /// Called when an element is removed from the collection.
        /// </summary>
        protected override void OnRemove(int index, object value) 
        {
            ((TimeGrid) value).SetTimeControl(null);
            base.OnRemove(index, value);
        }
        /// <summary>
        /// Called when an element is replaced in the collection.
        /// </summary>
        protected override void OnSet(int index, object oldvalue, object newvalue) 
        {
            // Here the change notification is sent before the old grid is detached and the new one
            // is attached, so the repaint it triggers runs before the swap is reflected on the
            // grids.
            base.OnSetComplete(index, oldvalue, newvalue);
            ((TimeGrid) oldvalue).SetTimeControl(null);
            ((TimeGrid) newvalue).SetTimeControl(_control);
        }

        /// <summary>
        /// Called after an element has been replaced in the collection.
        /// </summary>
        protected override void OnSetComplete(int index, object oldValue, object newValue) 
        {
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Called after an element has been inserted in the collection.
        /// </summary>
        protected override void OnInsertComplete(int index, object value) 
        {
            OnCollectionChanged(EventArgs.Empty);                  
        }

        /// <summary>
        /// Called after the collection has been cleared.
        /// </summary>
        protected override void OnClearComplete() 
        {
            OnCollectionChanged(EventArgs.Empty);                 
        }

        /// <summary>
        /// Called after an element has been removed from the collection.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value) 
        {
            OnCollectionChanged(EventArgs.Empty);                  
        }

        /// <summary>
        /// Called before the collection is modified by a modifier method.
        /// </summary>
        protected override void OnValidate(object value) 
        {
            base.OnValidate (value);
            // This check rejects any object that is not a TimeGrid, for example when items are
            // added through the non-generic IList. That lets the other handlers cast without
            // checking.
            if (!(value is TimeGrid)) 
            {
                throw new InvalidCastException("Object is not a TimeGrid instance !");
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Called when the collection has changed.
        /// </summary>
        protected virtual void OnCollectionChanged(EventArgs e)
        {
            // A collection created without a control sends no notifications, so changes to it are
            // silent.
            if (_control != null)
            {
                _control.TimeGridChanged(null);
                _control.Invalidate();
            }
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Paint the grid using the specified graphics.
        /// </summary>
        internal void Paint(Graphics g, RectangleF rect, bool showOnTop)
        {
            // An empty area would make IntersectClip produce an empty clip, so painting returns
            // straight away.
            if (rect.Height == 0 || rect.Width == 0)
            {
                return;
            }

            // The caller's clip is saved and restored in finally, so clipping to this area does
            // not leak to later drawing, even if a grid throws.
            Region savedRegion = g.Clip;

            g.IntersectClip(rect);

            try
            {
                foreach ( TimeGrid grid in this)
                {
                    // Each grid is painted in one of two passes, the pass whose showOnTop flag
                    // matches its ShowOnTop property.
                    if (grid.Visible && grid.ShowOnTop == showOnTop)
                    {
                        grid.Paint(g, rect);
                    }
                }
            }
            finally
            {
                g.Clip = savedRegion;
            }
        }

        #endregion

        #region Private members

        private TimeControl _control;
        #endregion
    }

}

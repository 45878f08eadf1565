using System;
using System.Collections;
using System.Drawing;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// The constraints of an activity sheet with the rows of their two activities, so that only
    /// the links that cross the visible rows are painted and hit tested. The rows are computed
    /// again on first use after <see cref="Invalidate"/>.
    /// </summary>
    internal class ConstraintsCache
    {
        private ActivitySheet _sheet;
        private ArrayList _constraints = new ArrayList();
        private Hashtable _rows = new Hashtable();
        private bool _valid;

        public ConstraintsCache(ActivitySheet sheet)
        {
            _sheet = sheet;
        }

        /// <summary>Forgets the rows of the links.</summary>
        public void Invalidate()
        {
            _valid = false;
        }

        public void Add(IConstraint constraint)
        {
            if (_valid)
            {
                _constraints.Add(constraint);
                _rows[constraint] = GetRows(constraint);
            }
        }

        public void Remove(IConstraint constraint)
        {
            if (_valid)
            {
                _constraints.Remove(constraint);
                _rows.Remove(constraint);
            }
        }

        /// <summary>Paints the links that cross the rows from firstRow to lastRow.</summary>
        public void Paint(int firstRow, int lastRow, Graphics g, Pen pen, Brush brush)
        {
            foreach (IConstraint constraint in GetVisibleConstraints(firstRow, lastRow))
                _sheet.PaintConstraint(constraint, g, pen, brush);
        }

        /// <summary>The first link under a point among those that cross the rows, or null.</summary>
        public IConstraint HitTestConstraint(int firstRow, int lastRow, Graphics g, Point p)
        {
            foreach (IConstraint constraint in GetVisibleConstraints(firstRow, lastRow))
            {
                if (_sheet.HitTestConstraint(g, constraint, p))
                    return constraint;
            }
            return null;
        }

        private ArrayList GetVisibleConstraints(int firstRow, int lastRow)
        {
            Validate();
            ArrayList result = new ArrayList();
            foreach (IConstraint constraint in _constraints)
            {
                int[] rows = (int[])_rows[constraint];
                // A link is drawn only when both its activities have a row.
                if (rows[0] < 0 || rows[1] < 0)
                    continue;
                int top = Math.Min(rows[0], rows[1]);
                int bottom = Math.Max(rows[0], rows[1]);
                if (bottom >= firstRow && top <= lastRow)
                    result.Add(constraint);
            }
            return result;
        }

        private void Validate()
        {
            if (_valid)
                return;
            _constraints.Clear();
            _rows.Clear();
            IGanttModel model = _sheet.GanttModel;
            if (model != null)
            {
                foreach (IConstraint constraint in model.Constraints)
                {
                    _constraints.Add(constraint);
                    _rows[constraint] = GetRows(constraint);
                }
            }
            _valid = true;
        }

        private int[] GetRows(IConstraint constraint)
        {
            return new int[] { _sheet.GetRowIndex(constraint.FromActivity), _sheet.GetRowIndex(constraint.ToActivity) };
        }
    }
}

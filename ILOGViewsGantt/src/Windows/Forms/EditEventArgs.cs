using System;
using System.ComponentModel;
using System.Drawing;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// Data of the BeforeEditActivity event, raised before an interactive move or resize of an
    /// activity bar is applied. Handlers may cancel it, or change the interval or the action.
    /// </summary>
    public class BeforeEditActivityEventArgs : CancelEventArgs
    {
        private IActivity _activity;
        private DateTimeInterval _oldTimeInterval;
        private DateTimeInterval _newTimeInterval;
        private ActivityBarStyle _style;
        private ActivityBarStyle.EditAction _action;

        public BeforeEditActivityEventArgs(IActivity activity, DateTimeInterval oldTimeInterval,
            DateTimeInterval newTimeInterval, ActivityBarStyle style, ActivityBarStyle.EditAction action)
        {
            _activity = activity;
            _oldTimeInterval = oldTimeInterval;
            _newTimeInterval = newTimeInterval;
            _style = style;
            _action = action;
        }

        /// <summary>The edited activity.</summary>
        public IActivity Activity
        {
            get { return _activity; }
        }

        /// <summary>The style of the edited bar, or null.</summary>
        public ActivityBarStyle Style
        {
            get { return _style; }
        }

        /// <summary>The interval before the edit.</summary>
        public DateTimeInterval OldTimeInterval
        {
            get { return _oldTimeInterval; }
        }

        /// <summary>The interval the edit gives.</summary>
        public DateTimeInterval NewTimeInterval
        {
            get { return _newTimeInterval; }
            set { _newTimeInterval = value; }
        }

        /// <summary>Which properties the edit sets.</summary>
        public ActivityBarStyle.EditAction Action
        {
            get { return _action; }
            set { _action = value; }
        }
    }

    /// <summary>
    /// Data of the BeforeCreateConstraint event, raised before a constraint drawn by the user is
    /// added. Handlers may cancel it or change its type.
    /// </summary>
    public class BeforeCreateConstraintEventArgs : CancelEventArgs
    {
        private IActivity _fromActivity;
        private IActivity _toActivity;
        private ConstraintType _constraintType;

        public BeforeCreateConstraintEventArgs(IActivity fromActivity, IActivity toActivity, ConstraintType constraintType)
        {
            _fromActivity = fromActivity;
            _toActivity = toActivity;
            _constraintType = constraintType;
        }

        public IActivity FromActivity
        {
            get { return _fromActivity; }
        }

        public IActivity ToActivity
        {
            get { return _toActivity; }
        }

        /// <summary>The type of the constraint to create.</summary>
        public ConstraintType ConstraintType
        {
            get { return _constraintType; }
            set { _constraintType = value; }
        }
    }

    /// <summary>
    /// Data of the QueryActivityEditable event: handlers tell whether an activity may be edited.
    /// </summary>
    public class QueryActivityEditableEventArgs : EventArgs
    {
        private IActivity _activity;
        private bool _canEditActivity;

        public QueryActivityEditableEventArgs(IActivity activity, bool canEditActivity)
        {
            _activity = activity;
            _canEditActivity = canEditActivity;
        }

        public IActivity Activity
        {
            get { return _activity; }
        }

        public bool CanEditActivity
        {
            get { return _canEditActivity; }
            set { _canEditActivity = value; }
        }
    }

    /// <summary>
    /// Data of the DrawConstraintLink event, raised to draw the link of a constraint when the
    /// links are owner drawn. One instance is reused for all the links: it must not be kept.
    /// </summary>
    public class DrawConstraintLinkEventArgs : EventArgs
    {
        private Graphics _graphics;
        private ActivitySheet _sheet;
        private IConstraint _constraint;
        private Pen _pen;
        private Brush _brush;
        private PointF[] _linkPath;
        private PointF[] _linkArrow;

        internal DrawConstraintLinkEventArgs()
        {
        }

        internal void Initialize(Graphics g, ActivitySheet sheet, IConstraint constraint, Pen pen, Brush brush, PointF[] linkPath, PointF[] linkArrow)
        {
            _graphics = g;
            _sheet = sheet;
            _constraint = constraint;
            _pen = pen;
            _brush = brush;
            _linkPath = linkPath;
            _linkArrow = linkArrow;
        }

        internal void Clean()
        {
            Initialize(null, null, null, null, null, null, null);
        }

        public Graphics Graphics { get { return _graphics; } }
        public ActivitySheet Sheet { get { return _sheet; } }
        public IConstraint Constraint { get { return _constraint; } }
        /// <summary>The pen of the lines.</summary>
        public Pen Pen { get { return _pen; } }
        /// <summary>The brush of the arrow.</summary>
        public Brush Brush { get { return _brush; } }
        /// <summary>The points of the link, from the source to the target.</summary>
        public PointF[] LinkPath { get { return _linkPath; } }
        /// <summary>The points of the arrow at the target.</summary>
        public PointF[] LinkArrow { get { return _linkArrow; } }
    }

    /// <summary>
    /// Data of the HitTestConstraintLink event, raised to know whether a point is on the link of a
    /// constraint when the links are owner drawn. Handlers set <see cref="HitTest"/>.
    /// </summary>
    public class HitTestConstraintLinkEventArgs : EventArgs
    {
        private ActivitySheet _sheet;
        private IConstraint _constraint;
        private PointF[] _linkPath;
        private PointF[] _linkArrow;
        private Point _point;
        private bool _hitTest;

        internal HitTestConstraintLinkEventArgs()
        {
        }

        internal void Initialize(ActivitySheet sheet, IConstraint constraint, PointF[] linkPath, PointF[] linkArrow, Point point)
        {
            _sheet = sheet;
            _constraint = constraint;
            _linkPath = linkPath;
            _linkArrow = linkArrow;
            _point = point;
            _hitTest = false;
        }

        internal void Clean()
        {
            _sheet = null;
            _constraint = null;
            _linkPath = null;
            _linkArrow = null;
        }

        public ActivitySheet Sheet { get { return _sheet; } }
        public IConstraint Constraint { get { return _constraint; } }
        public PointF[] LinkPath { get { return _linkPath; } }
        public PointF[] LinkArrow { get { return _linkArrow; } }
        /// <summary>The tested point.</summary>
        public Point Point { get { return _point; } }

        /// <summary>Whether the point is on the link.</summary>
        public bool HitTest
        {
            get { return _hitTest; }
            set { _hitTest = value; }
        }
    }
}

// Stand-in for Northwoods.Go (GoDiagram): the view control that paints a document over a grid,
// and lets the user select objects with the mouse and drag the selection. Only the members the
// packing grid (015 PackingGridControl) uses. Document coordinates are the view's pixels (the
// view does not scroll or zoom).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Northwoods.Go
{
    /// <summary>
    /// Painting is simpler than GoDiagram's GoView: each selected object gets a plain two-pixel
    /// rectangle outline rather than the selection handle objects the library adds, and the grid
    /// colour and primary selection colour are fixed here, whereas the library exposes GridColor
    /// and PrimarySelectionColor as settable properties.
    /// </summary>
    public enum GoViewGridStyle
    {
        None,
        Dot,
        Cross,
        Line
    }

    public delegate void GoSelectionEventHandler(object sender, GoSelectionEventArgs e);

    public class GoSelectionEventArgs : EventArgs
    {
        private readonly GoObject _obj;

        public GoSelectionEventArgs(GoObject obj)
        {
            _obj = obj;
        }

        public GoObject GoObject
        {
            get { return _obj; }
        }
    }

    /// <summary>A mouse event as the view saw it, in view and document coordinates.</summary>
    public class GoInputEventArgs : EventArgs
    {
        public Point ViewPoint { get; set; }

        public PointF DocPoint { get; set; }

        public MouseButtons Buttons { get; set; }

        public Keys Modifiers { get; set; }
    }

    /// <summary>
    /// The objects selected in one view, oldest first. Adding or removing one raises the view's
    /// ObjectGotSelection / ObjectLostSelection.
    /// </summary>
    public class GoSelection : IEnumerable<GoObject>
    {
        private readonly GoView _view;
        private readonly List<GoObject> _items = new List<GoObject>();

        internal GoSelection(GoView view)
        {
            _view = view;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public GoObject First
        {
            get { return _items.Count > 0 ? _items[0] : null; }
        }

        /// <summary>The selected objects, newest first, over a copy (they may be removed meanwhile).</summary>
        public GoCollectionEnumerator Backwards
        {
            get { return new GoCollectionEnumerator(_items, false); }
        }

        public bool Contains(GoObject obj)
        {
            return _items.Contains(obj);
        }

        public GoObject Add(GoObject obj)
        {
            if (obj != null && !_items.Contains(obj))
            {
                _items.Add(obj);
                _view.OnObjectGotSelection(new GoSelectionEventArgs(obj));
                _view.Invalidate();
            }
            return obj;
        }

        public void Remove(GoObject obj)
        {
            if (obj != null && _items.Remove(obj))
            {
                _view.OnObjectLostSelection(new GoSelectionEventArgs(obj));
                _view.Invalidate();
            }
        }

        public void Clear()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                Remove(_items[i]);
            }
        }

        public IEnumerator<GoObject> GetEnumerator()
        {
            return new GoCollectionEnumerator(_items, true);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Shows a GoDocument. A click picks the topmost selectable object (Ctrl toggles it, Shift adds
    /// it); dragging a selected object moves the whole selection, and at the end SelectionMoved is
    /// raised with FirstInput / LastInput holding where the drag began and ended. When AllowDrop
    /// is on, a drag of the selection also raises DragEnter on the view as it starts, as the
    /// library's drag-and-drop does when the dragged selection enters the view.
    /// </summary>
    public class GoView : Control
    {
        private static string _versionName = "";
        private GoDocument _document;
        private readonly GoSelection _selection;
        private GoViewGridStyle _gridStyle = GoViewGridStyle.None;
        private SizeF _gridCellSize = new SizeF(50f, 50f);
        private PointF _gridOrigin = PointF.Empty;
        private Color _gridColor = Color.LightGray;
        private Color _primarySelectionColor = Color.Chartreuse;
        private Color _noFocusSelectionColor = Color.Gray;
        private bool _dragsRealtime;
        private GoInputEventArgs _firstInput = new GoInputEventArgs();
        private GoInputEventArgs _lastInput = new GoInputEventArgs();
        private bool _mouseDownOnSelection;
        private bool _dragging;
        private PointF _dragLast;

        public GoView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            _selection = new GoSelection(this);
            Document = new GoDocument();
        }

        /// <summary>The library's version / licence string; the stand-in keeps what it is given.</summary>
        public static string VersionName
        {
            get { return _versionName; }
            set { _versionName = value ?? ""; }
        }

        public event GoSelectionEventHandler ObjectGotSelection;

        public event GoSelectionEventHandler ObjectLostSelection;

        public event EventHandler SelectionMoved;

        public GoDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null)
                {
                    _document.Changed -= Document_Changed;
                    _document.ObjectRemoved -= Document_ObjectRemoved;
                }
                _selection.Clear();
                _document = value ?? new GoDocument();
                _document.Changed += Document_Changed;
                _document.ObjectRemoved += Document_ObjectRemoved;
                Invalidate();
            }
        }

        public GoSelection Selection
        {
            get { return _selection; }
        }

        public GoViewGridStyle GridStyle
        {
            get { return _gridStyle; }
            set { _gridStyle = value; Invalidate(); }
        }

        public SizeF GridCellSize
        {
            get { return _gridCellSize; }
            set { _gridCellSize = value; Invalidate(); }
        }

        public PointF GridOrigin
        {
            get { return _gridOrigin; }
            set { _gridOrigin = value; Invalidate(); }
        }

        public Color NoFocusSelectionColor
        {
            get { return _noFocusSelectionColor; }
            set { _noFocusSelectionColor = value; Invalidate(); }
        }

        /// <summary>When true the selection follows the mouse during a drag; otherwise it moves when the drag ends.</summary>
        public bool DragsRealtime
        {
            get { return _dragsRealtime; }
            set { _dragsRealtime = value; }
        }

        public GoInputEventArgs FirstInput
        {
            get { return _firstInput; }
        }

        public GoInputEventArgs LastInput
        {
            get { return _lastInput; }
        }

        public void SelectAll()
        {
            GoLayerCollectionObjectEnumerator e = _document.GetEnumerator();
            while (e.MoveNext())
            {
                if (e.Current.CanSelect())
                {
                    _selection.Add(e.Current);
                }
            }
        }

        /// <summary>The topmost selectable top-level object under the document point, or null.</summary>
        public GoObject PickObject(PointF p)
        {
            List<GoObject> all = new List<GoObject>();
            GoLayerCollectionObjectEnumerator e = _document.GetEnumerator();
            while (e.MoveNext())
            {
                all.Add(e.Current);
            }
            for (int i = all.Count - 1; i >= 0; i--)
            {
                if (all[i].CanSelect() && all[i].ContainsPoint(p))
                {
                    return all[i];
                }
            }
            return null;
        }

        protected internal virtual void OnObjectGotSelection(GoSelectionEventArgs e)
        {
            GoSelectionEventHandler handler = ObjectGotSelection;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal virtual void OnObjectLostSelection(GoSelectionEventArgs e)
        {
            GoSelectionEventHandler handler = ObjectLostSelection;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnSelectionMoved(EventArgs e)
        {
            EventHandler handler = SelectionMoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Document_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void Document_ObjectRemoved(GoObject obj)
        {
            _selection.Remove(obj);
        }

        private static GoInputEventArgs Input(MouseEventArgs e)
        {
            GoInputEventArgs input = new GoInputEventArgs();
            input.ViewPoint = e.Location;
            input.DocPoint = new PointF(e.X, e.Y);
            input.Buttons = e.Button;
            input.Modifiers = Control.ModifierKeys;
            return input;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            _firstInput = Input(e);
            _lastInput = _firstInput;
            _dragging = false;
            _mouseDownOnSelection = false;
            GoObject picked = PickObject(_firstInput.DocPoint);
            Keys mods = Control.ModifierKeys;
            if (picked == null)
            {
                if ((mods & (Keys.Control | Keys.Shift)) == 0)
                {
                    _selection.Clear();
                }
                return;
            }
            if ((mods & Keys.Control) != 0)
            {
                if (_selection.Contains(picked))
                {
                    _selection.Remove(picked);
                    return;
                }
                _selection.Add(picked);
            }
            else if ((mods & Keys.Shift) != 0 || _selection.Contains(picked))
            {
                _selection.Add(picked);
            }
            else
            {
                _selection.Clear();
                _selection.Add(picked);
            }
            _mouseDownOnSelection = true;
            _dragLast = _firstInput.DocPoint;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_mouseDownOnSelection || (e.Button & MouseButtons.Left) == 0)
            {
                return;
            }
            _lastInput = Input(e);
            PointF p = _lastInput.DocPoint;
            if (!_dragging)
            {
                Size drag = SystemInformation.DragSize;
                if (Math.Abs(p.X - _firstInput.DocPoint.X) < drag.Width / 2f
                    && Math.Abs(p.Y - _firstInput.DocPoint.Y) < drag.Height / 2f)
                {
                    return;
                }
                _dragging = true;
                if (AllowDrop)
                {
                    // In Windows Forms, DragEventArgs.X and Y are screen coordinates and Data
                    // holds the dragged data object. This stub passes the client point and null
                    // data, so a DragEnter handler that reads either one gets values that a real
                    // drag would not give.
                    OnDragEnter(new DragEventArgs(null, 0, e.X, e.Y, DragDropEffects.Move, DragDropEffects.Move));
                }
            }
            if (_dragsRealtime)
            {
                MoveSelection(p.X - _dragLast.X, p.Y - _dragLast.Y);
                _dragLast = p;
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!_mouseDownOnSelection || e.Button != MouseButtons.Left)
            {
                return;
            }
            _mouseDownOnSelection = false;
            if (!_dragging)
            {
                return;
            }
            _dragging = false;
            _lastInput = Input(e);
            PointF p = _lastInput.DocPoint;
            MoveSelection(p.X - _dragLast.X, p.Y - _dragLast.Y);
            _dragLast = p;
            OnSelectionMoved(EventArgs.Empty);
        }

        private void MoveSelection(float dx, float dy)
        {
            if (dx == 0f && dy == 0f)
            {
                return;
            }
            foreach (GoObject obj in _selection)
            {
                obj.Translate(dx, dy);
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            PaintGrid(g);
            foreach (GoLayer layer in _document.Layers)
            {
                foreach (GoObject obj in layer.Objects)
                {
                    obj.Paint(g, this);
                }
            }
            using (Pen pen = new Pen(Focused ? _primarySelectionColor : _noFocusSelectionColor, 2f))
            {
                foreach (GoObject obj in _selection)
                {
                    RectangleF r = obj.Bounds;
                    g.DrawRectangle(pen, r.X - 2f, r.Y - 2f, r.Width + 4f, r.Height + 4f);
                }
            }
            base.OnPaint(e);
        }

        private void PaintGrid(Graphics g)
        {
            if (_gridStyle == GoViewGridStyle.None || _gridCellSize.Width < 2f || _gridCellSize.Height < 2f)
            {
                return;
            }
            float w = ClientSize.Width, h = ClientSize.Height;
            float x0 = _gridOrigin.X - (float)Math.Floor(_gridOrigin.X / _gridCellSize.Width) * _gridCellSize.Width;
            float y0 = _gridOrigin.Y - (float)Math.Floor(_gridOrigin.Y / _gridCellSize.Height) * _gridCellSize.Height;
            using (Pen pen = new Pen(_gridColor))
            {
                for (float x = x0; x <= w; x += _gridCellSize.Width)
                {
                    for (float y = y0; y <= h; y += _gridCellSize.Height)
                    {
                        switch (_gridStyle)
                        {
                            case GoViewGridStyle.Dot:
                                g.DrawRectangle(pen, x, y, 1f, 1f);
                                break;
                            case GoViewGridStyle.Cross:
                                g.DrawLine(pen, x - 2f, y, x + 2f, y);
                                g.DrawLine(pen, x, y - 2f, x, y + 2f);
                                break;
                        }
                    }
                }
                if (_gridStyle == GoViewGridStyle.Line)
                {
                    for (float x = x0; x <= w; x += _gridCellSize.Width)
                    {
                        g.DrawLine(pen, x, 0f, x, h);
                    }
                    for (float y = y0; y <= h; y += _gridCellSize.Height)
                    {
                        g.DrawLine(pen, 0f, y, w, y);
                    }
                }
            }
        }
    }
}

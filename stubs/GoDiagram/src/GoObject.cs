// Stand-in for Northwoods.Go (GoDiagram): the objects a document holds - the GoObject base, groups,
// the shapes (rectangle, ellipse, polygon), text and the iconic node. Only the members the
// packing grid (015 PackingGridControl) uses. Coordinates are document units (pixels here).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Northwoods.Go
{
    /// <summary>
    /// Anything that can be placed in a document: it has bounds, can be painted and picked.
    /// A top-level object belongs to a layer; a child belongs to its group.
    /// </summary>
    public abstract class GoObject
    {
        private RectangleF _bounds;
        private bool _selectable = true;
        private bool _resizable = true;
        private bool _reshapable = true;
        private bool _dragsNode;
        private bool _editable;

        public GoGroup Parent { get; internal set; }

        public GoLayer Layer { get; internal set; }

        public GoObject TopLevelObject
        {
            get
            {
                GoObject obj = this;
                while (obj.Parent != null)
                {
                    obj = obj.Parent;
                }
                return obj;
            }
        }

        public GoDocument Document
        {
            get
            {
                GoLayer layer = TopLevelObject.Layer;
                return layer != null ? layer.Document : null;
            }
        }

        /// <summary>Setting the bounds moves (and for shapes resizes) the object.</summary>
        public virtual RectangleF Bounds
        {
            get { return _bounds; }
            set
            {
                if (_bounds != value)
                {
                    _bounds = value;
                    Changed();
                }
            }
        }

        public PointF Position
        {
            get { return Bounds.Location; }
            set { Bounds = new RectangleF(value, Bounds.Size); }
        }

        /// <summary>The point by which the object is placed: its top-left corner unless a subclass says otherwise.</summary>
        public virtual PointF Location
        {
            get { return Position; }
            set { Position = value; }
        }

        public PointF Center
        {
            get
            {
                RectangleF r = Bounds;
                return new PointF(r.X + r.Width / 2f, r.Y + r.Height / 2f);
            }
            set
            {
                RectangleF r = Bounds;
                Bounds = new RectangleF(value.X - r.Width / 2f, value.Y - r.Height / 2f, r.Width, r.Height);
            }
        }

        public SizeF Size
        {
            get { return Bounds.Size; }
            set { Bounds = new RectangleF(Bounds.Location, value); }
        }

        public float Width
        {
            get { return Bounds.Width; }
            set { Size = new SizeF(value, Bounds.Height); }
        }

        public float Height
        {
            get { return Bounds.Height; }
            set { Size = new SizeF(Bounds.Width, value); }
        }

        public bool Selectable
        {
            get { return _selectable; }
            set { _selectable = value; }
        }

        /// <summary>Whether the user may resize the object; the view offers no resize handles, so none is resized.</summary>
        public bool Resizable
        {
            get { return _resizable; }
            set { _resizable = value; }
        }

        public bool Reshapable
        {
            get { return _reshapable; }
            set { _reshapable = value; }
        }

        /// <summary>A child with this flag drags its whole node when the mouse grabs it.</summary>
        public bool DragsNode
        {
            get { return _dragsNode; }
            set { _dragsNode = value; }
        }

        public bool Editable
        {
            get { return _editable; }
            set { _editable = value; }
        }

        /// <summary>True when the user may select this top-level object: it and its layer allow it.</summary>
        public virtual bool CanSelect()
        {
            GoLayer layer = TopLevelObject.Layer;
            return Selectable && (layer == null || layer.AllowSelect);
        }

        public virtual bool ContainsPoint(PointF p)
        {
            return Bounds.Contains(p);
        }

        /// <summary>Moves the object by (dx, dy) without changing its size.</summary>
        public virtual void Translate(float dx, float dy)
        {
            RectangleF r = Bounds;
            r.Offset(dx, dy);
            Bounds = r;
        }

        public abstract void Paint(Graphics g, GoView view);

        /// <summary>Tells the document (and so its views) that something changed.</summary>
        protected internal void Changed()
        {
            GoDocument doc = Document;
            if (doc != null)
            {
                doc.RaiseChanged();
            }
        }
    }

    /// <summary>A GoObject made of other objects; moving it moves them all.</summary>
    public class GoGroup : GoObject
    {
        private readonly List<GoObject> _children = new List<GoObject>();

        public int Count
        {
            get { return _children.Count; }
        }

        public virtual void Add(GoObject obj)
        {
            InsertAt(_children.Count, obj);
        }

        /// <summary>Adds obj as the index-th child (children paint in order, so later ones on top).</summary>
        protected void InsertAt(int index, GoObject obj)
        {
            if (obj == null || obj.Parent == this)
            {
                return;
            }
            if (obj.Parent != null)
            {
                obj.Parent.Remove(obj);
            }
            obj.Parent = this;
            _children.Insert(Math.Max(0, Math.Min(index, _children.Count)), obj);
            Changed();
        }

        public virtual void Remove(GoObject obj)
        {
            if (obj != null && _children.Remove(obj))
            {
                obj.Parent = null;
                Changed();
            }
        }

        protected IList<GoObject> Children
        {
            get { return _children; }
        }

        /// <summary>The union of the children's bounds. Setting it moves the children; their size is kept.</summary>
        public override RectangleF Bounds
        {
            get
            {
                if (_children.Count == 0)
                {
                    return base.Bounds;
                }
                RectangleF r = _children[0].Bounds;
                for (int i = 1; i < _children.Count; i++)
                {
                    r = RectangleF.Union(r, _children[i].Bounds);
                }
                return r;
            }
            set
            {
                if (_children.Count == 0)
                {
                    base.Bounds = value;
                    return;
                }
                RectangleF r = Bounds;
                Translate(value.X - r.X, value.Y - r.Y);
            }
        }

        public override void Translate(float dx, float dy)
        {
            foreach (GoObject child in _children)
            {
                child.Translate(dx, dy);
            }
            Changed();
        }

        public override bool ContainsPoint(PointF p)
        {
            foreach (GoObject child in _children)
            {
                if (child.ContainsPoint(p))
                {
                    return true;
                }
            }
            return false;
        }

        public override void Paint(Graphics g, GoView view)
        {
            foreach (GoObject child in _children)
            {
                child.Paint(g, view);
            }
        }
    }

    /// <summary>A figure outlined with a Pen and filled with a Brush (either may be null).</summary>
    public abstract class GoShape : GoObject
    {
        private Pen _pen = Pens.Black;
        private Brush _brush;

        public Pen Pen
        {
            get { return _pen; }
            set { _pen = value; Changed(); }
        }

        public Brush Brush
        {
            get { return _brush; }
            set { _brush = value; Changed(); }
        }
    }

    public class GoRectangle : GoShape
    {
        public override void Paint(Graphics g, GoView view)
        {
            RectangleF r = Bounds;
            if (Brush != null)
            {
                g.FillRectangle(Brush, r);
            }
            if (Pen != null)
            {
                g.DrawRectangle(Pen, r.X, r.Y, r.Width, r.Height);
            }
        }
    }

    public class GoEllipse : GoShape
    {
        public override bool ContainsPoint(PointF p)
        {
            RectangleF r = Bounds;
            if (r.Width <= 0 || r.Height <= 0)
            {
                return false;
            }
            double nx = (p.X - (r.X + r.Width / 2.0)) / (r.Width / 2.0);
            double ny = (p.Y - (r.Y + r.Height / 2.0)) / (r.Height / 2.0);
            return nx * nx + ny * ny <= 1.0;
        }

        public override void Paint(Graphics g, GoView view)
        {
            RectangleF r = Bounds;
            if (Brush != null)
            {
                g.FillEllipse(Brush, r);
            }
            if (Pen != null)
            {
                g.DrawEllipse(Pen, r);
            }
        }
    }

    /// <summary>A closed figure through its points; its bounds are the points' extent.</summary>
    public class GoPolygon : GoShape
    {
        private readonly List<PointF> _points = new List<PointF>();

        public int PointsCount
        {
            get { return _points.Count; }
        }

        public void AddPoint(PointF p)
        {
            _points.Add(p);
            Changed();
        }

        /// <summary>Setting the bounds maps the points from the old extent onto the new one.</summary>
        public override RectangleF Bounds
        {
            get
            {
                if (_points.Count == 0)
                {
                    return base.Bounds;
                }
                float minX = _points[0].X, maxX = minX, minY = _points[0].Y, maxY = minY;
                foreach (PointF p in _points)
                {
                    minX = Math.Min(minX, p.X);
                    maxX = Math.Max(maxX, p.X);
                    minY = Math.Min(minY, p.Y);
                    maxY = Math.Max(maxY, p.Y);
                }
                return new RectangleF(minX, minY, maxX - minX, maxY - minY);
            }
            set
            {
                if (_points.Count == 0)
                {
                    base.Bounds = value;
                    return;
                }
                RectangleF old = Bounds;
                float sx = old.Width > 0 ? value.Width / old.Width : 1f;
                float sy = old.Height > 0 ? value.Height / old.Height : 1f;
                for (int i = 0; i < _points.Count; i++)
                {
                    PointF p = _points[i];
                    _points[i] = new PointF(value.X + (p.X - old.X) * sx, value.Y + (p.Y - old.Y) * sy);
                }
                Changed();
            }
        }

        public override bool ContainsPoint(PointF p)
        {
            if (_points.Count < 3)
            {
                return false;
            }
            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddPolygon(_points.ToArray());
                return path.IsVisible(p);
            }
        }

        public override void Paint(Graphics g, GoView view)
        {
            if (_points.Count < 2)
            {
                return;
            }
            PointF[] pts = _points.ToArray();
            if (Brush != null && pts.Length >= 3)
            {
                g.FillPolygon(Brush, pts);
            }
            if (Pen != null)
            {
                g.DrawPolygon(Pen, pts);
            }
        }
    }

    /// <summary>A line of text; its size follows the text.</summary>
    public class GoText : GoObject
    {
        private static readonly Font DefaultFont = Control.DefaultFont;
        private string _text = "";

        public GoText()
        {
            Selectable = false;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value ?? "";
                Size size = TextRenderer.MeasureText(_text, DefaultFont);
                Bounds = new RectangleF(Bounds.Location, size);
            }
        }

        public override void Paint(Graphics g, GoView view)
        {
            g.DrawString(_text, DefaultFont, Brushes.Black, Bounds.Location);
        }
    }

    /// <summary>
    /// A node drawn as an icon with a text label. Its Location is the centre of the icon. The label
    /// sits below the icon, or at LabelOffset from the icon's top-left corner once that is set.
    /// </summary>
    public class GoIconicNode : GoGroup
    {
        private GoObject _icon;
        private GoText _label;
        private SizeF _labelOffset = new SizeF(float.NaN, float.NaN);

        /// <summary>
        /// Makes the icon (an empty 20 x 20 placeholder: no icon art is loaded from resources) and a
        /// label with the given text.
        /// </summary>
        public virtual void Initialize(System.Resources.ResourceManager res, string iconname, string name)
        {
            GoRectangle placeholder = new GoRectangle();
            placeholder.Pen = null;
            placeholder.Bounds = new RectangleF(0f, 0f, 20f, 20f);
            placeholder.Selectable = false;
            Icon = placeholder;
            GoText label = new GoText();
            label.Text = name;
            Label = label;
        }

        /// <summary>Replacing the icon keeps the node where it is: the new icon is centred where the old one was.</summary>
        public GoObject Icon
        {
            get { return _icon; }
            set
            {
                GoObject old = _icon;
                if (old == value)
                {
                    return;
                }
                int index = old != null ? Children.IndexOf(old) : 0;
                if (old != null)
                {
                    Remove(old);
                }
                _icon = value;
                if (value != null)
                {
                    if (old != null)
                    {
                        value.Center = old.Center;
                    }
                    // The icon stays under the label.
                    InsertAt(index, value);
                }
                LayoutLabel();
            }
        }

        public GoText Label
        {
            get { return _label; }
            set
            {
                if (_label != null)
                {
                    Remove(_label);
                }
                _label = value;
                if (value != null)
                {
                    Add(value);
                }
                LayoutLabel();
            }
        }

        public SizeF LabelOffset
        {
            get { return _labelOffset; }
            set
            {
                _labelOffset = value;
                LayoutLabel();
            }
        }

        public override PointF Location
        {
            get { return _icon != null ? _icon.Center : Position; }
            set
            {
                PointF loc = Location;
                Translate(value.X - loc.X, value.Y - loc.Y);
            }
        }

        private void LayoutLabel()
        {
            if (_icon == null || _label == null)
            {
                return;
            }
            RectangleF icon = _icon.Bounds;
            if (float.IsNaN(_labelOffset.Width) || float.IsNaN(_labelOffset.Height))
            {
                _label.Position = new PointF(icon.X + (icon.Width - _label.Width) / 2f, icon.Bottom);
            }
            else
            {
                _label.Position = new PointF(icon.X + _labelOffset.Width, icon.Y + _labelOffset.Height);
            }
        }
    }
}

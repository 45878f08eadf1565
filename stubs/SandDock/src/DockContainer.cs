// Stand-in for TD.SandDock (the SandDock docking library): the containers docked at the sides
// of the form (DockContainer) and the document area with its tabs (DocumentContainer). Only the
// members the program uses.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using TD.SandDock.Rendering;

namespace TD.SandDock
{
    /// <summary>
    /// Holds dockable windows at one side of the form. The open window fills the container under
    /// a caption bar, leaving a splitter on the side that faces the documents; the container
    /// hides itself while none of its windows is open.
    /// </summary>
    public class DockContainer : ContainerControl
    {
        internal const int CaptionHeight = 20;
        internal const int SplitterSize = 4;

        private SandDockManager _manager;
        private LayoutSystemBase _layoutSystem;
        private DockControl _selected;

        public DockContainer()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public SandDockManager Manager
        {
            get { return _manager; }
            set
            {
                if (_manager != null)
                {
                    _manager.Unregister(this);
                }
                _manager = value;
                if (_manager != null)
                {
                    _manager.Register(this);
                }
            }
        }

        public LayoutSystemBase LayoutSystem
        {
            get { return _layoutSystem; }
            set
            {
                _layoutSystem = value;
                // Only the first control layout found supplies the window shown, and only one
                // window is shown at a time. SandDock shows the layouts of a split side by side.
                ControlLayoutSystem cls = FindControlLayout(value);
                if (cls != null && cls.SelectedControl != null)
                {
                    _selected = cls.SelectedControl;
                }
                UpdateVisibility();
            }
        }

        private static ControlLayoutSystem FindControlLayout(LayoutSystemBase ls)
        {
            ControlLayoutSystem cls = ls as ControlLayoutSystem;
            if (cls != null)
            {
                return cls;
            }
            SplitLayoutSystem sls = ls as SplitLayoutSystem;
            if (sls != null)
            {
                foreach (LayoutSystemBase inner in sls.LayoutSystems)
                {
                    cls = FindControlLayout(inner);
                    if (cls != null)
                    {
                        return cls;
                    }
                }
            }
            return null;
        }

        protected RendererBase Renderer
        {
            get { return (_manager != null && _manager.Renderer != null) ? _manager.Renderer : new DefaultRenderer(); }
        }

        /// <summary>The open window that is shown (the last one opened).</summary>
        public DockControl SelectedControl
        {
            get
            {
                if (_selected != null && _selected.Parent == this && _selected.IsOpen)
                {
                    return _selected;
                }
                foreach (Control c in Controls)
                {
                    DockControl dc = c as DockControl;
                    if (dc != null && dc.IsOpen)
                    {
                        return dc;
                    }
                }
                return null;
            }
        }

        protected DockControl[] DockControls
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (Control c in Controls)
                {
                    if (c is DockControl)
                    {
                        list.Add(c);
                    }
                }
                return (DockControl[])list.ToArray(typeof(DockControl));
            }
        }

        internal virtual void ControlOpened(DockControl control)
        {
            _selected = control;
            UpdateVisibility();
            PerformLayout();
            Invalidate();
        }

        internal virtual void ControlClosed(DockControl control)
        {
            if (_selected == control)
            {
                _selected = null;
            }
            UpdateVisibility();
            PerformLayout();
            Invalidate();
        }

        protected virtual void UpdateVisibility()
        {
            bool anyOpen = false;
            foreach (DockControl dc in DockControls)
            {
                anyOpen |= dc.IsOpen;
            }
            // Set each time: Visible reads false while the form is not shown yet.
            Visible = anyOpen;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is DockControl)
            {
                UpdateVisibility();
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            if (e.Control is DockControl)
            {
                UpdateVisibility();
            }
        }

        /// <summary>The area the shown window gets: all but the caption and the splitter.</summary>
        protected Rectangle WindowArea
        {
            get
            {
                // The splitter strip is only left empty here, and no mouse handling resizes the
                // container. SandDock lets the user resize a docked container by dragging its
                // splitter.
                Rectangle r = ClientRectangle;
                switch (Dock)
                {
                    case DockStyle.Left:
                        r.Width -= SplitterSize;
                        break;
                    case DockStyle.Right:
                        r.X += SplitterSize;
                        r.Width -= SplitterSize;
                        break;
                    case DockStyle.Top:
                        r.Height -= SplitterSize;
                        break;
                    case DockStyle.Bottom:
                        r.Y += SplitterSize;
                        r.Height -= SplitterSize;
                        break;
                }
                r.Y += CaptionHeight;
                r.Height -= CaptionHeight;
                r.Width = Math.Max(r.Width, 0);
                r.Height = Math.Max(r.Height, 0);
                return r;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            DockControl shown = SelectedControl;
            foreach (DockControl dc in DockControls)
            {
                if (dc == shown)
                {
                    dc.Dock = DockStyle.None;
                    dc.Bounds = WindowArea;
                    if (!dc.Visible)
                    {
                        dc.Visible = true;
                    }
                }
                else if (dc.Visible)
                {
                    dc.Visible = false;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DockControl shown = SelectedControl;
            if (shown == null)
            {
                return;
            }
            RendererBase renderer = Renderer;
            Rectangle area = WindowArea;
            Rectangle caption = new Rectangle(area.X, area.Y - CaptionHeight, area.Width, CaptionHeight);
            using (Brush b = new SolidBrush(renderer.CaptionColor))
            {
                e.Graphics.FillRectangle(b, caption);
            }
            TextRenderer.DrawText(e.Graphics, shown.Text, Font, caption, renderer.CaptionTextColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// The document area: a strip of tabs, one for each TabbedDocument, and the selected document
    /// below it. Other controls docked at its top (banners) sit above the strip. Tabs are ordered
    /// by TabIndex.
    /// </summary>
    public class DocumentContainer : DockContainer
    {
        internal const int TabStripHeight = 22;

        private TabbedDocument _selectedDocument;
        private bool _selecting;

        public DocumentContainer()
        {
        }

        /// <summary>The documents in tab order.</summary>
        public TabbedDocument[] Documents
        {
            get
            {
                ArrayList list = new ArrayList();
                foreach (Control c in Controls)
                {
                    TabbedDocument td = c as TabbedDocument;
                    if (td != null && td.IsOpen)
                    {
                        list.Add(td);
                    }
                }
                TabbedDocument[] docs = (TabbedDocument[])list.ToArray(typeof(TabbedDocument));
                // Stable sort on TabIndex (insertion sort keeps equal ones in control order).
                for (int i = 1; i < docs.Length; i++)
                {
                    TabbedDocument d = docs[i];
                    int j = i - 1;
                    while (j >= 0 && docs[j].TabIndex > d.TabIndex)
                    {
                        docs[j + 1] = docs[j];
                        j--;
                    }
                    docs[j + 1] = d;
                }
                return docs;
            }
        }

        public TabbedDocument SelectedDocument
        {
            get
            {
                if (_selectedDocument == null || _selectedDocument.Parent != this || !_selectedDocument.IsOpen)
                {
                    TabbedDocument[] docs = Documents;
                    _selectedDocument = docs.Length > 0 ? docs[0] : null;
                }
                return _selectedDocument;
            }
        }

        protected override void UpdateVisibility()
        {
            // The document area stays shown.
        }

        internal override void ControlOpened(DockControl control)
        {
            PerformLayout();
            Invalidate();
        }

        internal override void ControlClosed(DockControl control)
        {
            if (_selectedDocument == control)
            {
                _selectedDocument = null;
                TabbedDocument next = SelectedDocument;
                if (next != null)
                {
                    SelectDocument(next);
                    return;
                }
            }
            PerformLayout();
            Invalidate();
        }

        /// <summary>
        /// Shows the document and moves the focus into it, which raises its Enter; when no
        /// control in it can take the focus, Enter is raised directly.
        /// </summary>
        internal void SelectDocument(TabbedDocument document)
        {
            if (_selecting)
            {
                return;
            }
            _selecting = true;
            try
            {
                _selectedDocument = document;
                PerformLayout();
                Invalidate();
                if (!document.ContainsFocus)
                {
                    if (document.CanFocus)
                    {
                        document.SelectNextControl(null, true, true, true, false);
                    }
                    if (!document.ContainsFocus)
                    {
                        document.RaiseEnter();
                    }
                }
            }
            finally
            {
                _selecting = false;
            }
        }

        private int TopBandHeight
        {
            get
            {
                int y = 0;
                foreach (Control c in Controls)
                {
                    if (!(c is DockControl) && c.Visible && c.Dock == DockStyle.Top)
                    {
                        y += c.Height;
                    }
                }
                return y;
            }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            Rectangle client = ClientRectangle;
            int y = 0;
            // Top bands in reverse z-order, as docking does (the last added is outermost).
            for (int i = Controls.Count - 1; i >= 0; i--)
            {
                Control c = Controls[i];
                if (!(c is DockControl) && c.Visible && c.Dock == DockStyle.Top)
                {
                    c.SetBounds(0, y, client.Width, c.Height);
                    y += c.Height;
                }
            }
            y += TabStripHeight;
            Rectangle docArea = new Rectangle(0, y, client.Width, Math.Max(client.Height - y, 0));
            TabbedDocument shown = SelectedDocument;
            foreach (DockControl dc in DockControls)
            {
                // Every document gets the document area, so controls moved between tabs keep
                // their anchored places.
                dc.Dock = DockStyle.None;
                dc.Bounds = docArea;
                if (dc == shown)
                {
                    if (!dc.Visible)
                    {
                        dc.Visible = true;
                    }
                }
                else if (dc.Visible)
                {
                    dc.Visible = false;
                }
            }
        }

        /// <summary>The tab rectangles of the documents, in tab order.</summary>
        private ArrayList TabRectangles()
        {
            ArrayList tabs = new ArrayList();
            int top = TopBandHeight;
            int x = 2;
            foreach (TabbedDocument td in Documents)
            {
                Size sz = TextRenderer.MeasureText(td.TabText, Font);
                Rectangle tab = new Rectangle(x, top + 2, sz.Width + 16, TabStripHeight - 2);
                tabs.Add(new object[] { tab, td });
                x += tab.Width + 1;
            }
            return tabs;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            RendererBase renderer = Renderer;
            Rectangle strip = new Rectangle(0, TopBandHeight, ClientRectangle.Width, TabStripHeight);
            using (Brush b = new SolidBrush(renderer.BackgroundColor))
            {
                e.Graphics.FillRectangle(b, strip);
            }
            TabbedDocument shown = SelectedDocument;
            foreach (object[] entry in TabRectangles())
            {
                Rectangle tab = (Rectangle)entry[0];
                TabbedDocument td = (TabbedDocument)entry[1];
                using (Brush b = new SolidBrush(td == shown ? renderer.SelectedTabColor : renderer.TabColor))
                {
                    e.Graphics.FillRectangle(b, tab);
                }
                using (Pen p = new Pen(renderer.BorderColor))
                {
                    e.Graphics.DrawRectangle(p, tab.X, tab.Y, tab.Width, tab.Height - 1);
                }
                using (Font f = new Font(Font, td == shown ? FontStyle.Bold : FontStyle.Regular))
                {
                    TextRenderer.DrawText(e.Graphics, td.TabText, f, tab, SystemColors.ControlText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>The document whose tab is at the point, or null.</summary>
        public TabbedDocument GetDocumentAt(Point point)
        {
            foreach (object[] entry in TabRectangles())
            {
                if (((Rectangle)entry[0]).Contains(point))
                {
                    return (TabbedDocument)entry[1];
                }
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                TabbedDocument td = GetDocumentAt(e.Location);
                if (td != null)
                {
                    td.Activate();
                }
            }
        }
    }
}

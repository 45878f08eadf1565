// Stand-in for TD.SandDock (the SandDock docking library): the windows that dock. A
// TabbedDocument is a tab of a DocumentContainer; a DockableWindow docks at a side of the form
// in a DockContainer and opens and closes there. Only the members the program uses.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    public delegate void DockControlClosingEventHandler(object sender, DockControlClosingEventArgs e);

    public class DockControlClosingEventArgs : CancelEventArgs
    {
        private readonly DockControl _dockControl;

        public DockControlClosingEventArgs(DockControl dockControl, bool cancel)
            : base(cancel)
        {
            _dockControl = dockControl;
        }

        public DockControl DockControl
        {
            get { return _dockControl; }
        }
    }

    /// <summary>
    /// A window that lives in a dock container: it has a caption (Text), a tab text, and is open
    /// (shown in its container) or closed.
    /// </summary>
    public abstract class DockControl : ContainerControl
    {
        private bool _isOpen = true;
        private string _tabText;
        private Rendering.BorderStyle _borderStyle = Rendering.BorderStyle.None;

        protected DockControl()
        {
            AllowClose = true;
            AllowCollapse = true;
            AllowFloat = true;
            ShowOptions = true;
            FloatingSize = new Size(250, 400);
            Guid = Guid.NewGuid();
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public event DockControlClosingEventHandler Closing;

        public event EventHandler Closed;

        public bool AllowClose { get; set; }

        public bool AllowCollapse { get; set; }

        public bool AllowFloat { get; set; }

        public bool ShowOptions { get; set; }

        public Size FloatingSize { get; set; }

        public Guid Guid { get; set; }

        /// <summary>Text of the window's tab; the caption text when not set.</summary>
        public string TabText
        {
            get { return String.IsNullOrEmpty(_tabText) ? Text : _tabText; }
            set
            {
                _tabText = value;
                DockContainer dc = Parent as DockContainer;
                if (dc != null)
                {
                    dc.Invalidate();
                }
            }
        }

        public Rendering.BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                Padding = (value == Rendering.BorderStyle.None) ? Padding.Empty : new Padding(1);
                Invalidate();
            }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
        }

        public DockContainer DockContainer
        {
            get { return Parent as DockContainer; }
        }

        /// <summary>Shows the window in its container (and selects it there).</summary>
        public virtual void Open()
        {
            _isOpen = true;
            Visible = true;
            DockContainer dc = DockContainer;
            if (dc != null)
            {
                dc.ControlOpened(this);
            }
        }

        /// <summary>
        /// Closes the window: Closing is raised first and may cancel; a closed window is hidden
        /// and its container collapses when nothing in it is open.
        /// </summary>
        public virtual void Close()
        {
            if (!_isOpen)
            {
                return;
            }
            DockControlClosingEventArgs e = new DockControlClosingEventArgs(this, false);
            OnClosing(e);
            if (e.Cancel)
            {
                return;
            }
            _isOpen = false;
            Visible = false;
            DockContainer dc = DockContainer;
            if (dc != null)
            {
                dc.ControlClosed(this);
            }
            OnClosed(EventArgs.Empty);
        }

        /// <summary>Opens the window and gives it the focus.</summary>
        public virtual void Activate()
        {
            Open();
            if (!ContainsFocus)
            {
                SelectNextControl(null, true, true, true, false);
            }
        }

        protected virtual void OnClosing(DockControlClosingEventArgs e)
        {
            DockControlClosingEventHandler handler = Closing;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnClosed(EventArgs e)
        {
            EventHandler handler = Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void RaiseEnter()
        {
            OnEnter(EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_borderStyle != Rendering.BorderStyle.None)
            {
                Rectangle r = ClientRectangle;
                r.Width -= 1;
                r.Height -= 1;
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
            }
        }
    }

    /// <summary>A document: one tab of the DocumentContainer.</summary>
    public class TabbedDocument : DockControl
    {
        public TabbedDocument()
        {
        }

        public override void Open()
        {
            base.Open();
        }

        /// <summary>Makes this the shown tab; Enter is raised as focus moves into it.</summary>
        public override void Activate()
        {
            base.Open();
            DocumentContainer dc = Parent as DocumentContainer;
            if (dc != null)
            {
                dc.SelectDocument(this);
            }
            else
            {
                base.Activate();
            }
        }
    }

    /// <summary>A window docked at a side of the form (tool window).</summary>
    public class DockableWindow : DockControl
    {
        public DockableWindow()
        {
        }
    }
}

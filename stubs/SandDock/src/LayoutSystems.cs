// Stand-in for TD.SandDock (the SandDock docking library): the layout systems a dock container
// is described with. They record the windows, the size and the selected window.
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandDock
{
    public abstract class LayoutSystemBase
    {
        private SizeF _workingSize;

        protected LayoutSystemBase()
        {
        }

        protected LayoutSystemBase(int desiredWidth, int desiredHeight)
        {
            _workingSize = new SizeF(desiredWidth, desiredHeight);
        }

        public SizeF WorkingSize
        {
            get { return _workingSize; }
            set { _workingSize = value; }
        }

        /// <summary>The dock controls this layout (and the layouts inside it) holds.</summary>
        public abstract DockControl[] AllControls { get; }
    }

    /// <summary>Layouts side by side (or one above the other).</summary>
    public class SplitLayoutSystem : LayoutSystemBase
    {
        private readonly LayoutSystemBase[] _layoutSystems;

        public SplitLayoutSystem(int desiredWidth, int desiredHeight)
            : this(desiredWidth, desiredHeight, Orientation.Horizontal, new LayoutSystemBase[0])
        {
        }

        public SplitLayoutSystem(int desiredWidth, int desiredHeight, Orientation splitMode, LayoutSystemBase[] layoutSystems)
            : base(desiredWidth, desiredHeight)
        {
            SplitMode = splitMode;
            _layoutSystems = layoutSystems ?? new LayoutSystemBase[0];
        }

        public Orientation SplitMode { get; set; }

        public LayoutSystemBase[] LayoutSystems
        {
            get { return _layoutSystems; }
        }

        public override DockControl[] AllControls
        {
            get
            {
                System.Collections.ArrayList all = new System.Collections.ArrayList();
                foreach (LayoutSystemBase ls in _layoutSystems)
                {
                    all.AddRange(ls.AllControls);
                }
                return (DockControl[])all.ToArray(typeof(DockControl));
            }
        }
    }

    /// <summary>A group of dock controls shown one at a time (tabs).</summary>
    public class ControlLayoutSystem : LayoutSystemBase
    {
        private readonly DockControl[] _controls;

        public ControlLayoutSystem(int desiredWidth, int desiredHeight, DockControl[] controls, DockControl selectedControl, bool collapsed)
            : base(desiredWidth, desiredHeight)
        {
            _controls = controls ?? new DockControl[0];
            SelectedControl = selectedControl;
            Collapsed = collapsed;
        }

        public DockControl SelectedControl { get; set; }

        public bool Collapsed { get; set; }

        public DockControl[] Controls
        {
            get { return _controls; }
        }

        public override DockControl[] AllControls
        {
            get { return _controls; }
        }
    }
}

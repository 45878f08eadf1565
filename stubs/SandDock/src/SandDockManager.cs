// Stand-in for TD.SandDock (the SandDock docking library): the manager that ties the dock
// containers of one form together. Only the members the program uses.
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TD.SandDock.Rendering;

namespace TD.SandDock
{
    /// <summary>
    /// Keeps the dock containers of a form (each registers itself when its Manager is set) and the
    /// size limits of the containers.
    /// </summary>
    public class SandDockManager : Component
    {
        private readonly ArrayList _containers = new ArrayList();
        private int _maximumDockContainerSize = 500;
        private int _minimumDockContainerSize = 30;

        public SandDockManager()
        {
        }

        public SandDockManager(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>The control the containers dock in (normally the form).</summary>
        public Control DockSystemContainer { get; set; }

        public Form OwnerForm { get; set; }

        public RendererBase Renderer { get; set; }

        /// <summary>Largest width (or height) a user may drag a dock container to.</summary>
        public int MaximumDockContainerSize
        {
            get { return _maximumDockContainerSize; }
            set { _maximumDockContainerSize = value; }
        }

        public int MinimumDockContainerSize
        {
            get { return _minimumDockContainerSize; }
            set { _minimumDockContainerSize = value; }
        }

        /// <summary>The containers managed, in the order they were joined.</summary>
        public DockContainer[] GetDockContainers()
        {
            return (DockContainer[])_containers.ToArray(typeof(DockContainer));
        }

        internal void Register(DockContainer container)
        {
            if (!_containers.Contains(container))
            {
                _containers.Add(container);
            }
        }

        internal void Unregister(DockContainer container)
        {
            _containers.Remove(container);
        }
    }
}

using System.ComponentModel;
using System.Web.UI;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI {
  /// <summary>
  /// Web wrapper around the Windows Forms resource table. Members delegate to InnerControl.
  /// </summary>
  [Description("Displays a hierarchical table of resources.")]
  [ToolboxData("<{0}:ResourceTable runat=server></{0}:ResourceTable>")]
  [LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
  public class ResourceTable : GanttTable, IResourceRowController, IGanttRowController {
    public ResourceTable()
      : base(new ILOG.Views.Gantt.Windows.Forms.ResourceTable(null, false)) {
    }
    new internal ILOG.Views.Gantt.Windows.Forms.ResourceTable InnerControl {
      get {
	return (ILOG.Views.Gantt.Windows.Forms.ResourceTable)base.InnerControl;
      }
    }

    /// <summary>
    /// Gets the resource that corresponds to the specified row index.
    /// </summary>
    /// <param name="rowIndex">A row index.</param>
    /// <returns>The resource that corresponds to the specified index, or null if there is no 
    /// resource displayed at that index (for example with a group row).</returns>
    public IResource GetResourceAt(int rowIndex) {
      return InnerControl.GetResourceAt(rowIndex);
    }

    /// <summary>
    /// Gets the collection of selected resources.
    /// </summary>
    /// <returns>The resources that are selected.</returns>
    public IResource[] GetSelectedResources() {
      return InnerControl.GetSelectedResources();
    }

    /// <summary>
    /// Gets the resource that has the current index.
    /// </summary>
    /// <returns>The resource which has the current index.</returns>
    public IResource GetCurrentResource() {
      return InnerControl.GetCurrentResource();
    }

    /// <summary>
    /// Resources are keyed by their ID, and group rows by a group ID, so a value can be looked up
    /// again from its ID.
    /// </summary>
    protected override string GetIDFromValue(object o) {
      IResource resource = o as IResource;
      if (resource != null) {
        return resource.ID;
      }
      return ILOG.Views.Internal.PropertyDescriptorUtil.GetGroupID(o);
    }

    /// <summary>
    /// A resource lookup is tried first, then the group lookup. With no model, null is returned.
    /// </summary>
    protected override object GetValueFromID(string id) {
      if (GanttModel == null) {
        return null;
      }
      object value = GanttModel.FindResource(id);
      if (value != null) {
        return value;
      }
      return TreeModelView.FindGroup(id);
    }

    /// <summary>
    /// Provides a resource data that should be inserted into the resource model.
    /// </summary>
    /// <param name="id">The identifier of the resource to insert.</param>
    /// <param name="name">The name of the resource to insert.</param>
    /// <returns>The index of the resource in the resource collection.
    /// If the resource cannot be inserted, the method returns -1.</returns>
    public int NewResource(string id, string name) {
      // A null name becomes empty before it reaches the inner table; a null id is passed on
      // unchanged.
      if (name == null) {
        name = string.Empty;
      }
      return InnerControl.NewResource(id, name);
    }
  }
}

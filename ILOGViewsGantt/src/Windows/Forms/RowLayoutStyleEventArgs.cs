using System;

using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {

  /// <summary>
  /// Event arguments for schedule sheet component where the activity layout
  /// style for a given resource is requested.
  /// </summary>
  public class RowLayoutStyleEventArgs : EventArgs {
    /// <summary>
    /// SetResource can replace this reference after construction, so one instance may serve several
    /// resources in turn.
    /// </summary>
    private IResource _resource;
    /// <summary>
    /// Not set by the constructor, so it holds the enum's default value until a handler assigns
    /// one.
    /// </summary>
    private ActivityLayoutStyle _style;

    internal RowLayoutStyleEventArgs(IResource resource) {
      _resource = resource;
    }

    /// <summary>
    /// Returns the resource for which the layout style is queried.
    /// </summary>
    /// <value>The resource for which the layout style is queried.</value>
    public IResource Resource {
      get {
        return _resource;
      }
    }

    /// <summary>
    /// Sets the resource for which the layout style is queried.
    /// </summary>
    /// <param name="resource">The new resource.</param>
    internal void SetResource(IResource resource) {
      // Replacing the resource leaves the previous style in place, so a handler that does not
      // assign one keeps the last value.
      _resource = resource;
    }

    /// <summary>
    /// Gets or sets the activity layout style for the <see cref="Resource"/>.
    /// </summary>
    /// <value> The activity layout style for the <see cref="Resource"/>.
    /// </value>
    public ActivityLayoutStyle ActivityLayoutStyle {
      get {
        return _style;
      }
      set {
        _style = value;
      }
    }
  }
}

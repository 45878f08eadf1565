namespace ILOG.Views.Gantt.Data {

  /// <summary>
  ///  Describes the argument passed to event handlers of a
  /// GanttModelAdapter
  /// </summary>
  public class GanttModelAdapterEventArgs : System.EventArgs {
    /// <summary>
    /// Entity is supplied by the code that raises the event and is returned as given, with no
    /// check.
    /// </summary>
    private object _entity;
    private System.Data.DataRow _row;

    /// <summary>
    /// Constructs a new GanttModelAdapterEventArgs instance.
    /// </summary>
    public GanttModelAdapterEventArgs(System.Data.DataRow row, object entity) {
      _row = row;
      _entity = entity;
    }

    /// <exclude/>
    public object Entity {
      get {
        return _entity;
      }
    }

    /// <summary>
    /// The DataRow that accesses the raw data.
    /// </summary>
    public System.Data.DataRow DataRow {
      get {
        return _row;
      }
    }
  }
}

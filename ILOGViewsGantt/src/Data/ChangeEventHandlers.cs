namespace ILOG.Views.Gantt.Data
{
    /// <summary>Handles the changes of the activities of a model.</summary>
    public delegate void ActivitiesChangeEventHandler(object sender, ActivitiesChangeEventArgs e);

    /// <summary>Handles the changes of the resources of a model.</summary>
    public delegate void ResourcesChangeEventHandler(object sender, ResourcesChangeEventArgs e);

    /// <summary>Handles the changes of the constraints of a model.</summary>
    public delegate void ConstraintsChangeEventHandler(object sender, ConstraintsChangeEventArgs e);

    /// <summary>Handles the changes of the reservations of a model.</summary>
    public delegate void ReservationsChangeEventHandler(object sender, ReservationsChangeEventArgs e);

    /// <summary>Handles the rows read or written by a model adapter.</summary>
    public delegate void GanttModelAdapterEventHandler(object sender, GanttModelAdapterEventArgs e);

    /// <summary>Handles the XML elements written or read by a model serializer.</summary>
    public delegate void XmlElementSerializedEventHandler(object sender, XmlElementSerializedEventArgs e);
}

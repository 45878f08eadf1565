namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>Handles the BeforeCreateConstraint event.</summary>
    public delegate void BeforeCreateConstraintEventHandler(object sender, BeforeCreateConstraintEventArgs e);

    /// <summary>Handles the BeforeEditActivity event.</summary>
    public delegate void BeforeEditActivityEventHandler(object sender, BeforeEditActivityEventArgs e);

    /// <summary>Handles the BeforeMoveReservation event.</summary>
    public delegate void BeforeMoveReservationEventHandler(object sender, BeforeMoveReservationEventArgs e);

    /// <summary>Handles the CreateActivity event.</summary>
    public delegate void CreateActivityEventHandler(object sender, CreateActivityEventArgs e);

    /// <summary>Handles the DrawConstraintLink event.</summary>
    public delegate void DrawConstraintLinkEventHandler(object sender, DrawConstraintLinkEventArgs e);

    /// <summary>Handles the DrawGanttSheetRow event.</summary>
    public delegate void DrawGanttSheetRowEventHandler(object sender, DrawGanttSheetRowEventArgs e);

    /// <summary>Handles the DrawTimeScaleRow event.</summary>
    public delegate void DrawTimeScaleRowEventHandler(object sender, DrawTimeScaleRowEventArgs e);

    /// <summary>Handles the HitTestConstraintLink event.</summary>
    public delegate void HitTestConstraintLinkEventHandler(object sender, HitTestConstraintLinkEventArgs e);

    /// <summary>Handles the LayoutReservations event.</summary>
    public delegate void LayoutReservationsEventHandler(object sender, LayoutReservationsEventArgs e);

    /// <summary>Handles the QueryActivityEditable event.</summary>
    public delegate void QueryActivityEditableEventHandler(object sender, QueryActivityEditableEventArgs e);

    /// <summary>Handles the QueryReservationZOrder event.</summary>
    public delegate void QueryReservationZOrderEventHandler(object sender, QueryReservationZOrderEventArgs e);

    /// <summary>Handles the RowLayoutStyle event.</summary>
    public delegate void RowLayoutStyleEventHandler(object sender, RowLayoutStyleEventArgs e);
}

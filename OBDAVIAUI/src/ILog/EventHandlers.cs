namespace OBDAVIA.UI.ILog
{
    /// <summary>Raised by GanttModelMgr when a job is picked (e.g. in the jobs list) so the
    /// schedule can scroll to it.</summary>
    public delegate void JobSelectedEventHandeler(object sender, JobSelectedEventArgs e);

    /// <summary>Raised by GanttModelMgr after a modeler row took on a new status.</summary>
    public delegate void ModelerResourceUpdatedEventHandeler(object sender, ModelerResourceUpdatedEventArgs e);
}

namespace ILOG.Views.Gantt.Data
{
    /// <summary>The shape of the symbols drawn at the ends of an activity bar.</summary>
    public enum BarSymbolShape
    {
        Diamond,
        DownPentagon,
    }
}

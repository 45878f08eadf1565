namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Part interior styles, spelled as the engine's partInteriorStyle modes
    /// </summary>
    public enum PartInteriorStyles
    {
        solid, sparse, semisparse, doublesparse, wide, polyjet
    }

    /// <summary>
    /// Support styles, spelled as the engine's supportType modes
    /// </summary>
    public enum SupportTypes
    {
        basic, sparse, convex, surround, breakaway, minimal, smart, fullcure
    }
}

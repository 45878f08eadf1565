/*
 * Unit, size, result and STL-unit enums shared by the public interfaces.
 */
namespace Telnedex.Insight.Interop
{
    public enum InsightUnitTypes
    {
        ProgressLengthUnits,
        ProgressVolumeUnits,
        // Spellings of the job processor
        Position = ProgressLengthUnits,
        Volume = ProgressVolumeUnits
    };

    public enum ModelSizes
    {
        large,
        ok,
        small
    };

    public enum ProgressResultStates
    {
        ok,
        warning,
        cancel,
        error
    };

    public enum StlUnitStringTypes
    {
        inches,
        mm
    }
}

/*
 * Exposes the engine's settings and results as properties. Read-write ones such as slice height,
 * support type, STL units and scale are job settings. Read-only ones report STL statistics, sizes,
 * estimates, progress state and the last message or error. Each selectable setting comes with a
 * *Default value and a *List that pairs choices with display text; for slice height that list is a
 * plain collection of floats. The three *Exist flags tell which processing steps already have
 * output.
 */
using System;
using System.Collections.Generic;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    public interface IInsightVars
    {
        bool AutoCenterToolpath { get; set; }
        bool AutoMinWall { get; set; }
        /// <summary>
        /// Has no setter, unlike DefaultStlUnits and StlUnits.
        /// </summary>
        bool AutoSilentStlUnits { get; }
        bool CheckStlSize { get; set; }
        string CurrentPrinter { get; set; }
        StlUnitStringTypes DefaultStlUnits { get; set; }
        bool DoSectionAfterSlicing { get; set; }
        double EstimatedModelVolume { get; }
        double EstimatedSupportVolume { get; }
        TimeSpan EstimatedTime { get; }
        string LastErrorMsg { get; }
        string LastMessage { get; }
        PrinterTypes PrinterType { get; set; }
        IDictionary<PrinterTypes, string> PrinterTypeList { get; }
        ModelSizes ModelSize { get; }
        Size3D OriginalStlSize { get; }
        PartInteriorStyles PartInteriorStyle { get; set; }
        PartInteriorStyles PartInteriorStyleDefault { get; }
        IDictionary<PartInteriorStyles, string> PartInteriorStyleList { get; }
        ProgressResultStates ProgressResult { get; }
        float SliceHeight { get; set; }
        float SliceHeightDefault { get; }
        ICollection<float> SliceHeightList { get; }
        bool SlicesExist { get; }
        int StlAutoClosedCurves { get; }
        int StlBadFacets { get; }
        int StlBadFacetsOrient { get; }
        string StlComment { get; }
        int StlFacetCount { get; }
        int StlFileFacetCount { get; }
        int StlFlippedNormals { get; }
        int StlFreeEdges { get; }
        float StlMemory { get; }
        int StlMergedCurves { get; }
        int StlOpenCurves { get; }
        string StlPath { get; }
        float StlScale { get; set; }
        int StlSelfIntersectCurves { get; }
        int StlSmallCurves { get; }
        Size3D StlSize { get; }
        int StlUniqueEdges { get; }
        int StlUniqueVertices { get; }
        StlUnitStringTypes StlUnits { get; set; }
        IDictionary<StlUnitStringTypes, string> StlUnitsList { get; }
        bool StlUseNormals { get; }
        bool SupportsExist { get; }
        SupportTypes SupportType { get; set; }
        SupportTypes SupportTypeDefault { get; }
        IDictionary<SupportTypes, string> SupportTypeList { get; }
        bool ToolpathsExist { get; }
        string UserName { get; }

        void ClearLastError();
        void ClearInterrupts();
        /// <summary>
        /// Takes any printer type, not only the current PrinterType, so envelopes can be compared
        /// before switching.
        /// </summary>
        BuildEnvelope GetBuildEnvelope(PrinterTypes printerType);
    }
}

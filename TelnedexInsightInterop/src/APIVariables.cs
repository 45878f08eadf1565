/*
 * Collects, as compile-time string constants, the variable names that are passed into the native
 * engine. The class holds no state and no methods, so callers reference a constant instead of
 * repeating the literal. Because each member is a const, its text is copied into every use when
 * the code is compiled. The names cover STL statistics and options, slicing and support settings,
 * volume and time estimates, message and error text, and session details such as the user name.
 */
using System;
using System.Security;
using Telnedex.Extensions;
using Telnedex.Insight;
using Telnedex.Units;

namespace Telnedex.Insight.Interop
{
    /// <summary>
    /// Static and internal, so only this assembly can reach the names and there is nothing to
    /// construct.
    /// </summary>
    internal static class APIVariables
    {

        // String variable names, used to call into insightinterop.dll

        internal const string AltMatlVolume = "altMatlVolume";
        /// <summary>
        /// Each value is its member's name with the first letter lowercased, from altMatlVolume to
        /// userName. The text, not the C# name, is what the engine receives, so renaming a member
        /// is harmless but editing a value changes which engine variable is named.
        /// </summary>
        internal const string AutoCenterToolpath = "autoCenterToolpath";
        internal const string AutoMinWall = "autoMinWall";
        internal const string AutoSilentStlUnits = "autoSilentStlUnits";
        internal const string CalledByLauncher = "calledByLauncher";
        internal const string CheckStlSize = "checkStlSize";
        internal const string CurrentModeler = "currentModeler";
        internal const string DefaultStlUnits = "defaultStlUnits";
        internal const string DoSectionAfterSlicing = "doSectionAfterSlicing";
        internal const string EstimatedTime = "estimatedTime";
        internal const string LastErrorMsg = "lastErrorMsg";
        internal const string LastMessage = "lastMessage";
        internal const string MainMatlVolume = "mainMatlVolume";
        internal const string ModelerType = "modelerType";
        internal const string ModelSize = "modelSize";
        internal const string OriginalStlSize = "originalStlSize";
        internal const string PartInteriorStyle = "partInteriorStyle";
        internal const string ProgressResult = "progressResult";
        internal const string ServerPassword = "serverPassword";
        internal const string SliceHeight = "sliceHeight";
        internal const string StlAutoClose = "stlAutoClose";
        internal const string StlBadFacets = "stlBadFacets";
        internal const string StlComment = "stlComment";
        internal const string StlFacetCount = "stlFacetCount";
        internal const string StlFacets = "stlFacets";
        internal const string StlFlipNormal = "stlFlipNormal";
        internal const string StlFreeEdges = "stlFreeEdges";
        internal const string StlMemory = "stlMemory";
        internal const string StlMerged = "stlMerged";
        internal const string StlOpenIsle = "stlOpenIsle";
        internal const string StlPath = "stlPath";
        internal const string StlScale = "stlScale";
        internal const string StlSelfIntersect = "stlSelfIntersect";
        internal const string StlSize = "stlSize";
        internal const string StlSmall = "stlSmall";
        internal const string StlUnits = "stlUnits";
        internal const string StlUniqueEdges = "stlUniqueEdges";
        internal const string StlUniqueVertices = "stlUniqueVertices";
        internal const string StlUseNormals = "stlUseNormals";
        internal const string StlVeryBadFacets = "stlVeryBadFacets";
        internal const string SupportType = "supportType";
        internal const string UnmExceptionMsg = "unmExceptionMsg";
        internal const string UnmHiddenCmdErrMsg = "unmHiddenCmdErrMsg";
        internal const string UserName = "userName";

    }
}

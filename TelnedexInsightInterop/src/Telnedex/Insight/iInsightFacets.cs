/*
 * Exposes the STL and variable facets of the Insight API by turning each property read or write
 * and each method call into text commands and variable lookups against the native Insight and Spdq
 * libraries through InteropHelper. Nothing is cached, so nearly every access costs a native round
 * trip. The one piece of managed state is connexOverride: choosing the Connex printer only sets
 * that flag, and PrinterType and the Connex-aware defaults and lists then answer with fixed values
 * instead of asking the native side. Validated setters check their validator attributes before
 * sending, and GetBuildEnvelope switches PrinterType temporarily and then restores it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Telnedex.Insight.Interop;

namespace Telnedex.Insight
{
    internal class InsightSTL : IInsightSTL
    {
        /// <summary>
        /// Rotate the STL in specified direction by specified angle.  This may be called multiple
        /// times to achieve arbitrary rotations.  Any existing slices, supports, and toolpaths
        /// will be discarded.
        /// </summary>
        public void RotateSTL (RotationDirections direction, 
            [FloatParameterValidator(0.0f, true, 360.0f, true)]float degrees)
        {
            // Checks degrees against the FloatParameterValidator bounds on the parameter before
            // anything reaches the native side.
            ValidationMgr.ValidateParam(this, nameof(RotateSTL), nameof(degrees), degrees);

            String dirString = RotationDirectionsExtensions.ToCmdString(direction);

            // The angle uses invariant culture, so 90.5 degrees is sent as "rotateSTL <direction>
            // 90.5"; the reply is not checked.
            InteropHelper.DoInsightCommand(
                String.Format("rotateSTL {0} {1}", dirString, 
                              degrees.ToString(CultureInfo.InvariantCulture)));
        }

        public string StlFitsInEnvelope()
        {
            // Returns the native reply text unchanged rather than interpreting it.
            return (InteropHelper.DoInsightCommand("StlFitsInEnvelope"));
        }
    }

    /// <summary>
    /// Each property maps to one native variable or command, and getters query again on every call,
    /// so two reads can differ if the native state changes in between.
    /// </summary>
    internal class InsightVars : IInsightVars
    {
        /// <summary>
        /// Set when PrinterType is assigned Connex and cleared by assigning any other type; while
        /// it is set, the native modelerType keeps its previous value and the Connex-aware members
        /// return fixed answers.
        /// </summary>
        private bool connexOverride;

        public bool AutoCenterToolpath
        {
            get
            {
                return InteropHelper.GetInsightBool("autoCenterToolpath");
            }
            set
            {
                InteropHelper.PutInsightString("autoCenterToolpath", value ? "true" : "false");
            }
        }

        public bool AutoMinWall
        {
            get
            {
                return InteropHelper.GetInsightBool("autoMinWall");
            }
            set
            {
                InteropHelper.PutInsightString("autoMinWall", value ? "true" : "false");
            }
        }

        public bool AutoSilentStlUnits
        {
            get
            {
                return InteropHelper.GetInsightBool("autoSilentStlUnits");
            }
        }

        public bool CheckStlSize
        {
            get
            {
                return InteropHelper.GetInsightBool("checkStlSize");
            }
            set
            {
                // Written with setGlobal rather than setVar, the same way InsightAPI sets this
                // default.
                InteropHelper.PutInsightStringGlobal("checkStlSize", value ? "true" : "false");
            }
        }

        public String CurrentPrinter
        {
            get
            {
                return InteropHelper.GetSpdqString("currentModeler");
            }

            set
            {
                InteropHelper.PutSpdqString("currentModeler", value);
                // After Spdq stores the new modeler name, a separate command notifies Spdq of the
                // change.
                InteropHelper.DoSpdqCommand("currentModelerChanged currentModeler value");
            }
        }

        public StlUnitStringTypes DefaultStlUnits
        {
            get
            {
                // The native text is mapped onto the enum case-insensitively, with "_" prepended
                // when it starts with a digit; text with no matching member makes Enum.Parse
                // throw.
                return EnumMapper<StlUnitStringTypes>.FromString(
                    InteropHelper.GetInsightString("defaultStlUnits"));
            }
            set
            {
                InteropHelper.PutInsightString("defaultStlUnits", value.ToString());
            }
        }

        public bool DoSectionAfterSlicing
        {
            get
            {
                return InteropHelper.GetInsightBool("doSectionAfterSlicing");
            }
            set
            {
                InteropHelper.PutInsightString("doSectionAfterSlicing", value ? "true" : "false");
            }
        }

        public double EstimatedModelVolume
        {
            get
            {
                return Convert.ToDouble(
                    InteropHelper.GetInsightString("mainMatlVolume"), CultureInfo.InvariantCulture);
            }
        }

        public double EstimatedSupportVolume
        {
            get
            {
                return Convert.ToDouble(
                    InteropHelper.GetInsightString("altMatlVolume"), CultureInfo.InvariantCulture);
            }
        }

        public TimeSpan EstimatedTime
        {
            get
            {
                Double seconds = Convert.ToDouble(
                    InteropHelper.GetInsightString("estimatedTime"), CultureInfo.InvariantCulture);

                // The native value is in seconds, so "90.5" gives a TimeSpan of 1 minute 30.5
                // seconds.
                return TimeSpan.FromSeconds(seconds);
            }
        }

        public String LastErrorMsg
        {
            get
            {
                return InteropHelper.GetInsightString("lastErrorMsg");
            }
        }

        public String LastMessage
        {
            get
            {
                return InteropHelper.GetInsightString("lastMessage");
            }
        }

        // Must also override PrinterTypeList if added to
        public PrinterTypes PrinterType
        {
            get
            {
                // With the override set, Connex is returned without a native query, whatever
                // modelerType holds.
                return
                    connexOverride ? PrinterTypes.Connex :
                    EnumMapper<PrinterTypes>.FromString(InteropHelper.GetInsightString("modelerType"));
            }
            set
            {
                if (value != PrinterTypes.Connex)
                {
                    connexOverride = false;
                    // The order matters: modelerType is written before RereadDefFiles so that the
                    // reread loads the new type's definitions, and updateSupportTypes runs only
                    // once that reread succeeds; a failed reread throws with modelerType already
                    // changed.
                    InteropHelper.PutInsightString("modelerType", value.ToUnmString());

                    InteropHelper.RereadDefFiles();
                    InteropHelper.DoInsightCommand("updateSupportTypes");
                }
                else
                {
                    // Connex is recorded only in managed state; nothing is sent to the native
                    // libraries.
                    connexOverride = true;
                }
            }
        }

        // Must also override getter as exceptions
        public IDictionary<PrinterTypes, String> PrinterTypeList
        {
            get { return ModeLister<PrinterTypes>.GetVariableModes("modelerType"); }
        }

        public ModelSizes ModelSize
        {
            get
            {
                return EnumMapper<ModelSizes>.FromString(InteropHelper.GetInsightString("modelSize"));
            }
        }

        public Size3D OriginalStlSize
        {
            get
            {
                return new Size3D(InteropHelper.GetInsightString("originalStlSize"));
            }
        }

        public PartInteriorStyles PartInteriorStyle
        {
            get
            {
                return EnumMapper<PartInteriorStyles>.FromString(
                    InteropHelper.GetInsightString("partInteriorStyle"));
            }
            set
            {
                InteropHelper.PutInsightString("partInteriorStyle", value.ToString());
            }
        }

        public PartInteriorStyles PartInteriorStyleDefault
        {
            get
            {
                // The PrinterType read here makes its own native query unless the override is set;
                // for other types the default comes from "vardata partInteriorStyle -default".
                return PrinterType == PrinterTypes.Connex ? PartInteriorStyles.polyjet :
                    EnumMapper<PartInteriorStyles>.FromString(
                        InteropHelper.DoInsightCommand(
                            String.Format ("vardata {0} -default", "partInteriorStyle")));
            }
        }

        // Must also override PartInteriorStyle and
        // PartInteriorStyleDefault if added to
        public IDictionary<PartInteriorStyles, String> PartInteriorStyleList
        {
            get
            {
                // Connex gets a single-entry dictionary in place of the native mode list.
                return PrinterType == PrinterTypes.Connex ?
                    new Dictionary<PartInteriorStyles, String>() 
                        {{ PartInteriorStyles.polyjet, "polyjet" }} :
                    ModeLister<PartInteriorStyles>.GetVariableModes("partInteriorStyle");
            }
        }

        public ProgressResultStates ProgressResult
        {
            get
            {
                return EnumMapper<ProgressResultStates>.FromString(
                    InteropHelper.GetInsightString("progressResult"));
            }
        }

        [FloatPropertyValidator(0.0f, false, 0.013f, true)]
        public float SliceHeight
        {
            get
            {
                return InteropHelper.GetInsightFloat("sliceHeight");
            }
            set
            {
                // Validation runs first, so an out-of-range value is rejected before the native
                // variable changes.
                ValidationMgr.ValidateProp(this, nameof(SliceHeight), value);
                InteropHelper.PutInsightFloat("sliceHeight", value);
                // If confirmModelerSetup does not answer "ok", InteropBadResultException is thrown
                // even though sliceHeight has already been written.
                InteropHelper.RereadDefFiles();
            }
        }

        [Obsolete("Don't use, due to bug (CR6817).  Use SliceHeight property instead")]
        public float SliceHeightDefault
        {
            get
            {
                return PrinterType == PrinterTypes.Connex ? 0.0006f :
                    InteropHelper.DoInsightCommandFloat(
                        String.Format ("vardata {0} -default", "sliceHeight"));
            }
        }

        // Must also override SliceHeight getter if added to
        public ICollection<float> SliceHeightList
        {
            get
            {
                List<float> result = new List<float>();

                if (PrinterType == PrinterTypes.Connex)
                {
                    result.Add(0.0006f);
                }
                else
                {
                    // The reply is a space-separated list, and RemoveEmptyEntries drops runs of
                    // spaces, so "0.010  0.013" gives two values and an empty reply gives an empty
                    // list.
                    String[] allVals = InteropHelper.DoInsightCommand(
                         String.Format("getPossibleValuesList {0} length", "sliceHeight"))
                         .Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);

                    foreach (String str in allVals)
                    {
                        // A token that is not an invariant-culture float throws FormatException,
                        // and no partial list is returned.
                        result.Add(float.Parse(str, CultureInfo.InvariantCulture));
                    }
                }

                return result;
            }
        }

        public Boolean SlicesExist
        {
            // Uses a command rather than a variable read; only a reply equal to "true", ignoring
            // case, counts as present.
            get{ return InteropHelper.DoInsightCommandBool("slicesExist"); }
        }

        /// <summary>
        /// Like the other integer counters below, this throws FormatException if the native value
        /// is empty or not an integer.
        /// </summary>
        public int StlAutoClosedCurves
        {
            get
            {
                return InteropHelper.GetInsightInt("stlAutoClose");
            }
        }

        public int StlBadFacets
        {
            get
            {
                return InteropHelper.GetInsightInt("stlBadFacets");
            }
        }

        public int StlBadFacetsOrient
        {
            get
            {
                return InteropHelper.GetInsightInt("stlVeryBadFacets");
            }
        }

        public String StlComment
        {
            get
            {
                return InteropHelper.GetInsightString("stlComment");
            }
        }

        public int StlFacetCount
        {
            get
            {
                return InteropHelper.GetInsightInt("stlFacetCount");
            }
        }

        public int StlFileFacetCount
        {
            get
            {
                return InteropHelper.GetInsightInt("stlFacets");
            }
        }

        public int StlFlippedNormals
        {
            get
            {
                return InteropHelper.GetInsightInt("stlFlipNormal");
            }
        }

        public int StlFreeEdges
        {
            get
            {
                return InteropHelper.GetInsightInt("stlFreeEdges");
            }
        }

        public float StlMemory
        {
            get
            {
                return InteropHelper.GetInsightFloat("stlMemory");
            }
        }

        public int StlMergedCurves
        {
            get
            {
                return InteropHelper.GetInsightInt("stlMerged");
            }
        }

        public int StlOpenCurves
        {
            get
            {
                return InteropHelper.GetInsightInt("stlOpenIsle");
            }
        }

        public String StlPath
        {
            get
            {
                return InteropHelper.GetInsightString("stlPath");
            }
        }

        [FloatPropertyValidator(0.0f, false, float.MaxValue, true)]
        public float StlScale
        {
            get
            {
                return InteropHelper.GetInsightFloat("stlScale");
            }
            set
            {
                // Only the validator bounds are checked; unlike SliceHeight, no def-file reread
                // follows.
                ValidationMgr.ValidateProp(this, nameof(StlScale), value);
                InteropHelper.PutInsightFloat("stlScale", value);
            }
        }

        public int StlSelfIntersectCurves
        {
            get
            {
                return InteropHelper.GetInsightInt("stlSelfIntersect");
            }
        }

        public Size3D StlSize
        {
            get
            {
                return new Size3D(InteropHelper.GetInsightString("stlSize"));
            }
        }

        public int StlSmallCurves
        {
            get
            {
                return InteropHelper.GetInsightInt("stlSmall");
            }
        }

        public int StlUniqueEdges
        {
            get
            {
                return InteropHelper.GetInsightInt("stlUniqueEdges");
            }
        }

        public int StlUniqueVertices
        {
            get
            {
                return InteropHelper.GetInsightInt("stlUniqueVertices");
            }
        }

        public StlUnitStringTypes StlUnits
        {
            get
            {
                return EnumMapper<StlUnitStringTypes>.FromString(
                    InteropHelper.GetInsightString("stlUnits"));
            }
            set
            {
                InteropHelper.PutInsightString("stlUnits", value.ToString());
            }
        }

        // Must also override StlUnits setter as exception
        public IDictionary<StlUnitStringTypes, String> StlUnitsList
        {
            get { return ModeLister<StlUnitStringTypes>.GetVariableModes ("stlUnits"); }
        }

        public bool StlUseNormals
        {
            get
            {
                return InteropHelper.GetInsightBool("stlUseNormals");
            }
        }

        public Boolean SupportsExist
        {
            get { return InteropHelper.DoInsightCommandBool("supportsExist"); }
        }

        public SupportTypes SupportType
        {
            get
            {
                return EnumMapper<SupportTypes>.FromString(
                    InteropHelper.GetInsightString("supportType"));
            }
            set
            {
                InteropHelper.PutInsightString("supportType", value.ToString());
            }
        }

        public SupportTypes SupportTypeDefault
        {
            get
            {
                // Connex answers fullcure without a native query, matching the single entry that
                // SupportTypeList gives for Connex.
                return PrinterType == PrinterTypes.Connex ? SupportTypes.fullcure :
                    EnumMapper<SupportTypes>.FromString(
                        InteropHelper.DoInsightCommand(
                            String.Format ("vardata {0} -default", "supportType")));
            }
        }

        // Must also override SupportType and
        // SupportTypeDefault getter if added to
        public IDictionary<SupportTypes, String> SupportTypeList
        {
            get
            {
                return PrinterType == PrinterTypes.Connex ?
                    new Dictionary<SupportTypes, String>() 
                        {{ SupportTypes.fullcure, "fullcure" }} :
                    ModeLister<SupportTypes>.GetVariableModes("supportType");
            }
        }

        public Boolean ToolpathsExist
        {
            get { return InteropHelper.DoInsightCommandBool("toolpathsExist"); }
        }

        public String UserName
        {
            get
            {
                return InteropHelper.GetInsightString("userName");
            }
        }

        public void ClearLastError()
        {
            // Clears both the visible and the hidden error-message variables in both libraries;
            // each empty value goes out as "setVar name {}".
            InteropHelper.PutInsightString("lastErrorMsg", "");
            InteropHelper.PutSpdqString("lastErrorMsg", "");
            InteropHelper.PutInsightString("unmHiddenCmdErrMsg", "");
            InteropHelper.PutSpdqString("unmHiddenCmdErrMsg", "");
        }

        //Reset/clear the unmanaged interrupts in Insight and Spdq
        //Set progressResult to "ok"
        public void ClearInterrupts()
        {
            // Resets the Spdq interrupt (the native one and the flag its interrupt callback
            // answers with) and marks the last result as ok.
            InteropHelper.DoSpdqCommand("resetInterrupt");
            SpdqProgress.ClearInterrupt();
            // ProgressResultStates.ok formats as its member name, so the command sent is "set
            // progressResult ok".
            InteropHelper.DoInsightCommand( 
                String.Format("set progressResult {0}", ProgressResultStates.ok));
        }
        
        // Must update below if this is expanded to support non-Connex
        // printers
        public BuildEnvelope GetBuildEnvelope (PrinterTypes printerType)
        {
            // The current type, including a Connex override, is saved for restoring. Assigning
            // PrinterType goes through the full setter, so a non-Connex value also writes
            // modelerType and rereads the def files.
            PrinterTypes origPrinterType = PrinterType;
            PrinterType = printerType;

            if (printerType == PrinterTypes.Connex)
            {
                // Connex uses fixed dimensions with zero gutters and no native query; restoring a
                // non-Connex original still writes modelerType and rereads the def files.
                PrinterType = origPrinterType;
                return new BuildEnvelope (19.3, 15.4, 7.9, 0d, 0d);
            }

            // Returns separate floating point values for
            // X, Y, Z with a space between
            String envelopeString = InteropHelper.DoInsightCommand(
                String.Format("set {0}:envelope", printerType.ToUnmString())).Trim();

            // A trimmed reply such as "10 10 12" splits into X, Y and Z in elements 0 to 2.
            String[] envArray = envelopeString.Split (new char[] { ' ' });

            String gutterXString = InteropHelper.DoInsightCommand(
                String.Format ("set {0}:packGutterX", printerType.ToUnmString()));

            String gutterYString = InteropHelper.DoInsightCommand(
              String.Format ("set {0}:packGutterY", printerType.ToUnmString()));

            // The type is restored before any parsing, so a malformed number still leaves the
            // original printer type in place.
            PrinterType = origPrinterType;

            // Arguments go in the order X, Y, Z, X gutter, Y gutter, each parsed with invariant
            // culture.
            return new BuildEnvelope (
                Double.Parse (envArray[0], CultureInfo.InvariantCulture),
                Double.Parse (envArray[1], CultureInfo.InvariantCulture),
                Double.Parse (envArray[2], CultureInfo.InvariantCulture),
                Double.Parse (gutterXString, CultureInfo.InvariantCulture),
                Double.Parse (gutterYString, CultureInfo.InvariantCulture));
        }
    }
}

/*
 * Design-time ISTLPackingService that builds real packing sessions and loads and unloads parts
 * through PackedParts, but prints nothing. IsValidSTLFile accepts any name, VerifyPrinter rejects
 * any address, and Print and CancelPrint return without acting. None of the declared events is
 * raised here.
 */
using ModelServerTypes;

using System.Net;

using Telnedex.Media3D;
using Telnedex.Jobs;
using Telnedex.Parts.STLPacking;
using Telnedex.ServiceTypes;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;

namespace Telnedex.ServiceLayer.STLPacking
{
    public class DesignSTLPackingService : ISTLPackingService
    {
        public void CancelPrint()
        {
        }

        public bool IsValidSTLFile(string filename)
        {
            return true;
        }

        /// <summary>
        /// The out values come from the new session: its first pack view and first pack, plus a
        /// viewpoint sized from the envelope's width, depth and height.
        /// </summary>
        public PackedParts NewSTLPackingSession(BuildEnvelope benv, Telnedex.Units.UnitSystems defaultUnitSystem, out PackViewInfo packViewInfo, out Viewpoint viewpoint, out PackView3D packView3D, out Pack pack)
        {
            PackedParts packedParts;

            packedParts = new PackedParts(benv, defaultUnitSystem);
            packViewInfo = packedParts.PackViewInfo;

            // Index 0 requires the PackedParts constructor to have created at least one view and
            // one pack.
            packView3D = packedParts.PackViewList[0];
            pack = packedParts.PackList[0];
            viewpoint = Viewpoint.GetViewpointRelativeToBoundingBox(benv.Width, benv.Depth, benv.Height);

            return packedParts;
        }

        public PartInPack LoadPart(PackedParts packedParts, string filename)
        {
            return packedParts.LoadPart(filename);
        }

        public void Print(PackedParts packedParts, PrintOptions printOptions, Telnedex.ServiceTypes.PrinterStatus.PrinterItem printer, bool doDebug)
        {
        }

        public void UnloadPart(PackedParts packedParts, PartInPack partToUnload)
        {
            packedParts.UnloadPart(partToUnload);
        }

        public bool VerifyPrinter(IPAddress ipAddress)
        {
            return false;
        }

        /// <summary>
        /// Declared for the interface only; no code in this class raises them.
        /// </summary>
        public event JobProcessingEventHandler JobProcessingCompleted;
        public event JobProcessingEventHandler JobProcessingStarted;
        public event OperationProgressEventHandler OperationProgress;
        public event ProcessingAbortedEventHandler ProcessingAborted;
        public event ProcessingCompletedEventHandler ProcessingCompleted;
        public event ProcessingErrorEventHandler ProcessingError;
        public event ProcessingStartedEventHandler ProcessingStarted;
    }
}

using System.Net;
using Telnedex.Jobs;
using Telnedex.Parts.STLPacking;
using Telnedex.Media3D;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;


namespace Telnedex.ServiceLayer.STLPacking
{
    /// <summary>
    /// Provides services to load STL parts that are to be packed into a build envelope, and then printed 
    /// to a 3D printer.
    /// </summary>
    public interface ISTLPackingService
    {
        /// <summary>
        /// Cancels the current print operation.
        /// </summary>
        void CancelPrint();

        /// <summary>
        /// Indicates whether the file is a valid STL file for this operation.
        /// </summary>
        /// <param name="filename">Full path to the file to test.</param>
        /// <returns>True if valid</returns>
        bool IsValidSTLFile(string filename);

        /// <summary>
        /// Prepares the STL packing service with the build envelope to use for this session.
        /// </summary>
        /// <param name="benv">Build envelope in which parts are to be packed.</param>
        /// <param name="defaultUnitSystem">The default unit system to use.</param>
        /// <param name="packViewInfo">The packViewInfo object needed by the user interface.</param>
        /// <param name="viewpoint">The viewpoint object needed by the user interface.</param>
        /// <param name="packView3D">The packView3D object needed by the user interface.</param>
        /// <param name="pack">The pack object needed by the user interface.</param>
        /// <returns>A packedParts object to bind the user interface to.</returns>
        PackedParts NewSTLPackingSession(BuildEnvelope benv, UnitSystems defaultUnitSystem, out PackViewInfo packViewInfo, out Viewpoint viewpoint, out PackView3D packView3D, out Pack pack);

        /// <summary>
        /// Loads the specified part file into the build envelope using the method that the service has been configured for (it can optionally pack the part).
        /// </summary>
        /// <param name="packedParts">The PackedParts object representing the parts in a pack.</param>
        /// <param name="filename">Full path to the part file to load.</param>
        /// <returns>The part added into the build envelope.</returns>
        PartInPack LoadPart(PackedParts packedParts, string filename);

        /// <summary>
        /// Prints the parts packed into the PackedParts object to the specified printer.
        /// </summary>
        /// <param name="packedParts">The parts to print.</param>
        /// <param name="printOptions">The printing options to use.</param>
        /// <param name="printer">The printer to print to.</param>
        /// <param name="doDebug">When true, indicates to write additional, possibly useful, debugging information.</param>
        void Print(PackedParts packedParts, PrintOptions printOptions, PrinterItem printer, bool doDebug);

        /// <summary>
        /// Removes the specified part from the build envelope.
        /// </summary>
        /// <param name="packedParts">The PackedParts object representing the parts in a pack.</param>
        /// <param name="partToUnload">The part to remove.</param>
        void UnloadPart(PackedParts packedParts, PartInPack partToUnload);

        /// <summary>
        /// Verifies that a specific printer exists.
        /// </summary>
        /// <param name="ipAddress">The IP address of the printer to verify.</param>
        /// <returns>When true, the printer exists.</returns>
        bool VerifyPrinter(IPAddress ipAddress);

        /// <summary>
        /// Occurs when the MIME type which describes this functionality has been completed.
        /// </summary>
        event JobProcessingEventHandler JobProcessingCompleted;

        /// <summary>
        /// Occurs when the processing of a complex file type has been started.
        /// </summary>
        event JobProcessingEventHandler JobProcessingStarted;

        /// <summary>
        /// Occurs whenever there is progress being made with an operation.
        /// </summary>
        event OperationProgressEventHandler OperationProgress;

        /// <summary>
        /// Occurs when the user cancels file processing during an import.
        /// </summary>
        event ProcessingAbortedEventHandler ProcessingAborted;

        /// <summary>
        /// Occurs when the pack handler has completed processing a file.
        /// This event may occur more than once if a job produced more than one file when executed.
        /// </summary>
        event ProcessingCompletedEventHandler ProcessingCompleted;

        /// <summary>
        /// Occurs when a general exception has taken place during processing.
        /// </summary>
        event ProcessingErrorEventHandler ProcessingError;

        /// <summary>
        /// Occurs when the pack handler has started processing a file.
        /// </summary>
        event ProcessingStartedEventHandler ProcessingStarted;
    }
}

/*
 * Connects packing sessions to JobProcessor. A session is built from a build envelope, and parts
 * are loaded into it and unloaded from it through PackedParts. Print turns the session into jobs,
 * converts the printer item, builds processing-history records, and passes them all to
 * JobProcessor.ProcessJobs. JobProcessor's events are raised again as this service's events, with
 * this service as the sender. That relay is hooked up by the first NewSTLPackingSession call on an
 * instance, so a session must exist before relayed events reach subscribers. Failures inside Print
 * are traced and reported through ProcessingError instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;

using Telnedex.Media3D;
using Telnedex.Jobs;
using Telnedex.ProcessingHistory;
using Telnedex.Parts.STLPacking;
using Telnedex.Parts.STLUtility;
using Telnedex.Printers;
using Telnedex.ServiceTypes;
using Telnedex.ServiceTypes.PrinterStatus;
using Telnedex.Units;
using ModelServerTypes;

namespace Telnedex.ServiceLayer.STLPacking
{
    public class STLPackingService : ISTLPackingService
    {
        public void CancelPrint()
        {
            // Cancels through JobProcessor; this service keeps no job state of its own.
            JobProcessor.CancelProcessing();
        }

        public bool IsValidSTLFile(string filename)
        {
            // Any exception from reading or checking the file is caught and counts as invalid
            // instead of reaching the caller.
            bool is_valid = true;
            try
            {
                is_valid = new STLFile(filename).ValidSTLFile;
            }
            catch
            {
                is_valid = false;
            }
            return is_valid;
        }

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

            // Runs on every new session, but the relay handlers are attached to JobProcessor only
            // once per service instance.
            AttachProcessJobHandlers();

            return packedParts;
        }

        public PartInPack LoadPart(PackedParts packedParts, string filename)
        {
            return packedParts.LoadPart(filename);
        }

        public void Print(PackedParts packedParts, PrintOptions printOptions, Telnedex.ServiceTypes.PrinterStatus.PrinterItem printerItem, bool doDebug)
        {
            List<JobInfo> jobs;
            Printer printer;
            List<ProcHistPart> parts;
            List<ProcHistPack> packs;

            try
            {
                // PopulateProcHistInfo pairs these jobs with packs by index, so there must be at
                // least one job per pack.
                jobs = packedParts.InitiatePrint();

                printer = printerItem.ToPrinter();

                PopulateProcHistInfo(packedParts.Parts, packedParts.PackList, jobs, out parts, out packs);

                JobProcessor.ProcessJobs(jobs, printOptions, printer, parts, packs, doDebug);
            }
            catch (Exception e)
            {
                // Failure at any of the four steps lands here, including a pack count larger than
                // the job count.
                Trace.WriteLine(string.Format("*** Exception in STLPackingService.Print: {0}", e.ToString()));

                if (ProcessingError != null)
                {
                    // Always reported as a CreateCMB failure with false and null, whichever step
                    // failed. It is raised directly on this service, so subscribers get it even
                    // before the relay handlers are attached.
                    ProcessingError(this, new ProcessingErrorEventArgs(JobOperations.CreateCMB, e, false, null));
                }
            }
        }

        public void UnloadPart(PackedParts packedParts, PartInPack partToUnload)
        {
            packedParts.UnloadPart(partToUnload);
        }

        public bool VerifyPrinter(IPAddress ipAddress)
        {
            bool is_printer;
            PrinterTypes printerType;

            string errorString;
            // Only the yes/no result is returned; the detected printer type and error text are
            // dropped.
            is_printer = PrinterInfo.VerifyPrinter(ipAddress, out printerType, out errorString);

            return is_printer;
        }

        public event JobProcessingEventHandler JobProcessingCompleted;
        public event JobProcessingEventHandler JobProcessingStarted;
        public event OperationProgressEventHandler OperationProgress;
        public event ProcessingAbortedEventHandler ProcessingAborted;
        public event ProcessingCompletedEventHandler ProcessingCompleted;
        public event ProcessingErrorEventHandler ProcessingError;
        public event ProcessingStartedEventHandler ProcessingStarted;

        #region private
        /// <summary>
        /// Guards against attaching duplicate relays, which would raise each event once per extra
        /// session for every JobProcessor event.
        /// </summary>
        private bool processJobHandlersAttached;

        private void AttachProcessJobHandlers()
        {
            if (processJobHandlersAttached)
            {
                return;
            }
            processJobHandlersAttached = true;

            // Each relay swaps the sender for this service, passes the same event args through,
            // and skips raising when nothing is subscribed.
            JobProcessor.JobProcessingCompleted += new JobProcessingEventHandler((sender, e) =>
            {
                if (JobProcessingCompleted != null)
                {
                    JobProcessingCompleted(this, e);
                }
            });

            JobProcessor.JobProcessingStarted += new JobProcessingEventHandler((sender, e) =>
            {
                if (JobProcessingStarted != null)
                {
                    JobProcessingStarted(this, e);
                }
            });

            JobProcessor.OperationProgress += new OperationProgressEventHandler((sender, e) =>
            {
                if (OperationProgress != null)
                {
                    OperationProgress(this, e);
                }
            });

            JobProcessor.ProcessingAborted += new ProcessingAbortedEventHandler((sender, e) =>
            {
                if (ProcessingAborted != null)
                {
                    ProcessingAborted(this, e);
                }
            });

            JobProcessor.ProcessingCompleted += new ProcessingCompletedEventHandler((sender, e) =>
            {
                if (ProcessingCompleted != null)
                {
                    ProcessingCompleted(this, e);
                }
            });

            JobProcessor.ProcessingError += new ProcessingErrorEventHandler((sender, e) =>
            {
                if (ProcessingError != null)
                {
                    ProcessingError(this, e);
                }
            });

            JobProcessor.ProcessingStarted += new ProcessingStartedEventHandler((sender, e) =>
            {
                if (ProcessingStarted != null)
                {
                    ProcessingStarted(this, e);
                }
            });
        }

        /// <summary>
        /// Builds one history part per loaded part and one history pack per pack. It reads
        /// jobs[pnum] for each pack, so it throws if there are fewer jobs than packs.
        /// </summary>
        private void PopulateProcHistInfo(List<PartInPack> parts, List<Pack> packList, List<JobInfo> jobs, out List<ProcHistPart> phParts, out List<ProcHistPack> phPacks)
        {
            phParts = new List<ProcHistPart>();
            phPacks = new List<ProcHistPack>();

            foreach (PartInPack pip in parts)
            {
                ProcHistPart phpart = new ProcHistPart();

                phpart.Name = pip.Name;
                // Every history part is recorded as an STL file.
                phpart.FileType = "STL";
                phpart.FullPath = pip.Filename;
                phpart.STLSizeX = pip.Bounds.SizeX;
                phpart.STLSizeY = pip.Bounds.SizeY;
                phpart.STLSizeZ = pip.Bounds.SizeZ;
                phpart.STLScale = pip.Scale;
                phpart.VertexCount = pip.PartSTLFile.VertexCount;
                phpart.OrientX = pip.OrientX;
                phpart.OrientY = pip.OrientY;
                phpart.OrientZ = pip.OrientZ;
                phpart.OrientationChoice = pip.OrientationIndex;
                phpart.STLUnitScale = pip.STLUnitScale;
                phpart.NumCopies = pip.NumCopies;

                phParts.Add(phpart);
            }

            for (int pnum = 0; pnum < packList.Count; pnum++)
            {
                ProcHistPack phpack = new ProcHistPack();

                phpack.STLFilename = jobs[pnum].STLFilename;
                phpack.CMBFilename = jobs[pnum].CMBFilenameActual;
                // TotalPartCopies counts PartCopies entries, while PartsInPack pairs each name
                // with the quantity at the same index. For example, names [A, B] with quantities
                // [2, 1] give two entries, (A, 2) and (B, 1).
                phpack.TotalPartCopies = packList[pnum].PartCopies.Count;
                phpack.PartsInPack = new List<PartInPackInfo>();
                // The loop is bounded by PartNameList, so PartQuantityList must be at least as
                // long.
                for (int pinum = 0; pinum < packList[pnum].PartNameList.Count; pinum ++)
                {
                    phpack.PartsInPack.Add(new PartInPackInfo(packList[pnum].PartNameList[pinum], 
                        packList[pnum].PartQuantityList[pinum]));
                }

                double minX, maxX, minY, maxY, minZ, maxZ;
                // Bounds cover the whole pack and are copied field by field into the history
                // record.
                packList[pnum].CalcTotalBounds(out minX, out maxX, out minY, out maxY, out minZ, out maxZ);
                phpack.BoundsMinX = minX;
                phpack.BoundsMaxX = maxX;
                phpack.BoundsMinY = minY;
                phpack.BoundsMaxY = maxY;
                phpack.BoundsMinZ = minZ;
                phpack.BoundsMaxZ = maxZ;

                // Each history pack starts as neither processed nor sent.
                phpack.Processed = false;
                phpack.Sent = false;

                phPacks.Add(phpack);
            }
        }
        #endregion private
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Telnedex.Parts.STLUtility;
using Telnedex.Geometry3D;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// Row-based shelf packing of part footprints onto the platform, splitting into further jobs
    /// when one fills up.
    /// </summary>
    public static class Packing
    {
        /// <summary>
        /// Tolerance so a part that fits exactly, apart from floating-point rounding, is still
        /// accepted.
        /// </summary>
        private const double PackingEpsilon = .000001;
        
        // This is the public interface to performing the pack algorithm.
        // The calling arguments are:
        //   List<PartInPack> parts - the parts to be packed.
        //   double envX       - X dimension of the machine envelope
        //   double envZ       - Z dimension of the machine envelope
        //   double innerGutter- Min amount of space to leave between parts
        //   double outerGutter- Min amount of space to leave around machine edge
        //   out int numJobs   - Return parameter, number of jobs in the completed pack.
        public static void Repack(List<PartInPack> parts, double envX, double envZ, double innerGutter, double outerGutter, out int numJobs)
        {
            double maxXValue;
            double maxYValue;

            // First, construct a list of PackedPartInfo objects representing the parts and copies to be packed.
            List<PackedPartInfo> packedElementsToPack = new List<PackedPartInfo>();
            foreach (PartInPack part in parts)
            {
                // Parts not yet loaded are left out and keep their current translation and job.
                if (part.PartLoaded)
                {
                    foreach (PartCopyInPack copy in part.PartCopies)
                    {
                        // Create the PackedPartInfo object for this part.
                        PackedPartInfo newPackedPart = new PackedPartInfo(part.Bounds.SizeX, part.Bounds.SizeZ, 0, 0, copy);

                        packedElementsToPack.Add(newPackedPart);
                    }
                }
            }

            // Prep the maxValues lists
            List<double> maxXValues = new List<double>();
            List<double> maxYValues = new List<double>();

            // Do the packing pass
            DoPackAlgorithm(ref packedElementsToPack, envX, envZ, innerGutter, outerGutter, maxXValues, maxYValues, out numJobs);

            // Replay through the used blocks and recenter them using the final block dimensions
            foreach (PackedPartInfo element in packedElementsToPack)
            {
                // Shift right by half the left-over pad and we get a perfect center.  Shift up by half the left-over pad
                //  to center things in Y.
                maxXValue = maxXValues[element.JobNum - 1];
                maxYValue = maxYValues[element.JobNum - 1];
                // Centres each job's layout: e.g. envX 200, used extent 150, outerGutter 10 gives
                // a shift of .5 * (200 - 150 - 10) = 20.
                element.PartCopy.SetPackingTranslation(
                    element.OffsetX + .5 * (envX - maxXValue - outerGutter),
                    0,
                    element.OffsetZ + .5 * (envZ - maxYValue - outerGutter));
                // The old job number is saved before overwriting so callers can tell which copies
                // moved between jobs.
                element.PartCopy.PreviousJobNum = element.PartCopy.JobNum;
                element.PartCopy.JobNum = element.JobNum;
            }
        }

        private static void DoPackAlgorithm(ref List<PackedPartInfo> elements, double envX, double envZ, double innerGutter, 
            double outerGutter, List<double> maxXValues, List<double> maxYValues, out int numJobs)
        {
            // Largest SizeZ first, then largest SizeX, so each row's height is set by its first
            // part.
            elements.Sort(SortBySizeZ);

            // Make a copy of the elements list. 
            List<PackedPartInfo> partsToPack = new List<PackedPartInfo>();
            List<PackedPartInfo> packedParts = new List<PackedPartInfo>();
            for (int i = 0; i < elements.Count; i ++)
            {
                partsToPack.Add(elements[i]);
            }

            // Inialize the return array
            maxXValues.Add(outerGutter);
            maxYValues.Add(outerGutter);

            double offsetX = outerGutter; // Offset in the row we're on
            double offsetZ = outerGutter; // Offset from one row to the next
            double maxRowSizeZ = 0; // Max size of the row we're on

            int jobNum = 1; // Will be set to the actual number of jobs for which we need to do a pack.
            while (partsToPack.Count > 0)
            {
                int partToMove = -1;
                // First-fit: takes the first remaining part, in sorted order, that still fits in
                // the current row's width.
                for (int i = 0; i <= partsToPack.Count - 1; i++)
                {
                    // The outer gutter keeps everything off the edge of the pad.
                    double offsetXWithPart = offsetX + partsToPack[i].SizeX + outerGutter;
                    if (envX - offsetXWithPart >= -PackingEpsilon)
                    {
                        partToMove = i;
                        break;
                    }
                }

                // If none of the parts fit in the current row, start a new row.
                if (partToMove < 0)
                {
                    // Start a new row
                    offsetZ += maxRowSizeZ + innerGutter;
                    offsetX = outerGutter;
                    maxRowSizeZ = 0;

                    // Index 0 is the largest part left; it is placed even if wider than the
                    // platform, so an oversized part never stalls the loop.
                    partToMove = 0; // Don't expect to blow out here since we know one part can be packed
                }

                // If the part would run past the far Z edge, a new job is started and the part is
                // placed at its origin instead.
                if (offsetZ + partsToPack[partToMove].SizeZ + outerGutter - envZ > PackingEpsilon)
                {
                    // Start a new pack.
                    jobNum += 1;
                    offsetZ = outerGutter;
                    offsetX = outerGutter;
                    maxRowSizeZ = 0;

                    // Don't expect to blow out here since we know one part can be packed
                    partToMove = 0; 

                    maxXValues.Add(outerGutter);
                    maxYValues.Add(outerGutter);
                }

                PackedPartInfo element = partsToPack[partToMove];
                element.OffsetX = offsetX;
                // Converts the row-based offset to one measured from the far Z edge: e.g. envZ
                // 200, offsetZ 10, SizeZ 30 gives -160.
                element.OffsetZ = -1 * (envZ - offsetZ - element.SizeZ);
                // Tracks the furthest extent used per job; Repack uses these to centre that job.
                maxXValues[jobNum - 1] = Math.Max(maxXValues[jobNum - 1], offsetX + element.SizeX);
                maxYValues[jobNum - 1] = Math.Max(maxYValues[jobNum - 1], offsetZ + element.SizeZ);

                element.JobNum = jobNum;

                // Advances past this part plus the inner gutter; the trailing gutter is not
                // counted in the fit test.
                offsetX = offsetX + element.SizeX + innerGutter;
                if (maxRowSizeZ < element.SizeZ)
                {
                    maxRowSizeZ = element.SizeZ;
                }

                // Move the element to the packedParts list and from the partsToPack List.
                packedParts.Add(element);
                partsToPack.RemoveAt(partToMove);
            }

            // With no loaded parts the loop never runs and this still reports one job.
            numJobs = jobNum;

            // Return the packed parts.
            elements = packedParts;
        }

        /// <summary>
        /// Comparison for List.Sort giving descending order by SizeZ, then by SizeX; equal
        /// footprints compare as 0.
        /// </summary>
        private static int SortBySizeZ(PackedPartInfo partA, PackedPartInfo partB)
        {
            if (partA.SizeZ < partB.SizeZ)
            {
                return 1;
            }
            else if (partA.SizeZ > partB.SizeZ)
            {
                return -1;
            }
            else if (partA.SizeX < partB.SizeX)
            {
                return 1;
            }
            else if (partA.SizeX > partB.SizeX)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }
}

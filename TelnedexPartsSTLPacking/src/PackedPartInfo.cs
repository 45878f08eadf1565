/*
 * Holds one part copy's footprint (SizeX, SizeZ), its placement offsets and its job number while
 * packing, and formats them as two lines of diagnostic text.
 */
using System.Text;

namespace Telnedex.Parts.STLPacking
{
    public class PackedPartInfo
    {
        public double SizeX { get; set; }
        public double SizeZ { get; set; }
        public int JobNum { get; set; }
        public double OffsetX { get; set; }
        public double OffsetZ { get; set; }
        /// <summary>
        /// Must not be null when ToString runs, since ToString reads PartCopy.Part.Name.
        /// </summary>
        public PartCopyInPack PartCopy;
        /// <summary>
        /// JobNum is not set here and stays 0 until assigned.
        /// </summary>
        public PackedPartInfo(double sizex, double sizez, double offsetX, double offsetZ, PartCopyInPack pcopy)
        {
            SizeX = sizex;
            SizeZ = sizez;
            OffsetX = offsetX;
            OffsetZ = offsetZ;
            PartCopy = pcopy;
        }

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.AppendFormat("--- PackedPartInfo for {0}.  SizeX={1}, SizeZ={2}", 
                PartCopy.Part.Name, SizeX, SizeZ);
            s.AppendLine();
            s.AppendFormat("---   OffsetX={0}, OffsetZ={1}", OffsetX, OffsetZ);
            return s.ToString();
        }
    }
}

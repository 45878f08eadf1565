using System;
using System.IO;
using System.Text;
using System.Windows.Media.Media3D;

namespace Telnedex.IO.STL
{
    /// <summary>
    /// Binary STL: an 80-byte header, a 32-bit facet count, then 50 bytes a facet (normal and
    /// three vertices as 32-bit floats, and a 16-bit attribute word), little-endian.
    /// </summary>
    public class BinarySTLFileContents : STLFileContents
    {
        private const int HeaderLength = 80;
        private const int FacetLength = 50;

        /// <summary>
        /// Reads a binary STL from the stream's current position. A stream too short for the
        /// facet count it states (as an ASCII file read this way is) throws InvalidDataException.
        /// </summary>
        public BinarySTLFileContents(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] header = reader.ReadBytes(HeaderLength);
            if (header.Length < HeaderLength)
            {
                throw new InvalidDataException("Binary STL: file shorter than its header");
            }
            uint facetCount = reader.ReadUInt32();
            if (stream.CanSeek && stream.Length - stream.Position < (long)facetCount * FacetLength)
            {
                throw new InvalidDataException(string.Format("Binary STL: {0} facets stated, file too short", facetCount));
            }

            Point3DCollection positions = new Point3DCollection((int)Math.Min(facetCount * 3L, 30000000L));
            for (uint i = 0; i < facetCount; i++)
            {
                reader.ReadBytes(12); // stored normal: recomputed from the vertices where needed
                for (int v = 0; v < 3; v++)
                {
                    positions.Add(new Point3D(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
                }
                reader.ReadUInt16();
            }
            Mesh = new MeshGeometry3D();
            Mesh.Positions = positions;
        }

        /// <summary>
        /// Facets from a list of points, three a facet.
        /// </summary>
        public BinarySTLFileContents(Point3DCollection points)
        {
            Mesh = new MeshGeometry3D();
            Mesh.Positions = points;
        }

        public override void WriteFileContents(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            byte[] header = new byte[HeaderLength];
            Encoding.ASCII.GetBytes("binary STL", 0, 10, header, 0);
            writer.Write(header);

            Point3DCollection positions = Mesh.Positions;
            int facetCount = positions.Count / 3;
            writer.Write((uint)facetCount);
            for (int i = 0; i < facetCount; i++)
            {
                Point3D a = positions[3 * i], b = positions[3 * i + 1], c = positions[3 * i + 2];
                Vector3D normal = FacetNormal(a, b, c);
                writer.Write((float)normal.X); writer.Write((float)normal.Y); writer.Write((float)normal.Z);
                foreach (Point3D p in new Point3D[] { a, b, c })
                {
                    writer.Write((float)p.X); writer.Write((float)p.Y); writer.Write((float)p.Z);
                }
                writer.Write((ushort)0);
            }
            writer.Flush();
        }
    }
}

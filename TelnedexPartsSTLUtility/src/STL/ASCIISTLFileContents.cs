/*
 * Parses an ASCII STL into a mesh of bare positions, three to a triangle in file order, and writes
 * a mesh back in the same layout. Reading keeps only the three numbers after each vertex keyword.
 * Names, normals and loop keywords are passed over, so facets are rebuilt purely from vertex
 * order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Media.Media3D;

namespace Telnedex.IO.STL
{
    /// <summary>
    /// ASCII STL: "solid name", then for each facet "facet normal i j k / outer loop / vertex x y
    /// z (three times) / endloop / endfacet", then "endsolid name".
    /// </summary>
    public class ASCIISTLFileContents : STLFileContents
    {
        /// <summary>
        /// Reads an ASCII STL from the stream. Text not starting with "solid", or a vertex without
        /// three numbers, throws InvalidDataException.
        /// </summary>
        public ASCIISTLFileContents(Stream stream)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so
            // line breaks and indentation make no difference.
            string[] words = new StreamReader(stream).ReadToEnd().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || !words[0].Equals("solid", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("ASCII STL: the file does not start with \"solid\"");
            }

            Point3DCollection positions = new Point3DCollection();
            for (int i = 1; i < words.Length; i++)
            {
                if (!words[i].Equals("vertex", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                double x, y, z;
                if (i + 3 >= words.Length
                    || !double.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(words[i + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    || !double.TryParse(words[i + 3], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                {
                    throw new InvalidDataException("ASCII STL: vertex without three numbers");
                }
                positions.Add(new Point3D(x, y, z));
                // Skips the three numbers just read so the scan resumes after them.
                i += 3;
            }
            Mesh = new MeshGeometry3D();
            // No TriangleIndices are set, so WPF reads the positions three at a time as triangles.
            Mesh.Positions = positions;
        }

        public override void WriteFileContents(Stream stream)
        {
            StreamWriter writer = new StreamWriter(stream);
            writer.WriteLine("solid part");
            Point3DCollection positions = Mesh.Positions;
            // Only whole triples are written; one or two trailing positions are left out.
            for (int i = 0; i + 2 < positions.Count; i += 3)
            {
                Vector3D n = FacetNormal(positions[i], positions[i + 1], positions[i + 2]);
                // The e6 format in the invariant culture writes 1.5, for example, as
                // 1.500000e+000, with a dot whatever the machine's locale.
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "  facet normal {0:e6} {1:e6} {2:e6}", n.X, n.Y, n.Z));
                writer.WriteLine("    outer loop");
                for (int v = 0; v < 3; v++)
                {
                    Point3D p = positions[i + v];
                    writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "      vertex {0:e6} {1:e6} {2:e6}", p.X, p.Y, p.Z));
                }
                writer.WriteLine("    endloop");
                writer.WriteLine("  endfacet");
            }
            writer.WriteLine("endsolid part");
            // The writer is flushed but not disposed, so the caller's stream stays open.
            writer.Flush();
        }
    }
}

using System.IO;
using System.Windows.Media.Media3D;

namespace Telnedex.IO.STL
{
    /// <summary>
    /// The triangles of an STL file as a mesh: three positions a facet, in file order, with no
    /// triangle indices (WPF takes each three positions as one triangle).
    /// </summary>
    public abstract class STLFileContents
    {
        public MeshGeometry3D Mesh { get; protected set; }

        /// <summary>
        /// Writes the mesh in this encoding to the stream, leaving the stream open.
        /// </summary>
        public abstract void WriteFileContents(Stream stream);

        /// <summary>
        /// The unit normal of a facet from its winding (right hand), zero for a degenerate facet.
        /// </summary>
        protected static Vector3D FacetNormal(Point3D a, Point3D b, Point3D c)
        {
            Vector3D normal = Vector3D.CrossProduct(b - a, c - a);
            if (normal.Length > 0)
            {
                normal.Normalize();
            }
            return normal;
        }
    }
}

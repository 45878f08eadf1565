using System;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    /// <summary>
    /// Where a view's camera stands and where it looks: the values a PerspectiveCamera of the 3D
    /// pack view is bound to.
    /// </summary>
    public class Viewpoint
    {
        public Viewpoint(Point3D position, Vector3D lookDirection, Vector3D upDirection, double fieldOfView)
        {
            Position = position;
            LookDirection = lookDirection;
            UpDirection = upDirection;
            FieldOfView = fieldOfView;
        }

        public Point3D Position { get; set; }
        public Vector3D LookDirection { get; set; }
        public Vector3D UpDirection { get; set; }
        public double FieldOfView { get; set; }

        /// <summary>
        /// A viewpoint on a box laid out from the origin to (width, height, -depth), as the build
        /// envelope is drawn: from the front, to the right and above, looking at the box's centre
        /// from far enough away for the whole box to show in a 45 degree field of view.
        /// </summary>
        public static Viewpoint GetViewpointRelativeToBoundingBox(double width, double depth, double height)
        {
            const double fieldOfView = 45;
            Point3D center = new Point3D(width / 2, height / 2, -depth / 2);
            double radius = new Vector3D(width, height, depth).Length / 2;
            double distance = radius / Math.Sin(Math.PI * fieldOfView / 360);

            Vector3D look = new Vector3D(-0.5, -0.6, -1);
            look.Normalize();
            return new Viewpoint(center - look * distance, look * distance, new Vector3D(0, 1, 0), fieldOfView);
        }
    }
}

/*
 * Keeps a mesh of screen-facing quads in step with the view. Every frame OnRendering works out the
 * matrix from this visual's space to viewport pixels, and RebuildGeometry turns each point pair
 * into a quad Thickness pixels wide only when that matrix differs from the last one. Changes to
 * Thickness or Points rebuild at once with the stored matrix, but only after a first frame has
 * supplied one. lastToScreen is the state the rendering handler and the property callbacks share.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    /// <summary>
    /// Line segments drawn with a constant width on screen, whatever their distance from the
    /// camera. Points are read in pairs, each pair one segment. Each segment is a thin quad whose
    /// corners are worked out in screen space and mapped back into the visual's space, so the
    /// mesh is rebuilt when the camera, the viewport size or the points change.
    /// </summary>
    public class ScreenSpaceLines3D : ModelVisual3D
    {
        private readonly GeometryModel3D model;
        private readonly MeshGeometry3D mesh;
        /// <summary>
        /// The matrix of the last rebuild, compared each frame so the mesh is rebuilt only when the
        /// view changes.
        /// </summary>
        private Matrix3D lastToScreen;
        /// <summary>
        /// Matrix3D cannot be null, so this flag marks lastToScreen as not yet set; it stays false
        /// until a frame finds a viewport with a projection camera.
        /// </summary>
        private bool hasLastToScreen;

        public ScreenSpaceLines3D()
        {
            mesh = new MeshGeometry3D();
            model = new GeometryModel3D();
            model.Geometry = mesh;
            SetColor(Color);
            Content = model;
            // Setting Points fires OnGeometryChanged, which builds nothing yet because no screen
            // matrix is known.
            Points = new Point3DCollection();

            CompositionTarget.Rendering += OnRendering;
        }

        #region Color
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ScreenSpaceLines3D), new PropertyMetadata(Colors.White, new PropertyChangedCallback(OnColorChanged)));
        public Color Color { get { return (Color)GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }
        #endregion

        #region Thickness - width of the lines in pixels
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness", typeof(double), typeof(ScreenSpaceLines3D), new PropertyMetadata(1.0, new PropertyChangedCallback(OnGeometryChanged)));
        public double Thickness { get { return (double)GetValue(ThicknessProperty); } set { SetValue(ThicknessProperty, value); } }
        #endregion

        #region Points - segment end points, in pairs
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(Point3DCollection), typeof(ScreenSpaceLines3D), new PropertyMetadata(null, new PropertyChangedCallback(OnGeometryChanged)));
        public Point3DCollection Points { get { return (Point3DCollection)GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }
        #endregion

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScreenSpaceLines3D)d).SetColor((Color)e.NewValue);
        }

        // Also raised when the Points collection is changed in place (a sub-property change).
        private static void OnGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScreenSpaceLines3D lines = (ScreenSpaceLines3D)d;
            // Before the first successful frame there is no matrix to build with, and OnRendering
            // builds the mesh on that frame anyway.
            if (lines.hasLastToScreen)
            {
                lines.RebuildGeometry(lines.lastToScreen);
            }
        }

        private void SetColor(Color color)
        {
            // Each colour change makes a new brush and material; the same material goes on the
            // back, so the quads show whichever way their triangles wind.
            SolidColorBrush brush = new SolidColorBrush(color);
            model.Material = new DiffuseMaterial(brush);
            model.BackMaterial = model.Material;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            Matrix3D toScreen;
            if (!TryGetWorldToScreen(out toScreen))
            {
                return;
            }
            // Matrix3D compares by value, so while camera and viewport stay the same a frame costs
            // one comparison.
            if (!hasLastToScreen || toScreen != lastToScreen)
            {
                lastToScreen = toScreen;
                hasLastToScreen = true;
                RebuildGeometry(toScreen);
            }
        }

        private void RebuildGeometry(Matrix3D toScreen)
        {
            // The inverse maps the widened screen corners back into this visual's space; a
            // singular matrix leaves the previous mesh in place.
            Matrix3D fromScreen = toScreen;
            if (!fromScreen.HasInverse)
            {
                return;
            }
            fromScreen.Invert();

            Point3DCollection positions = new Point3DCollection();
            Int32Collection indices = new Int32Collection();
            Point3DCollection pts = Points;
            double halfWidth = Thickness / 2.0;

            // Points are taken in pairs; a null collection or a last unpaired point adds nothing.
            for (int i = 0; pts != null && i + 1 < pts.Count; i += 2)
            {
                Point4D s0 = toScreen.Transform(new Point4D(pts[i].X, pts[i].Y, pts[i].Z, 1));
                Point4D s1 = toScreen.Transform(new Point4D(pts[i + 1].X, pts[i + 1].Y, pts[i + 1].Z, 1));
                // A W of zero has no screen position after the divide, so the pair is skipped.
                if (s0.W == 0 || s1.W == 0)
                {
                    continue;
                }
                Vector dir = new Vector(s1.X / s1.W - s0.X / s0.W, s1.Y / s1.W - s0.Y / s0.W);
                // Both ends on the same pixel, as with a segment seen end-on, give no direction to
                // widen across, so the pair is skipped.
                if (dir.Length == 0)
                {
                    continue;
                }
                dir.Normalize();
                // The perpendicular in pixels: a segment from (0,0) to (10,0) with Thickness 2
                // gives dir (1,0) and offset (0,1), so the corners lie one pixel either side of
                // the line.
                Vector offset = new Vector(-dir.Y, dir.X) * halfWidth;

                int first = positions.Count;
                positions.Add(FromScreen(fromScreen, s0, offset));
                positions.Add(FromScreen(fromScreen, s0, -offset));
                positions.Add(FromScreen(fromScreen, s1, offset));
                positions.Add(FromScreen(fromScreen, s1, -offset));

                indices.Add(first); indices.Add(first + 2); indices.Add(first + 1);
                indices.Add(first + 1); indices.Add(first + 2); indices.Add(first + 3);
            }

            mesh.Positions = positions;
            mesh.TriangleIndices = indices;
        }

        // Moves a homogeneous screen point by a pixel offset and maps it back.
        private static Point3D FromScreen(Matrix3D fromScreen, Point4D s, Vector offset)
        {
            // The offset is in pixels but s is still homogeneous, so it is scaled by W: with W = 2
            // an offset of 0.5 adds 1 to X, which is 0.5 pixel again after the divide. Z and W are
            // kept, so each corner keeps the depth of its end point.
            Point4D moved = new Point4D(s.X + offset.X * s.W, s.Y + offset.Y * s.W, s.Z, s.W);
            Point4D p = fromScreen.Transform(moved);
            return new Point3D(p.X / p.W, p.Y / p.W, p.Z / p.W);
        }

        /// <summary>
        /// The matrix from this visual's space to viewport pixels: the transforms up to the
        /// Viewport3DVisual, then the camera's view and projection, then the viewport scaling.
        /// False while the visual is not in a viewport of some size with a projection camera.
        /// </summary>
        private bool TryGetWorldToScreen(out Matrix3D toScreen)
        {
            toScreen = Matrix3D.Identity;
            DependencyObject node = this;
            Viewport3DVisual viewport = null;
            // Walks up from this visual, appending each Visual3D's transform innermost first, the
            // order in which WPF's row-vector matrices apply them.
            while (node != null)
            {
                Visual3D visual = node as Visual3D;
                if (visual != null)
                {
                    Transform3D transform = (Transform3D)visual.GetValue(ModelVisual3D.TransformProperty);
                    if (transform != null)
                    {
                        toScreen.Append(transform.Value);
                    }
                }
                viewport = node as Viewport3DVisual;
                if (viewport != null)
                {
                    break;
                }
                node = VisualTreeHelper.GetParent(node);
            }

            ProjectionCamera camera = viewport == null ? null : viewport.Camera as ProjectionCamera;
            if (camera == null)
            {
                // Any camera that is not a ProjectionCamera, or no viewport above this visual,
                // skips the frame.
                return false;
            }
            Rect size = viewport.Viewport;
            if (size.Width <= 0 || size.Height <= 0)
            {
                return false;
            }
            double aspect = size.Width / size.Height;

            // The camera's transform moves it in the scene, so its inverse is applied before the
            // view; a transform with no inverse is ignored.
            if (camera.Transform != null && camera.Transform.Value.HasInverse)
            {
                Matrix3D cameraInverse = camera.Transform.Value;
                cameraInverse.Invert();
                toScreen.Append(cameraInverse);
            }

            // View: the camera at the origin looking down -Z.
            Vector3D zAxis = -camera.LookDirection;
            zAxis.Normalize();
            Vector3D xAxis = Vector3D.CrossProduct(camera.UpDirection, zAxis);
            xAxis.Normalize();
            Vector3D yAxis = Vector3D.CrossProduct(zAxis, xAxis);
            Vector3D position = (Vector3D)camera.Position;
            // The camera basis goes in the columns, with the translation -dot(axis, position) in
            // the last row, giving a right-handed look-at.
            toScreen.Append(new Matrix3D(
                xAxis.X, yAxis.X, zAxis.X, 0,
                xAxis.Y, yAxis.Y, zAxis.Y, 0,
                xAxis.Z, yAxis.Z, zAxis.Z, 0,
                -Vector3D.DotProduct(xAxis, position), -Vector3D.DotProduct(yAxis, position), -Vector3D.DotProduct(zAxis, position), 1));

            // Projection.
            double zn = camera.NearPlaneDistance;
            double zf = camera.FarPlaneDistance;
            PerspectiveCamera perspective = camera as PerspectiveCamera;
            if (perspective != null)
            {
                // FieldOfView is horizontal and in degrees, so xScale is 1/tan(fov/2) and Y is
                // scaled by the aspect: at 90 degrees and 800 by 600 pixels, xScale is 1 and
                // yScale 1.333.
                double xScale = 1.0 / Math.Tan(Math.PI * perspective.FieldOfView / 360.0);
                double yScale = aspect * xScale;
                double m33 = double.IsPositiveInfinity(zf) ? -1 : zf / (zn - zf);
                toScreen.Append(new Matrix3D(
                    xScale, 0, 0, 0,
                    0, yScale, 0, 0,
                    0, 0, m33, -1,
                    0, 0, zn * m33, 0));
            }
            else
            {
                double width = ((OrthographicCamera)camera).Width;
                double height = width / aspect;
                // An infinite far plane gives 0, the limit of 1/(zn - zf).
                double m33 = double.IsPositiveInfinity(zf) ? 0 : 1 / (zn - zf);
                toScreen.Append(new Matrix3D(
                    2 / width, 0, 0, 0,
                    0, 2 / height, 0, 0,
                    0, 0, m33, 0,
                    0, 0, zn * m33, 1));
            }

            // Normalized device coordinates to pixels (Y down).
            double sx = size.Width / 2;
            double sy = size.Height / 2;
            // The translation sits in the last row, so W scales it too, and after the divide x_px
            // = sx*x_ndc + sx + size.X. For 800 by 600, NDC (0,0) lands at (400,300) and (1,1) at
            // (800,0).
            toScreen.Append(new Matrix3D(
                sx, 0, 0, 0,
                0, -sy, 0, 0,
                0, 0, 1, 0,
                sx + size.X, sy + size.Y, 0, 1));
            return true;
        }
    }
}

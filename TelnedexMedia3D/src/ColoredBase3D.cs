/*
 * Draws the build-envelope floor as one flat rectangle and rebuilds its whole model whenever
 * Width, Depth or BaseBrush changes. A change replaces Content rather than editing the existing
 * mesh. The constructor builds it once from the defaults (5 by 5, white), and every later change
 * to any of the three properties goes through the same callback into BuildGeometry.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    /// <summary>
    /// The floor of the build envelope: one diffuse-coloured rectangle on the Y = 0 plane from
    /// X = 0 to Width and Z = 0 to -Depth, the plane BaseGrid3D draws its lines on and
    /// BackFaces3D stands its walls on.
    /// </summary>
    public class ColoredBase3D : ModelVisual3D
    {
        public ColoredBase3D()
        {
            // No transform needed - work strictly with the global space
            Transform = null;

            BuildGeometry();
        }

        #region Width
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(ColoredBase3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        #endregion

        #region Depth
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(ColoredBase3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Depth { get { return (double)GetValue(DepthProperty); } set { SetValue(DepthProperty, value); } }
        #endregion

        #region Base Brush
        /// <summary>
        /// A brush change also rebuilds through OnDimensionsChanged, because the material is only
        /// set in BuildGeometry.
        /// </summary>
        public static readonly DependencyProperty BaseBrushProperty = DependencyProperty.Register("BaseBrush", typeof(Brush), typeof(ColoredBase3D), new UIPropertyMetadata(System.Windows.Media.Brushes.White, new PropertyChangedCallback(OnDimensionsChanged)));
        public Brush BaseBrush { get { return (Brush)GetValue(BaseBrushProperty); } set { SetValue(BaseBrushProperty, value); } }
        #endregion

        /// <summary>
        /// The six positions have no TriangleIndices, so WPF takes them three at a time as two
        /// triangles: (0,0,0)-(W,0,0)-(W,0,-D) and (W,0,-D)-(0,0,-D)-(0,0,0). Both wind
        /// counter-clockwise seen from above, so the front face points up +Y; with no BackMaterial
        /// the floor shows from above only.
        /// </summary>
        private void BuildGeometry()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            mesh.Positions.Add(new Point3D(0, 0, 0));
            mesh.Positions.Add(new Point3D(Width, 0, 0));
            mesh.Positions.Add(new Point3D(Width, 0, -1 * Depth));
            mesh.Positions.Add(new Point3D(Width, 0, -1 * Depth));
            mesh.Positions.Add(new Point3D(0, 0, -1 * Depth));
            mesh.Positions.Add(new Point3D(0, 0, 0));

            GeometryModel3D model = new GeometryModel3D();
            model.Geometry = mesh;
            model.Material = new DiffuseMaterial(BaseBrush);
            // Assigning a new model drops the previous mesh and material on every rebuild.
            Content = model;
        }

        public static void OnDimensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColoredBase3D).BuildGeometry();
        }
    }
}

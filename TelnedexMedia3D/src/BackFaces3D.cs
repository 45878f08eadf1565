/*
 * Builds a WPF mesh of two inward-facing walls of a Width by Height by Depth box: the back wall in
 * the plane z = -Depth and the left wall in the plane x = 0, both anchored at the origin.
 * BuildGeometry creates a fresh GeometryModel3D from the current dimensions and BaseBrush and sets
 * it as Content. Any change to Width, Depth or Height rebuilds that model, while a brush change
 * only swaps the Material on the existing model. Both constructors call BuildGeometry, so Content
 * holds a GeometryModel3D before the brush callback casts it.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
namespace Telnedex.Media3D
{
    public class BackFaces3D : ModelVisual3D
    {
        public BackFaces3D()
        {
            // No transform needed for Back Faces3D - work strictly with it's global space
            Transform = null;

            BuildGeometry();
        }

        public BackFaces3D(double width, double depth, double height)
        {
            Width = width;
            Depth = depth;
            Height = height;

            // Each property set above fires OnDimensionsChanged only when the value differs from
            // the 5.0 default, so each differing value triggers a rebuild while the others still
            // hold their old values. This final call covers the case where all three equal 5.0 and
            // no callback ran.
            BuildGeometry();
        }


        #region Width

        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(BackFaces3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }

        #endregion

        #region Depth

        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(BackFaces3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Depth { get { return (double)GetValue(DepthProperty); } set { SetValue(DepthProperty, value); } }

        #endregion

        #region Height

        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(ColoredBase3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }

        #endregion

        #region Base Brush

        public static readonly DependencyProperty BaseBrushProperty = DependencyProperty.Register("BaseBrush", typeof(Brush), typeof(BackFaces3D), new UIPropertyMetadata(System.Windows.Media.Brushes.White, new PropertyChangedCallback(OnBaseBrushChanged)));
        public Brush BaseBrush { get { return (Brush)GetValue(BaseBrushProperty); } set { SetValue(BaseBrushProperty, value); } }

        #endregion

        private void BuildGeometry()
        {
            //   X = Red direction; Y = Green direction; Z = Blue direction
            MeshGeometry3D triangleMesh = new MeshGeometry3D();

            // With no TriangleIndices, each run of three positions forms one triangle. These two
            // triangles run counterclockwise as seen from +Z, so they face toward the origin, and
            // only front faces receive Material. With the 5.0 defaults the wall spans x 0..5 and y
            // 0..5 at z = -5.
            triangleMesh.Positions.Add(new Point3D(0, 0, -1 * Depth)); // This is the point 3D(0, 0, 0) translated to Z = -Depth
            triangleMesh.Positions.Add(new Point3D(Width, 0, -1 * Depth));
            triangleMesh.Positions.Add(new Point3D(Width, Height, -1 * Depth));
            triangleMesh.Positions.Add(new Point3D(Width, Height, -1 * Depth));
            triangleMesh.Positions.Add(new Point3D(0, Height, -1 * Depth));
            triangleMesh.Positions.Add(new Point3D(0, 0, -1 * Depth));

            // Create left wall
            triangleMesh.Positions.Add(new Point3D(0, 0, -1 * Depth));
            // Wound so the normal points along +X, toward the box interior, which makes this wall
            // visible only from the x > 0 side.
            triangleMesh.Positions.Add(new Point3D(0, Height, -1 * Depth));
            triangleMesh.Positions.Add(new Point3D(0, Height, 0));
            triangleMesh.Positions.Add(new Point3D(0, Height, 0));
            triangleMesh.Positions.Add(new Point3D(0, 0, 0));
            triangleMesh.Positions.Add(new Point3D(0, 0, -1 * Depth));


            // Create the material
            DiffuseMaterial triangleMaterial = new DiffuseMaterial(BaseBrush);
            GeometryModel3D triangleModel = new GeometryModel3D();

            triangleModel.Geometry = triangleMesh;
            triangleModel.Material = triangleMaterial;


            Content = triangleModel;
        }

        public static void OnDimensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BackFaces3D).BuildGeometry();
        }

        public static void OnBaseBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This relies on Content being the GeometryModel3D set by BuildGeometry. BuildGeometry
            // also reads BaseBrush, so later rebuilds keep the new brush.
            BackFaces3D coloredBase = d as BackFaces3D;
            Brush brushColor = e.NewValue as Brush;

            (coloredBase.Content as GeometryModel3D).Material = new DiffuseMaterial(brushColor);
        }
    }
}

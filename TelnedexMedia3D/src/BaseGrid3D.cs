/*
 * Draws a floor grid in the plane y = 0 as screen-space line segments, with points added in
 * start/end pairs. Lines parallel to Z sit at x = 0 and at each whole x up to Width, and lines
 * parallel to X sit at z = 0 and at each whole z down to -Depth. A change to Width or Depth
 * regenerates the whole point list.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    public class BaseGrid3D : ScreenSpaceLines3D
    {
        public BaseGrid3D()
        {
            // No transform needed for Base Grid3D - work strictly with it's global space
            Transform = null;
            Thickness = 1;
            Color = Colors.DimGray;

            BuildGeometry();
        }

        public BaseGrid3D(double width, double depth)
        {
            Width = width;
            Depth = depth;

            // No transform needed for Base Grid3D - work strictly with it's global space
            Transform = null;
            Thickness = 1;
            Color = Colors.DimGray;

            BuildGeometry();
        }

        #region Width - Extent on the X Axis
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(BaseGrid3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        #endregion

        #region Depth - Extent on sthe Z Axis
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(BaseGrid3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Depth { get { return (double)GetValue(DepthProperty); } set { SetValue(DepthProperty, value); } }
        #endregion

        private void BuildGeometry()
        {
            // Clearing first keeps a rebuild from stacking a second grid on the old points, since
            // every dimension change runs this again.
            Points.Clear();

            // With Width = Depth = 5 this yields six lines each way, 24 points in all. A
            // fractional Width such as 4.5 stops the loop at x = 4, so no Z-parallel line is drawn
            // at 4.5, while the X-parallel lines still reach 4.5. A Width below 1 leaves only the
            // x = 0 line.
            Points.Add(new Point3D(0, 0, 0));
            Points.Add(new Point3D(0, 0, -1 * Depth));

            // Create horizontal lines 
            for (double x = 1; x <= Width; x++)
            {
                Points.Add(new Point3D(x, 0, 0));
                Points.Add(new Point3D(x, 0, -1 * Depth));
            }

            Points.Add(new Point3D(0, 0, 0));
            Points.Add(new Point3D(Width, 0, 0));

            // Create vertical lines
            for (double z = -1; z >= -1 * Depth; z--)
            {
                Points.Add(new Point3D(0, 0, z));
                Points.Add(new Point3D(Width, 0, z));
            }


        }

        public static void OnDimensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BaseGrid3D).BuildGeometry();
        }
    }
}

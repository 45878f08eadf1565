/*
 * Outlines a Width by Height by Depth box with screen-space line segments, with its corner at the
 * origin and extending into negative Z, and with points added in start/end pairs. Any change to
 * Height, Width or Depth clears and regenerates the points. Only a parameterless constructor is
 * shown, so the dimensions stay at the 5.0 defaults until they are set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    public class BoundingBox3D : ScreenSpaceLines3D
    {
        public BoundingBox3D()
        {
            // No transform needed for Bounding Box3D - work strictly with it's global space
            Transform = null;

            Thickness = 1;
            Color = Colors.DimGray;
            BuildGeometry();
        }

        #region Height
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(BoundingBox3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }

#endregion
        #region Width - Extent on the X Axis
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(BoundingBox3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        #endregion

        #region Depth - Extent on sthe Z Axis
        public static readonly DependencyProperty DepthProperty = DependencyProperty.Register("Depth", typeof(double), typeof(BoundingBox3D), new UIPropertyMetadata(5.0, new PropertyChangedCallback(OnDimensionsChanged)));
        public double Depth { get { return (double)GetValue(DepthProperty); } set { SetValue(DepthProperty, value); } }
        #endregion

        private void BuildGeometry()
        {
            // Clearing first stops rebuilds from piling new segments on top of the previous
            // outline.
            Points.Clear();

            // Front Face
            Points.Add(new Point3D(0, 0, 0)); 
            // Three pairs give the left, top and right edges of the z = 0 face; the bottom edge
            // along y = 0 isn't among them.
            Points.Add(new Point3D(0, Height, 0)); 
            Points.Add(new Point3D(0, Height, 0)); 
            Points.Add(new Point3D(Width, Height, 0)); 
            Points.Add(new Point3D(Width, Height, 0)); 
            Points.Add(new Point3D(Width, 0, 0)); 
            
            // back face
            Points.Add(new Point3D(0, 0, -1 * Depth)); 
            // The same three edges repeated at z = -Depth, which is z = -5 with the defaults.
            Points.Add(new Point3D(0, Height, -1 * Depth)); 
            Points.Add(new Point3D(0, Height, -1 * Depth)); 
            Points.Add(new Point3D(Width, Height, -1 * Depth)); 
            Points.Add(new Point3D(Width, Height, -1 * Depth)); 
            Points.Add(new Point3D(Width, 0, -1 * Depth)); 

            // between 
            Points.Add(new Point3D(0, Height, 0)); 
            // Two connectors join the top corners of the front and back faces along Z, giving 16
            // points and eight segments in all.
            Points.Add(new Point3D(0, Height, -1 * Depth)); 
            Points.Add(new Point3D(Width, Height, 0)); 
            Points.Add(new Point3D(Width, Height, -1 * Depth)); 
            
        }

        public static void OnDimensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as BoundingBox3D).BuildGeometry();
        }
    }
}

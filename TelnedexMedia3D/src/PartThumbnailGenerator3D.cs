using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    /// <summary>
    /// Renders one part's mesh to a square image, resolution pixels a side, 32-bit premultiplied
    /// (Pbgra32). The part is turned the way the packing turns it: the file's Z axis up (-90
    /// degrees about X), then orientX about X, orientZ about Z and orientY about Y, each about the
    /// part's centre, and seen from the front, a little from the right and above, filling the
    /// image.
    /// </summary>
    public class PartThumbnailGenerator3D
    {
        private static readonly Color PartColor = Color.FromRgb(0x4F, 0x81, 0xBD);

        public BitmapSource GeneratePartThumbnail(MeshGeometry3D mesh, double orientX, double orientY, double orientZ, double resolution, bool transparentBackground)
        {
            GeometryModel3D part = new GeometryModel3D(mesh, new DiffuseMaterial(new SolidColorBrush(PartColor)));
            part.BackMaterial = part.Material;

            Point3D center = new Point3D(mesh.Bounds.X + mesh.Bounds.SizeX / 2, mesh.Bounds.Y + mesh.Bounds.SizeY / 2, mesh.Bounds.Z + mesh.Bounds.SizeZ / 2);
            Transform3DGroup orient = new Transform3DGroup();
            orient.Children.Add(new TranslateTransform3D(-center.X, -center.Y, -center.Z));
            orient.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), -90)));
            orient.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), orientX)));
            orient.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), orientZ)));
            orient.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), orientY)));
            part.Transform = orient;

            Model3DGroup scene = new Model3DGroup();
            scene.Children.Add(new AmbientLight(Color.FromRgb(0x60, 0x60, 0x60)));
            scene.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-1, -2, -3)));
            scene.Children.Add(part);

            // The turned part sits about the origin; the camera looks at it from far enough away
            // for the whole of its bounding sphere to show.
            Rect3D bounds = part.Bounds;
            double radius = Math.Max(new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2, 1e-6);
            Vector3D look = new Vector3D(-1, -1, -3);
            look.Normalize();
            Point3D middle = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            OrthographicCamera camera = new OrthographicCamera(middle - look * radius * 4, look, new Vector3D(0, 1, 0), radius * 2.1);
            camera.NearPlaneDistance = radius;
            camera.FarPlaneDistance = radius * 8;

            return Render(scene, camera, (int)resolution, (int)resolution, transparentBackground);
        }

        /// <summary>
        /// One image for each index of the three orientation arrays (the shortest sets the count).
        /// </summary>
        public BitmapSource[] GeneratePartThumbnailSet(MeshGeometry3D mesh, double[] orientX, double[] orientY, double[] orientZ, double resolution, bool transparentBackground)
        {
            int count = Math.Min(orientX.Length, Math.Min(orientY.Length, orientZ.Length));
            BitmapSource[] thumbnails = new BitmapSource[count];
            for (int i = 0; i < count; i++)
            {
                thumbnails[i] = GeneratePartThumbnail(mesh, orientX[i], orientY[i], orientZ[i], resolution, transparentBackground);
            }
            return thumbnails;
        }

        /// <summary>
        /// Renders a scene off screen: a Viewport3D laid out at the image size, on a white
        /// background unless transparent.
        /// </summary>
        internal static BitmapSource Render(Model3D scene, Camera camera, int pixelWidth, int pixelHeight, bool transparentBackground)
        {
            Viewport3D viewport = new Viewport3D();
            viewport.Camera = camera;
            viewport.Children.Add(new ModelVisual3D { Content = scene });

            Grid host = new Grid();
            host.Background = transparentBackground ? Brushes.Transparent : Brushes.White;
            host.Children.Add(viewport);
            Size size = new Size(pixelWidth, pixelHeight);
            host.Measure(size);
            host.Arrange(new Rect(size));
            host.UpdateLayout();

            RenderTargetBitmap bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(host);
            return bitmap;
        }
    }
}

using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Telnedex.Media3D
{
    /// <summary>
    /// Images of a whole pack: the packed parts in their build envelope, and the job thumbnail a
    /// printer reports in its status.
    /// </summary>
    public static class PackThumbnailGenerator3D
    {
        /// <summary>
        /// Renders the packed parts (laid out from the origin to Width, Height, -Depth) with the
        /// pack view's lights and view rotation, seen from the front right and above at
        /// cameraDistance times the envelope's diagonal from its centre, on a white background.
        /// </summary>
        public static BitmapSource GeneratePackThumbnail(Model3DGroup packViewParts, Model3D lights, Transform3DGroup transGroupRotateView,
            double resolution, double cameraDistance, double buildEnvWidth, double buildEnvDepth, double buildEnvHeight)
        {
            Model3DGroup scene = new Model3DGroup();
            scene.Children.Add(new AmbientLight(Color.FromRgb(0x40, 0x40, 0x40)));
            if (lights != null)
            {
                scene.Children.Add(lights);
            }
            Model3DGroup parts = new Model3DGroup();
            parts.Children.Add(packViewParts);
            parts.Transform = transGroupRotateView;
            scene.Children.Add(parts);

            Point3D center = new Point3D(buildEnvWidth / 2, buildEnvHeight / 2, -buildEnvDepth / 2);
            double diagonal = new Vector3D(buildEnvWidth, buildEnvHeight, buildEnvDepth).Length;
            Vector3D look = new Vector3D(-0.5, -0.6, -1);
            look.Normalize();
            PerspectiveCamera camera = new PerspectiveCamera(center - look * diagonal * cameraDistance, look, new Vector3D(0, 1, 0), 30);

            return PartThumbnailGenerator3D.Render(scene, camera, (int)resolution, (int)resolution, false);
        }

        /// <summary>
        /// The job thumbnail from a printer's status: the raw Pbgra32 pixels of a width by height
        /// image (as PackView3D saves them beside the .cmb), deflate-compressed; the status file
        /// carries them base64-encoded and the status reader hands them over decoded.
        /// </summary>
        public static BitmapSource CMBThumbFromCompressedBase64(int width, int height, byte[] compressed)
        {
            int stride = width * 4;
            byte[] pixels = new byte[stride * height];
            using (DeflateStream inflater = new DeflateStream(new MemoryStream(compressed), CompressionMode.Decompress))
            {
                int read, total = 0;
                while (total < pixels.Length && (read = inflater.Read(pixels, total, pixels.Length - total)) > 0)
                {
                    total += read;
                }
            }
            BitmapSource image = BitmapSource.Create(width, height, 96, 96, PixelFormats.Pbgra32, null, pixels, stride);
            image.Freeze();
            return image;
        }
    }
}

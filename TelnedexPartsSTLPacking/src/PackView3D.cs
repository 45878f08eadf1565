/*
 * Holds the 3D model group for one pack and produces images of it. GenerateThumbnails renders that
 * group into a large and a medium bitmap and announces each through PropertyChanged. It then
 * renders a separate combined mesh into a thumbnail and saves that thumbnail to a file as
 * length-prefixed raw pixel bytes.
 */
using Telnedex.Media3D;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace Telnedex.Parts.STLPacking
{
    public class PackView3D : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolutions passed to the thumbnail generators: the two pack images and the saved part
        /// thumbnail.
        /// </summary>
        private const double ImageLargeResolution = 512.0d;
        private const double ImageMediumResolution = 192.0d;
        private const double ThumbnailResolution = 256.0d;

        public Model3DGroup PackViewParts { get; set; }
        public BitmapSource ImageLarge { get; set; }
        public BitmapSource ImageMedium { get; set; }

        // -----------------------------------
        // Methods


        public PackView3D()
        {
            this.PackViewParts = new Model3DGroup();
        }

        /// <summary>
        /// Renders the pack images from PackViewParts using the caller's lights, view rotation and
        /// envelope size, then writes a thumbnail of packedParts to thumbnailFilename.
        /// </summary>
        public void GenerateThumbnails(Model3D lights, Transform3DGroup transGroupRotateView, string thumbnailFilename,
            double buildEnvWidth, double buildEnvDepth, double buildEnvHeight, MeshGeometry3D packedParts)
        {
            this.ImageLarge = PackThumbnailGenerator3D.GeneratePackThumbnail(
                this.PackViewParts,
                lights,
                transGroupRotateView,
                ImageLargeResolution,
                2.0,
                buildEnvWidth, buildEnvDepth, buildEnvHeight);
            // The image setters do not notify, so the change is raised by hand after each image is
            // assigned.
            RaisePropertyChanged("ImageLarge");

            this.ImageMedium = PackThumbnailGenerator3D.GeneratePackThumbnail(
                this.PackViewParts,
                lights,
                transGroupRotateView,
                ImageMediumResolution,
                2.0,
                buildEnvWidth, buildEnvDepth, buildEnvHeight);
            RaisePropertyChanged("ImageMedium");

            PartThumbnailGenerator3D thumbGen = new PartThumbnailGenerator3D();
            // This thumbnail comes from the packedParts mesh, not from PackViewParts.
            BitmapSource cmbThumb = thumbGen.GeneratePartThumbnail(packedParts, 0.0d, 0.0d, 0.0d, ThumbnailResolution, true);
            PersistThumbnail(cmbThumb, thumbnailFilename);
        }

        private void PersistThumbnail(BitmapSource cmbThumb, string thumbnailFilename)
        {
            // Integer division of bits per pixel. A 32-bit format gives 4 bytes, so a 256 by 256
            // image fills 262144 bytes with a stride of 1024.
            int bytesPerPixel = cmbThumb.Format.BitsPerPixel / 8;
            int pixelWidth = cmbThumb.PixelWidth;
            int pixelHeight = cmbThumb.PixelHeight;
            byte[] bitmapPixels = new byte[pixelWidth * pixelHeight * bytesPerPixel];
            int stride = pixelWidth * bytesPerPixel;
            cmbThumb.CopyPixels(bitmapPixels, stride, 0);

            // FileMode.Create overwrites any existing file. BinaryWriter writes the length as a
            // 4-byte little-endian Int32, followed by the raw pixels in row order.
            using (BinaryWriter writer = new BinaryWriter(File.Open(thumbnailFilename, FileMode.Create)))
            {
                writer.Write(bitmapPixels.Length);
                writer.Write(bitmapPixels);
            }
        }

        // -----------------------------------
        // INotifyPropertyChanged Members

        protected void RaisePropertyChanged(string propName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }
    }
}

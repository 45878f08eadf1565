using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Resources;
using Telnedex.Media3D;
using Telnedex.Parts;
using Telnedex.IO.STL;

namespace Telnedex.Parts.STLUtility {
  /// <summary>
  /// Thumbnails are keyed by orientation on all three axes plus resolution.
  /// </summary>
  public class STLThumbnailSet {
    public BitmapSource GetThumbnail(double orientX, double orientY, double orientZ, double resolution) {
      return null;
    }

    public void AddThumbnail(double orientX, double orientY, double orientZ, double resolution, BitmapSource thumb) {
    }
  }
  public class STLFile {
    // Resolution and orientation dependent cached thumbnails
    private STLThumbnailSet thumbnailSet;

    public STLFile(string fname) {
      this.Filename = fname;
      this.DirectoryName = System.IO.Path.GetDirectoryName(fname);
      this.Filestream = null;
      this.FileLoadException = null;
      this.NameWithExt = System.IO.Path.GetFileName(fname);
      // The extension test ignores case. For other extensions nothing is loaded, FileContents and
      // the thumbnail cache stay null, and the thumbnail methods return null because ValidSTLFile
      // is false.
      if (System.IO.Path.GetExtension(fname).ToLower() == ".stl") {
        this.LoadFromFile();
        this.MaxScale = 1.0; // default scale for the item browser
        this.thumbnailSet = new STLThumbnailSet();
      } else {
        this.ValidSTLFile = false;
      }
    }

    public STLFile(System.IO.Stream fstream) {
      this.Filename = "";
      this.DirectoryName = "";
      this.NameWithExt = "";
      this.FileLoadException = null;
      this.Filestream = fstream;
      this.LoadFromFile();
      this.MaxScale = 1.0; // default scale for the item browser
      this.thumbnailSet = new STLThumbnailSet();
    }

    public STLFile(string fname, STLFileContents fileContents) {
      Trace.WriteLine(String.Format("=> New STLFile object for [{0}]", fname));
      this.Filename = fname;
      this.DirectoryName = System.IO.Path.GetDirectoryName(fname);
      this.NameWithExt = System.IO.Path.GetFileName(fname);
      this.FileLoadException = null;

      this.MaxScale = 1.0;

      this.thumbnailSet = new STLThumbnailSet();

      // FileMode.Create truncates an existing file of the same name before the contents are
      // written.
      this.Filestream = new System.IO.FileStream(fname, FileMode.Create);

      try {
        this.FileContents = fileContents;
        this.ValidSTLFile = true;
        this.WriteToFile();
      } finally {
        Filestream.Close();
        Trace.WriteLine(String.Format("<= STLFile constructor closed stream for [{0}]", fname));
      }
    }

    public string NameWithExt {
      get;
      protected set;
    }

    public string Filename {
      get;
      protected set;
    }

    public string DirectoryName {
      get;
      protected set;
    }

    public Exception FileLoadException {
      get;
      protected set;
    }

    public System.IO.Stream Filestream {
      get;
      protected set;
    }

    public STLFileContents FileContents {
      get;
      protected set;
    }

    public double MaxScale {
      get;
      set;
    }

    public bool ValidSTLFile {
      get;
      protected set;
    }

    public int VertexCount {
      get {
        // Requires a loaded file. FileContents is null when loading failed or the extension was
        // not .stl.
        return this.FileContents.Mesh.Positions.Count;  // aka "vertices"?
      }
    }

    /// <summary>
    /// Returns the highest resolution version of the thumbnail available.
    ///
    /// If an STL was not loaded successfully, this method returns null.
    /// </summary>
    public BitmapSource GetThumbnail(Telnedex.Media3D.PartThumbnailGenerator3D thumbGen, double orientX, double orientY, double orientZ, double resolution, bool transparentBackground) {
      BitmapSource thumbnail;
      if (this.ValidSTLFile) {
        // Cache model's thumbnails
        thumbnail = this.thumbnailSet.GetThumbnail(orientX, orientY, orientZ, resolution);
        // On a cache miss the thumbnail is rendered and stored under the same orientation and
        // resolution key.
        if (thumbnail == null) {
          thumbnail = thumbGen.GeneratePartThumbnail(this.FileContents.Mesh, orientX, orientY, orientZ, resolution, transparentBackground);
          thumbnailSet.AddThumbnail(orientX, orientY, orientZ, resolution, thumbnail);
        }
      } else {
        thumbnail = null;
      }
      return thumbnail;
    }

    /// <summary>
    /// Returns the highest resolution version of the all thumbnails specified in the arrays.
    ///
    /// If an STL was not loaded successfully, this method returns null.
    /// </summary>
    public BitmapSource[] GetThumbnailSet(PartThumbnailGenerator3D thumbGen, double[] orientX, double[] orientY, double[] orientZ, double resolution, bool transparentBackground) {
      BitmapSource[] thumbnails;
      if (this.ValidSTLFile) {
        // The three orientation arrays are passed through as given, and no result is cached.
        thumbnails = thumbGen.GeneratePartThumbnailSet(this.FileContents.Mesh, orientX, orientY, orientZ, resolution, transparentBackground);
      } else {
        thumbnails = null;
      }
      return thumbnails;
    }

    /// <summary>
    /// Returns the highest resolution version of the thumbnail available.
    ///
    /// If an STL was not loaded successfully, this method returns null.
    /// </summary>
    public System.Drawing.Bitmap GetThumbnail(Telnedex.Media3D.PartThumbnailGenerator3D thumbGen, double resolution, bool transparentBackground) {
      System.Drawing.Bitmap bitmap;

      if (this.ValidSTLFile) {
        // This overload always renders at orientation 0,0,0 and bypasses the thumbnail cache.
        BitmapSource thumbnail = thumbGen.GeneratePartThumbnail(this.FileContents.Mesh, 0, 0, 0, resolution, transparentBackground);
        // CopyPixels moves raw bytes, so this relies on the rendered thumbnail having 32-bit
        // premultiplied pixels laid out like Format32bppPArgb.
        bitmap = new System.Drawing.Bitmap(thumbnail.PixelWidth, thumbnail.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
        System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
                    new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                    System.Drawing.Imaging.ImageLockMode.WriteOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

        // Need to pass stride instead of height to count for stride padding
        thumbnail.CopyPixels(System.Windows.Int32Rect.Empty, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride, bitmapData.Stride);
        bitmap.UnlockBits(bitmapData);

      } else {
        bitmap = null;
      }
      return bitmap;
    }


    // 
    // File IO Functions
    //

    /// <summary>
    /// Reads the contents of an STL file into memory.
    /// </summary>
    private void LoadFromFile() {
      this.FileContents = null;
      this.ValidSTLFile = true;

      // An empty Filename means the stream constructor supplied Filestream, so nothing is opened
      // here.
      if (this.Filename != "") {   // Without a filename the stream has already been supplied.
        this.Filestream = System.IO.File.Open(this.Filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
      }

      // Copy to memory stream to facilitate parsing in case blind number parsing fails and we need to reset position to start and try a different parser.
      System.IO.Stream memStream = new System.IO.MemoryStream();
      try {
        this.Filestream.CopyTo(memStream);
      } catch (Exception e) {
        Trace.WriteLine("*** Exception while copying STL file into memory. " + e.ToString());
        this.FileLoadException = e;
        this.ValidSTLFile = false;
        this.Filestream.Close();
        return;
      }
      // Rewind the source so the binary parser starts at byte zero. The memory copy is rewound
      // separately, so the ASCII fallback gets its own untouched start even after the binary
      // parser has consumed the source.
      this.Filestream.Position = 0;
      memStream.Position = 0;

      // An extremely large file will exhaust the allowed memory on a 32-bit system, and raises a confusing exception.
      // We need to detect this up front and not crash; the program should just gracefully not read the file.

      this.ValidSTLFile = false;
      try {
        try {
          // Try to read a file assuming binary encoding, which is less likely to accidentially result in a "valid" parse.
          this.FileContents = new BinarySTLFileContents(this.Filestream);
          this.ValidSTLFile = true;
        } catch (OutOfMemoryException e) {
          Trace.WriteLine("*** Out of memory exception while trying to read STL file as binary. " + e.ToString());
          this.FileLoadException = e;
        } catch (Exception e) {
          Trace.WriteLine("*** Exception while trying to read STL file as binary. " + e.ToString());
          this.FileLoadException = e;
          // Try to read the file as ASCII
          try {
            this.FileContents = new ASCIISTLFileContents(memStream);
            this.ValidSTLFile = true;
          } catch (OutOfMemoryException ex) {
            Trace.WriteLine("*** Out of memory exception while trying to read STL file as ASCII. " + ex.ToString());
            this.FileLoadException = ex;
          } catch (Exception ex) {
            Trace.WriteLine("*** Exception while trying to read STL file as ASCII. " + ex.ToString());
            this.FileLoadException = ex;
          }
        }
      } finally {
        // The stream is closed whatever the outcome, including a stream handed in by the caller
        // through the stream constructor.
        this.Filestream.Close();
      }

      if (this.FileContents != null && this.FileContents.Mesh != null) {
        // A parse that yields zero positions counts as invalid. The mesh is still frozen below.
        if (this.FileContents.Mesh.Positions != null && this.FileContents.Mesh.Positions.Count == 0) {
          Trace.WriteLine("*** Error: STL file read without exception, but mesh contains no points");
          this.ValidSTLFile = false;
        }

        // Assuming we've been loaded up fine with a mesh, go ahead and freeze it so we can share it among parts, etc.
        this.FileContents.Mesh.Freeze();
      }
    }

    /// <summary>
    /// Writes the file out to the file stream.
    /// </summary>
    private void WriteToFile() {
      this.FileContents.WriteFileContents(this.Filestream);
    }

  }

  /// <summary>
  /// A plain record pairing one rendered thumbnail with the part name, orientation and resolution
  /// it was made for.
  /// </summary>
  public class STLThumbnail {
    public string STLName {
      get;
      set;
    }
    public double OrientX {
      get;
      set;
    }
    public double OrientY {
      get;
      set;
    }
    public double OrientZ {
      get;
      set;
    }
    public double Resolution {
      get;
      set;
    }
    public BitmapSource Thumbnail {
      get;
      set;
    }
  }
}

/*
 * Builds a fixed set of nine preset orientations for a part read from an STL file. Each
 * orientation gets a rendered thumbnail, a name and explanation from resource strings, and a cell
 * in a three-by-three grid. The constructor passes parallel arrays to AddOrientations.
 * AddOrientations asks the STL file for every thumbnail in one GetThumbnailSet call, freezes each
 * bitmap and appends one OrientationInfo per index to the inherited OrientList. A separate default
 * thumbnail is rendered afterwards.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Telnedex.Media3D;
using Telnedex.Parts.STLUtility;

namespace Telnedex.Parts.STLPacking
{
    public class StandardOrientationCollection : PartOrientationCollection
    {
        private PartThumbnailGenerator3D thumbGen;

        public StandardOrientationCollection(STLFile stlFile, PartThumbnailGenerator3D thumbGen)
        {
            this.thumbGen = thumbGen;

            // Each index across these arrays forms one orientation. Index 1 is X=-90, Y=0, Z=0,
            // placed at row 0, column 1. Index 8 is X=45, Y=0, Z=45, placed at row 2, column 2.
            // The row/column pairs cover every cell of a 3x3 grid exactly once.
            AddOrientations(
                new double[] { 0, -90, 0, 0, 180, 90, 0, 0, 45 },
                new double[] { 0, 0, 0, 0, 0, 0, 0, -90, 0 },
                new double[] { 0, 0, 90, -90, 0, 0, 180, 0, 45 },
                new int[] { 1, 0, 1, 1, 2, 2, 0, 0, 2 },
                new int[] { 1, 1, 0, 2, 0, 1, 2, 0, 2 },
                128,
                64,
                stlFile,
                new string[] { Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_Default, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_FFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_RFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_LFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BackFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BottFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_TFU, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_Compr },
                new string[] { Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_Default_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_FFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_RFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_LFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BackFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_BottFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_TFU_Text, Telnedex.Parts.STLPacking.GlobalResources.Resources.StdOC_Compr_Text }               
                );

            // Rendered from zero angles at size 64, apart from the list entries, which are
            // rendered at 128.
            DefaultThumbnail = stlFile.GetThumbnail(thumbGen, 0, 0.0, 0.0, 64, true);
        }

        /// <summary>
        /// Renders and appends a single orientation with one GetThumbnail call, freezing the bitmap
        /// as AddOrientations does.
        /// </summary>
        private void AddOrientation(double orientX, double orientY, double orientZ, int row, int col, double orientResolution, double thumbResolution, STLFile stlFile, string name, string explanation)
        {
            Trace.WriteLine(string.Format("=> StandardOrientationCollection.AddOrientation, X={0}, Y={1}, Z={2}, row={3}, col={4}", orientX, orientY, orientZ, row, col));
            BitmapSource bitmap = stlFile.GetThumbnail(thumbGen, orientX, orientY, orientZ, orientResolution, true);
            // Freezing makes the WPF bitmap immutable, so it can be shared across threads.
            bitmap.Freeze();
            OrientList.Add(new OrientationInfo(orientX, orientY, orientZ, row, col, bitmap, bitmap, name, explanation));
        }

        private void AddOrientations(double[] orientX, double[] orientY, double[] orientZ, int[] row, int[] col, double orientResolution, double thumbResolution, STLFile stlFile,string[] names, string[] explanations)
        {
            Trace.WriteLine("=> StandardOrientationCollection.AddOrientations (ARRAYS)");
            BitmapSource[] bitmaps = stlFile.GetThumbnailSet(thumbGen, orientX, orientY, orientZ, orientResolution, true);
                        
            // The bitmap count drives the loop, so every other array must have at least that many
            // elements or indexing throws.
            for (int i = 0; i < bitmaps.Count();i++)                
            {
                bitmaps[i].Freeze();
                OrientList.Add(new OrientationInfo(orientX[i], orientY[i], orientZ[i], row[i], col[i], bitmaps[i], bitmaps[i], names[i], explanations[i]));
            }                
        }        
    }
}

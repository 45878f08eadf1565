/*
 * Holds the description of one cmb build: its paths and status, text properties kept in
 * StringBuilders, slice, volume and time figures, low and high bounding boxes, outline contours,
 * and placement values such as node location, rotation, shift and shrink. The parameterless
 * constructor sets defaults through initMembers, which repeats the field initializers. The copy
 * constructor builds a deep copy, so the new instance shares no mutable builder, array or list
 * with its source. ToString prints most fields and the points of the regular and rotated contours,
 * one value per line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;  // PointF structure

namespace PackMethods
{
    public partial class CmbInfo
    {
        /// <summary>
        /// Both paths default to the four-letter text "null", not a null reference, so String.Copy
        /// in the copy constructor, which throws on null, works on a default instance.
        /// </summary>
        public string  fullPath = "null";
        public string  originalPath = "null";
        public CmbInfoStatus infoStatus = CmbInfoStatus.Success;
        /// <summary>
        /// Tick zero, the same value as DateTime.MinValue, stays here until a real write time is
        /// assigned.
        /// </summary>
        public DateTime lastWriteTime = new DateTime(0);
        /// <summary>
        /// Each text property is its own StringBuilder so it can be filled in place; the numbers
        /// are initial capacities only, and a builder grows past them when longer text is appended.
        /// </summary>
        public StringBuilder packString = new StringBuilder(200);
        public StringBuilder comment = new StringBuilder(500);
        public StringBuilder machineType = new StringBuilder(100);
        public StringBuilder partMaterial = new StringBuilder(100);
        public StringBuilder partTip = new StringBuilder(100);
        public StringBuilder partTipLabel = new StringBuilder(100);
        public StringBuilder supportMaterial = new StringBuilder(100);
        public StringBuilder supportTip = new StringBuilder(100);
        public StringBuilder supportTipLabel = new StringBuilder(100);
        public StringBuilder buildVersion = new StringBuilder(100);
        public StringBuilder buildMode = new StringBuilder(100);
        public StringBuilder partBuildStyle = new StringBuilder(100);
        public StringBuilder guid = new StringBuilder(100);
        public StringBuilder color = new StringBuilder(100);
        public double sliceHeight = 0;
        public SlicerType slicerType = SlicerType.slicerConst;
        public int majorVersion = 0;
        public int minorVersion = 0;
        public bool confidential = false;
        public bool cmbLock = false;
        public bool hasVarWidth = false;
        public StringBuilder userName = new StringBuilder(100);
        public StringBuilder ctrlrVersion = new StringBuilder(100);
        public StringBuilder mdlrSerialNum = new StringBuilder(100);
        public double timeEstimate = 0;
        public double partVolume = 0;
        public double supportVolume = 0;
        public CmbTowerType towerType = CmbTowerType.cmbTowerNone;
        public int numLayers = 0;
        /// <summary>
        /// Row 0 is the low x, y, z corner and row 1 the high corner, which is the order ToString
        /// prints them in; a new array starts as all zeros.
        /// </summary>
        public double[,] boundingBox = new double[2, 3];    // includes support structures
        public double[,] footprintBbox = new double[2, 3];    // no support structures
        /// <summary>
        /// Each entry is one contour as a PointF array; the list starts empty, and the copy
        /// constructor and ToString walk it entry by entry.
        /// </summary>
        public List<PointF[]> contourList = new List<PointF[]>();    // as built
        public List<PointF[]> rotatedContourList = new List<PointF[]>();    // as built
        public List<PointF[]> scratchContourList = new List<PointF[]>();    // false contours for scratch detection
        // part segments
        public int[] layerMaterialCounts; // layer material counts 
        /// <summary>
        /// Starts at -1, below any valid layer index, in the initializer, in initMembers and, by
        /// copying, in the copy constructor.
        /// </summary>
        public int topMaterialChangeLayer = -1; // segment building with first material upto this layer, etc

        public double zFirstLayer = 0;
        public double zSecondLayer = 0;
        public double xShrink = 1.0;
        public double yShrink = 1.0;
        public double zShrink = 1.0;
        public double xShift = 0.0;
        public double yShift = 0.0;
        public double zShift = 0.0;
        public bool sacrificePart = false;
        public double firstLayerBeadArea = 0;
        // node involved
        public double rotateAngle = 0;
        public int modelNumber = 0;
        /// <summary>
        /// PointF is a value type, so nodeLocation and shiftContours need no allocation, start at
        /// (0, 0) and are copied by value rather than shared.
        /// </summary>
        public PointF nodeLocation;
        public PointF shiftContours;
        public bool overlap = false;
        public int partID = 0;

        // copy constructor
        public CmbInfo( CmbInfo mc )
        {
            // Deep-copies mc: paths go through String.Copy, and each StringBuilder goes into a new
            // builder holding mc's text. The bounding boxes, contours and material counts go into
            // freshly allocated arrays and lists, and everything else is copied by plain
            // assignment. Later edits to either instance do not reach the other. mc, its paths,
            // builders, boxes and contour lists must be non-null, since each is read without a
            // check. The field initializers run first, and their objects are replaced here.
            fullPath = String.Copy(mc.fullPath);
            originalPath = String.Copy(mc.originalPath);
            lastWriteTime = mc.lastWriteTime;
            infoStatus = mc.infoStatus;
            modelNumber = mc.modelNumber;
            // Appending into a new builder keeps the two instances apart; assigning mc.packString
            // would make both share one mutable builder.
            packString = new StringBuilder(200);
            packString.Append( mc.packString );
            comment = new StringBuilder(500);
            comment.Append( mc.comment );
            machineType = new StringBuilder(100);
            machineType.Append( mc.machineType );
            partMaterial = new StringBuilder(100);
            partMaterial.Append( mc.partMaterial );
            partTip = new StringBuilder(100);
            partTip.Append( mc.partTip );
            partTipLabel = new StringBuilder(100);
            partTipLabel.Append( mc.partTipLabel );
            supportMaterial = new StringBuilder(100);
            supportMaterial.Append( mc.supportMaterial );
            supportTip = new StringBuilder(100);
            supportTip.Append( mc.supportTip );
            supportTipLabel = new StringBuilder(100);
            supportTipLabel.Append( mc.supportTipLabel );
            buildVersion = new StringBuilder(100);
            buildVersion.Append( mc.buildVersion );
            buildMode = new StringBuilder(100);
            buildMode.Append( mc.buildMode );
            partBuildStyle = new StringBuilder(100);
            partBuildStyle.Append( mc.partBuildStyle );
            guid = new StringBuilder(100);
            guid.Append( mc.guid );
            color = new StringBuilder(100);
            color.Append( mc.color );
            sliceHeight = mc.sliceHeight;
            slicerType = mc.slicerType;
            majorVersion = mc.majorVersion;
            minorVersion = mc.minorVersion;
            confidential = mc.confidential;
            cmbLock = mc.cmbLock;
            hasVarWidth = mc.hasVarWidth;
            userName = new StringBuilder(100);
            userName.Append( mc.userName );
            ctrlrVersion = new StringBuilder(100);
            ctrlrVersion.Append( mc.ctrlrVersion );
            mdlrSerialNum = new StringBuilder(100);
            mdlrSerialNum.Append( mc.mdlrSerialNum );
            timeEstimate = mc.timeEstimate;
            partVolume = mc.partVolume;
            supportVolume = mc.supportVolume;
            towerType = mc.towerType;
            numLayers = mc.numLayers;

            // Each box is copied cell by cell into a new 2x3 array, since assigning the array
            // reference would let changes to one box show in the other instance.
            boundingBox = new double[2, 3];
            boundingBox[0, 0] = mc.boundingBox[0, 0];
            boundingBox[0, 1] = mc.boundingBox[0, 1];
            boundingBox[0, 2] = mc.boundingBox[0, 2];
            boundingBox[1, 0] = mc.boundingBox[1, 0];
            boundingBox[1, 1] = mc.boundingBox[1, 1];
            boundingBox[1, 2] = mc.boundingBox[1, 2];

            footprintBbox = new double[2, 3];
            footprintBbox[0, 0] = mc.footprintBbox[0, 0];
            footprintBbox[0, 1] = mc.footprintBbox[0, 1];
            footprintBbox[0, 2] = mc.footprintBbox[0, 2];
            footprintBbox[1, 0] = mc.footprintBbox[1, 0];
            footprintBbox[1, 1] = mc.footprintBbox[1, 1];
            footprintBbox[1, 2] = mc.footprintBbox[1, 2];
            
            // deep copy all the contours
            contourList = new List<PointF[]>();
            // Every contour gets a new array of the same length, with X and Y copied per point. An
            // empty contour becomes an empty array, and an empty source list leaves this list
            // empty.
            for( int i=0; i<mc.contourList.Count; i++ )
            {
                PointF[] a = new PointF[mc.contourList[i].Length];

                for( int j=0; j<a.Length; j++ )
                {
                    a[j].X = mc.contourList[i][j].X;
                    a[j].Y = mc.contourList[i][j].Y;
                }
                contourList.Add(a);
            }


            // deep copy all the rotated contours
            rotatedContourList = new List<PointF[]>();
            for (int i = 0; i < mc.rotatedContourList.Count; i++)
            {
                PointF[] a = new PointF[mc.rotatedContourList[i].Length];

                for (int j = 0; j < a.Length; j++)
                {
                    a[j].X = mc.rotatedContourList[i][j].X;
                    a[j].Y = mc.rotatedContourList[i][j].Y;
                }
                rotatedContourList.Add(a);
            }


            // deep copy all the scratch contours
            scratchContourList = new List<PointF[]>();
            // Scratch contours are copied like the others even though ToString never prints them.
            for (int i = 0; i < mc.scratchContourList.Count; i++)
            {
                PointF[] a = new PointF[mc.scratchContourList[i].Length];

                for (int j = 0; j < a.Length; j++)
                {
                    a[j].X = mc.scratchContourList[i][j].X;
                    a[j].Y = mc.scratchContourList[i][j].Y;
                }
                scratchContourList.Add(a);
            }

            // deep copy layerMaterialCounts
            if (mc.layerMaterialCounts != null)
            {
                // For this one-dimensional array GetLength(0) equals Length; if mc has no counts,
                // the field keeps its null default.
                layerMaterialCounts = new int[mc.layerMaterialCounts.GetLength(0)];

                for (int j = 0; j < mc.layerMaterialCounts.GetLength(0); j++)
                    layerMaterialCounts[j] = mc.layerMaterialCounts[j];
            }

            modelNumber = mc.modelNumber;
            // nodeLocation and shiftContours are filled member by member, which for these PointF
            // structs gives the same value as assigning them whole.
            nodeLocation.X = mc.nodeLocation.X;
            nodeLocation.Y = mc.nodeLocation.Y;
            rotateAngle = mc.rotateAngle;
            shiftContours.X = mc.shiftContours.X;
            shiftContours.Y = mc.shiftContours.Y;
            overlap = mc.overlap;
            partID = mc.partID;
            topMaterialChangeLayer = mc.topMaterialChangeLayer;

            zFirstLayer = mc.zFirstLayer;
            zSecondLayer = mc.zSecondLayer;
            xShrink = mc.xShrink;
            yShrink = mc.yShrink;
            zShrink = mc.zShrink;
            xShift = mc.xShift;
            yShift = mc.yShift;
            zShift = mc.zShift;
            sacrificePart = mc.sacrificePart;
            firstLayerBeadArea = mc.firstLayerBeadArea;

        }  // end of copy constructor

        /// <summary>
        /// Calls initMembers, which allocates the builders, arrays and lists again and sets the
        /// same defaults the field initializers already gave; layerMaterialCounts stays null.
        /// </summary>
        public CmbInfo()
        {
            initMembers();
        }

        /// <summary>
        /// Builds a plain-text report in a StringWriter, one labelled line per value. Each bounding
        /// box appears as a low and a high triple, and each contour as numbered Pt[j] = X, Y lines.
        /// Numbers and the write time are formatted by the current culture. infoStatus,
        /// scratchContourList and layerMaterialCounts are left out.
        /// </summary>
        public override string ToString()
        {
            StringWriter sw = new StringWriter();
            sw.WriteLine("fullPath = {0}", fullPath);
            sw.WriteLine("originalPath = {0}", originalPath);
            
            sw.WriteLine("lastWriteTime = {0}", lastWriteTime.ToString());
            sw.WriteLine("packString = {0}", packString.ToString() );
            sw.WriteLine("comment = {0}", comment.ToString());
            sw.WriteLine("machineType = {0}", machineType.ToString());
            sw.WriteLine("partMaterial = {0}",partMaterial.ToString());
            sw.WriteLine("partTip = {0}", partTip.ToString());
            sw.WriteLine("partTipLabel = {0}", partTipLabel.ToString());
            sw.WriteLine("supportMaterial = {0}", supportMaterial.ToString());
            sw.WriteLine("supportTip = {0}", supportTip.ToString());
            sw.WriteLine("supportTipLabel = {0}", supportTipLabel.ToString());
            sw.WriteLine("buildVersion = {0}", buildVersion.ToString());
            sw.WriteLine("buildMode = {0}", buildMode.ToString());
            sw.WriteLine("partBuildStyle = {0}", partBuildStyle.ToString());
            sw.WriteLine("guid = {0}", guid.ToString());
            sw.WriteLine("sliceHeight = {0}", sliceHeight);
            sw.WriteLine("slicerType = {0}", slicerType.ToString());
            sw.WriteLine("majorVersion = {0}", majorVersion );
            sw.WriteLine("minorVersion = {0}", minorVersion);
            sw.WriteLine("confidential = {0}", confidential );
            sw.WriteLine("cmbLock = {0}", cmbLock);
            sw.WriteLine("hasVarWidth = {0}", hasVarWidth);
            // These three StringBuilders are passed to the format call directly, which turns them
            // into text through their ToString, just as the explicit ToString calls above do.
            sw.WriteLine("userName = {0}", userName);
            sw.WriteLine("ctrlrVersion = {0}", ctrlrVersion);
            sw.WriteLine("mdlrSerialNum = {0}", mdlrSerialNum);
            sw.WriteLine("timeEstimate = {0}", timeEstimate);
            sw.WriteLine("partVolume = {0}", partVolume);
            sw.WriteLine("supportVolume = {0}", supportVolume );
            sw.WriteLine("towerType = {0}", towerType.ToString());
            sw.WriteLine("numLayers = {0}", numLayers );
            sw.WriteLine("cmb bbox low = ({0}, {1}, {2})", boundingBox[0,0], boundingBox[0,1], boundingBox[0,2]);
            sw.WriteLine("cmb bbox high = ({0}, {1}, {2})", boundingBox[1,0], boundingBox[1,1], boundingBox[1,2]);
            sw.WriteLine("fp bbox low = ({0}, {1}, {2})", footprintBbox[0,0], footprintBbox[0,1], footprintBbox[0,2]);
            sw.WriteLine("fp bbox high = ({0}, {1}, {2})", footprintBbox[1,0], footprintBbox[1,1], footprintBbox[1,2]);
            sw.WriteLine("modelNumber = {0}", modelNumber);
            sw.WriteLine("partID = {0}", partID);
            // Contours are numbered from 0 in list order, and point indexes restart at 0 in each.
            // An empty list writes no lines, and a contour with no points writes only its header.
            for( int i=0; i<contourList.Count; i++ )
            {
                PointF[] a = contourList[i];
                sw.WriteLine( "Contour {0}", i );
                for (int j = 0; j < a.Length; j++)
                {
                    sw.WriteLine("Pt[{0}] = {1}, {2}", j, a[j].X, a[j].Y);
                }
            }
            for (int i = 0; i < rotatedContourList.Count; i++)
            {
                PointF[] a = rotatedContourList[i];
                sw.WriteLine("Rotated Contour {0}", i);
                for (int j = 0; j < a.Length; j++)
                {
                    sw.WriteLine("Pt[{0}] = {1}, {2}", j, a[j].X, a[j].Y);
                }
            }

            sw.WriteLine("nodeLocation = {0}, {1}", nodeLocation.X, nodeLocation.Y);
            sw.WriteLine("rotateAngle = {0}", rotateAngle);
            sw.WriteLine("shiftContours = {0}, {1}", shiftContours.X, shiftContours.Y );
            sw.WriteLine("overlap = {0}", overlap ) ;
            sw.WriteLine("topMaterialChangeLayer = {0}", topMaterialChangeLayer);
            sw.WriteLine("zFirstLayer  = {0}", zFirstLayer);
            sw.WriteLine("zSecondLayer = {0}", zSecondLayer);
            sw.WriteLine("xShrink      = {0}", xShrink);
            sw.WriteLine("yShrink      = {0}", yShrink);
            sw.WriteLine("zShrink      = {0}", zShrink);
            sw.WriteLine("xShift       = {0}", xShift);
            sw.WriteLine("yShift       = {0}", yShift);
            sw.WriteLine("zShift       = {0}", zShift);
            sw.WriteLine("sacrificePart = {0}", sacrificePart);
            sw.WriteLine("firstLayerBeadArea = {0}", firstLayerBeadArea);
            sw.WriteLine("color = {0}", color);
            
            return sw.ToString();
        }

        /// <summary>
        /// Resets the instance by allocating new builders, arrays and lists rather than clearing
        /// the old ones, so an object still held elsewhere keeps its content; layerMaterialCounts
        /// is not touched.
        /// </summary>
        void initMembers()
        {            
            fullPath = "null";
            originalPath = "null";
            infoStatus = CmbInfoStatus.Success;
            lastWriteTime = new DateTime(0);
            packString = new StringBuilder(200);
            comment = new StringBuilder(500);
            machineType = new StringBuilder(100);
            partMaterial = new StringBuilder(100);
            partTip = new StringBuilder(100);
            partTipLabel = new StringBuilder(100);
            supportMaterial = new StringBuilder(100);
            supportTip = new StringBuilder(100);
            supportTipLabel = new StringBuilder(100);
            buildVersion = new StringBuilder(100);
            buildMode = new StringBuilder(100);
            partBuildStyle = new StringBuilder(100);
            guid = new StringBuilder(100);
            color = new StringBuilder(100);
            sliceHeight = 0;
            slicerType = SlicerType.slicerConst;
            majorVersion = 0;
            minorVersion = 0;
            confidential = false;
            cmbLock = false;
            hasVarWidth = false;
            userName = new StringBuilder(100);
            ctrlrVersion = new StringBuilder(100) ;
            mdlrSerialNum = new StringBuilder(100);
            timeEstimate = 0;
            partVolume = 0;
            supportVolume = 0;
            towerType = CmbTowerType.cmbTowerNone;
            numLayers = 0;
            // New double arrays are zero-filled by the runtime, so both boxes start with every
            // corner coordinate at 0.
            boundingBox = new double[2, 3];
            footprintBbox = new double[2, 3];
            contourList = new List<PointF[]>();
            rotatedContourList = new List<PointF[]>();
            scratchContourList = new List<PointF[]>();
            modelNumber = 0;
            nodeLocation.X = 0;
            nodeLocation.Y = 0;
            rotateAngle = 0;
            shiftContours.X = 0;
            shiftContours.Y = 0;
            overlap = false;
            partID = 0;
            topMaterialChangeLayer = -1;

            zFirstLayer = 0;
            zSecondLayer = 0;
            // Shrink factors return to 1.0 and shifts to 0.0, the same defaults as the field
            // initializers, so a fresh instance copied by the copy constructor carries these
            // values.
            xShrink = 1.0;
            yShrink = 1.0;
            zShrink = 1.0;
            xShift = 0.0;
            yShift = 0.0;
            zShift = 0.0;
            sacrificePart = false;
            firstLayerBeadArea = 0;
            
        } 

    } // end of class CmbInfo
} // end of namespace PackMethods

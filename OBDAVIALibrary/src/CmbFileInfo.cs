/*
 * Holds the stored description of one CMB file attached to a job file, as a CSLA child business
 * object. New instances come from NewCmbInfo through the data portal and are filled by plain
 * setters, as CmbUtils.GetCmbInfo does. Insert writes them, stores the generated ID and marks the
 * object old. Rows already in the database come back through GetCmbFileInfo, which CmbFileInfoList
 * calls for each reader row. Every instance is marked as a child, so it is saved through its
 * parent list rather than on its own.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library
{
    [Serializable]
    public class CmbFileInfo : BusinessBase<CmbFileInfo>
    {
        #region Business Methods

        // Database column names returned via SafeDataReader and SqlDataReader.
        //  The names here match those returned from the stored procedures.
        //  Just copy the list from here for other components that use these elsewhere.
        private int cmbFileInfoID;
        private int jobFileID;
        private string name;
        private string fullFilename;
        private int quantity;
        private string packString;
        private string comment;
        private double timeEstimate;
        private double partVolume;
        private double supportVolume;
        private double minX;
        private double minY;
        private double minZ;
        private double maxX;
        private double maxY;
        private double maxZ;
        private int numberOfLayers;
        private DateTime created;
        /// <summary>
        /// Starts as an 8-byte array and is exposed as LastModified; the reader constructor does
        /// not load it.
        /// </summary>
        private byte[] timestamp = new byte[8];
        /// <summary>
        /// Color, the shrink and shift factors and the two tip labels are set by
        /// CmbUtils.GetCmbInfo from pack data. The reader constructor does not read them back, so
        /// fetched objects keep their defaults (null or 0).
        /// </summary>
        private string color;
        private double xShrink;
        private double yShrink;
        private double zShrink;
        private double xShift;
        private double yShift;
        private double zShift;
        private string partTipLabel;
        private string supportTipLabel;


        /// <summary>
        /// CSLA identity is the database ID, which stays 0 until Insert stores the generated value.
        /// </summary>
        protected override object GetIdValue()
        {
            return cmbFileInfoID;
        }

        /// <summary>
        /// Like every property here, the setter writes the field directly without
        /// PropertyHasChanged, so it runs no rules and raises no change notification.
        /// </summary>
        public int CmbFileInfoID
        {
            get { return cmbFileInfoID; }
            set { cmbFileInfoID = value; }
        }
        public int JobFileID
        {
            get { return jobFileID; }
            set { jobFileID = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string FullFilename
        {
            get { return fullFilename; }
            set { fullFilename = value; }
        }
        public int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        public string PackString
        {
            get { return packString; }
            set { packString = value; }
        }
        public string Comment
        {
            get { return comment; }
            set { comment = value; }
        }
        public double TimeEstimate
        {
            get { return timeEstimate; }
            set { timeEstimate = value; }
        }
        public double PartVolume
        {
            get { return partVolume; }
            set { partVolume = value; }
        }
        public double SupportVolume
        {
            get { return supportVolume; }
            set { supportVolume = value; }
        }
        public double MinX
        {
            get { return minX; }
            set { minX = value; }
        }
        public double MinY
        {
            get { return minY; }
            set { minY = value; }
        }
        public double MinZ
        {
            get { return minZ; }
            set { minZ = value; }
        }
        public double MaxX
        {
            get { return maxX; }
            set { maxX = value; }
        }
        public double MaxY
        {
            get { return maxY; }
            set { maxY = value; }
        }
        public double MaxZ
        {
            get { return maxZ; }
            set { maxZ = value; }
        }
        public int NumberOfLayers
        {
            get { return numberOfLayers; }
            set { numberOfLayers = value; }
        }
        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }
        /// <summary>
        /// Returns the timestamp array itself rather than a copy, so writing into its elements
        /// changes this object's value.
        /// </summary>
        public byte[] LastModified
        {
            get { return timestamp; }
            set { timestamp = value; }
        }
        public string Color
        {
            get { return color; }
            set { color = value; }
        }
        public double XShrink
        {
            get { return xShrink; }
            set { xShrink = value; }
        }
        public double YShrink
        {
            get { return yShrink; }
            set { yShrink = value; }
        }
        public double ZShrink
        {
            get { return zShrink; }
            set { zShrink = value; }
        }
        public double XShift
        {
            get { return xShift; }
            set { xShift = value; }
        }
        public double YShift
        {
            get { return yShift; }
            set { yShift = value; }
        }
        public double ZShift
        {
            get { return zShift; }
            set { zShift = value; }
        }
        public string PartTipLabel
        {
            get { return partTipLabel; }
            set { partTipLabel = value; }
        }
        public string SupportTipLabel
        {
            get { return supportTipLabel; }
            set { supportTipLabel = value; }
        }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Factory method. Creates a new <see cref="CmbFileInfo"/> object.
        /// </summary>
        /// <returns>A reference to the new <see cref="CmbFileInfo"/>.</returns>
        public static CmbFileInfo NewCmbInfo()
        {
            // The data portal calls the private constructor, which marks the object as a child,
            // and then the empty local DataPortal_Create. Every field therefore starts at its
            // default, including Quantity 0, until a caller sets it.
            return DataPortal.Create<CmbFileInfo>();
        }

        /// <summary>
        /// Factory method. Loads a <see cref="CmbFileInfo"/> object from the given SafeDataReader.
        /// </summary>
        /// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A CmbFileInfo object.</returns>
        public static CmbFileInfo GetCmbFileInfo(SafeDataReader dr)
        {
            // Builds the object from the reader's current row; the caller must already have called
            // Read and keeps ownership of the reader.
            return new CmbFileInfo(dr);
        }

        /// <summary>
        /// CmbFileInfoList.DataPortal_Update calls this for items that are new with ID 0, and
        /// objects that are not dirty are skipped. AddCmbInfo returns the new row's ID, and MarkOld
        /// then clears the new state so a second update of the list does not insert the row again.
        /// </summary>
        internal void Insert()
        {
            if (!IsDirty)
                return;

            cmbFileInfoID = CmbFileInfoDB.AddCmbInfo(this);

            MarkAsChild();
            MarkOld();
        }

        #endregion

        #region Constructors
        private CmbFileInfo()
        { /* require use of factory methods */
            MarkAsChild();
        }

        private CmbFileInfo(SafeDataReader dr)
        {
            MarkAsChild();
            // The two filename columns are named CmbName and CmbFullFilename, not after their
            // properties. SafeDataReader turns null columns into defaults such as 0 or an empty
            // string.
            cmbFileInfoID = dr.GetInt32("CmbFileInfoID");
            jobFileID = dr.GetInt32("JobFileID");
            name = dr.GetString("CmbName");
            fullFilename = dr.GetString("CmbFullFilename");
            quantity = dr.GetInt32("Quantity");
            packString = dr.GetString("PackString");
            comment = dr.GetString("Comment");
            timeEstimate = dr.GetDouble("TimeEstimate");
            partVolume = dr.GetDouble("PartVolume");
            supportVolume = dr.GetDouble("SupportVolume");
            minX = dr.GetDouble("MinX");
            minY = dr.GetDouble("MinY");
            minZ = dr.GetDouble("MinZ");
            maxX = dr.GetDouble("MaxX");
            maxY = dr.GetDouble("MaxY");
            maxZ = dr.GetDouble("MaxZ");
            numberOfLayers = dr.GetInt32("NumberOfLayers");
            // MarkOld marks the loaded object as existing and clean, so the list's update pass
            // will not insert it.
            MarkOld();
        }
        #endregion

        #region Data Access

        // called to create a new cmb file info
        [RunLocal]
        protected override void DataPortal_Create()
        {
        }
        #endregion
    }
}

/*
 * Coordinates loaded parts, their copies and the build jobs those copies are packed into. Parts
 * arrive through LoadPart and report back through events. A finished load, an added or removed
 * copy, or a repack request each trigger Repack. Repack sizes PackList and PackViewList to the job
 * count, moves copies and their geometry between packs, and refreshes job names. PackList and
 * PackViewList are parallel lists indexed by job number minus one, and partCopyGeometries links
 * each copy to its drawable geometry. InitiatePrint writes one STL file and one thumbnail per job
 * into a new directory and returns the job descriptions.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Telnedex.Geometry3D;
using Telnedex.IO.STL;
using Telnedex.IO.Utility;
using Telnedex.Jobs;
using Telnedex.Parts.STLUtility;
using Telnedex.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media.Media3D;

namespace Telnedex.Parts.STLPacking
{
    public class PackedParts : INotifyPropertyChanged
    {
        private const string DirectoryNameSuffix = "_P3D";

        /// <summary>
        /// Every copy that has been placed or moved needs an entry here. Repack and removal look
        /// copies up by key and throw if one is missing.
        /// </summary>
        private Dictionary<PartCopyInPack, PartCopyGeometry3D> partCopyGeometries = new Dictionary<PartCopyInPack, PartCopyGeometry3D>();
        /// <summary>
        /// Passed by reference to each Pack during RecalculateJobInfo, and used as the directory
        /// name base in InitiatePrint.
        /// </summary>
        private string jobNameBase = "";
        /// <summary>
        /// Counts loads still in progress. LoadPart increments it and the PartLoaded notification
        /// decrements it, both through Interlocked.
        /// </summary>
        private int numPartsBeingLoaded;

        // ----------------------------------------------
        private const string AllPartsLoadedPropertyName = "AllPartsLoaded";
        /// <summary>
        /// Computed, so nothing raises its change automatically. LoadPart and the load handler
        /// raise it after each counter change.
        /// </summary>
        public bool AllPartsLoaded
        {
            get { return numPartsBeingLoaded == 0; }
        }

        // ---------------------------------------

        private bool atLeastOnePartLoaded = false;
        private const string AtLeastOnePartLoadedPropertyName = "AtLeastOnePartLoaded";

        public bool AtLeastOnePartLoaded
        {
            get { return atLeastOnePartLoaded; }
            protected set
            {
                if (atLeastOnePartLoaded != value)
                {
                    atLeastOnePartLoaded = value;
                    RaisePropertyChanged(AtLeastOnePartLoadedPropertyName);
                }
            }
        }

        // --------------

        private BuildEnvelope buildEnvelope;
        /// <summary>
        /// A new envelope recenters the view, is pushed to every part and triggers a repack, but
        /// only if parts exist.
        /// </summary>
        public BuildEnvelope BuildEnvelope
        {
            get { return buildEnvelope; }
            set
            {
                if (value != buildEnvelope)
                {
                    this.buildEnvelope = value;
                    this.PackViewInfo.ResetRotateViewCenter(CenterOfBuildEnvelope());
                    if (this.Parts != null && this.Parts.Count > 0)
                    {
                        foreach (PartInPack partInPack in this.Parts)
                        {
                            partInPack.BuildEnvelope = value;
                        }
                        Repack();
                    }
                }
            }
        }

        // --------------

        private UnitSystems unitSystem;
        /// <summary>
        /// The null check covers the constructor, which sets this before Parts exists.
        /// </summary>
        public UnitSystems UnitSystem
        {
            get { return unitSystem; }
            set
            {
                if (unitSystem != value)
                {
                    unitSystem = value;
                    if (this.Parts != null)
                    {
                        foreach (PartInPack partInPack in this.Parts)
                        {
                            partInPack.UnitSystem = this.unitSystem;
                        }
                    }
                }
            }
        }

        public List<PartInPack> Parts { get; protected set; }

        public List<Pack> PackList { get; protected set; }

        public List<PackView3D> PackViewList { get; protected set; }

        public PackViewInfo PackViewInfo { get; protected set; }

        //
        // ---------------- Methods ----------------
        //

        public PackedParts(BuildEnvelope benv, UnitSystems defaultUnitSystem)
        {
            // Assigns the field directly. The property setter would call PackViewInfo, which is
            // still null at this point.
            this.buildEnvelope = benv;
            this.UnitSystem = defaultUnitSystem;

            this.Parts = new List<PartInPack>();
            this.PackList = new List<Pack>();
            // Starts with one pack and one view, so job 1 exists before any repack.
            this.PackList.Add(new Pack());
            this.PackViewList = new List<PackView3D>();
            this.PackViewList.Add(new PackView3D());
            this.PackViewInfo = new PackViewInfo(benv);
            this.PackViewInfo.ResetRotateViewCenter(CenterOfBuildEnvelope());
        }

        /// <summary>
        /// Creates a fresh output directory, then for each job writes an STL of the transformed
        /// copies and a thumbnail file. Returns one JobInfo per pack, in job order.
        /// </summary>
        public List<JobInfo> InitiatePrint()
        {
            // Need new dir for this print request. 
            // include the "suffix" in dir name, so can be sure all dir chars are valid
            string partDirName = jobNameBase + DirectoryNameSuffix;
            string dirName;
            bool useSTLDirectory = false;
            bool parsedOK;
            // A missing or unparsable setting leaves useSTLDirectory false, so the temp directory
            // is used.
            if (Boolean.TryParse(ConfigurationManager.AppSettings["UseSTLDirectory"], out parsedOK))
            {
                useSTLDirectory = parsedOK;
            }
            if (useSTLDirectory)
            {
                // Uses the first part's directory, so at least one part must be loaded.
                dirName = Path.Combine(this.Parts[0].DirectoryName, partDirName);
            }
            else
            {
                dirName = Path.Combine(System.IO.Path.GetTempPath(), partDirName);
            }
            string tryDirName = dirName;
            int dirMod = 2;
            // Appends a counter until the name is free. For example, "gear_P3D" becomes "gear_P3D
            // (2)", then "gear_P3D (3)".
            while (Directory.Exists(tryDirName))
            {
                tryDirName = String.Format("{0} ({1})", dirName, dirMod.ToString(CultureInfo.InvariantCulture));
                ++dirMod;
            }

            //Figure out the directory / filename combinations that are available for the .stl and .cmb files needed for the job
            int profileLength = 0;
            for (int i = 0; i < this.PackList.Count; ++i)
            {
                if (this.PackList[i].JobName.Length > profileLength)
                {
                    profileLength = this.PackList[i].JobName.Length;
                }
            }
            // Reserves room for the longest job name plus ".stlTMP", which is 7 characters.
            tryDirName = IOUtility.LimitDirectoryNameLength(tryDirName, profileLength + ".stlTMP".Length); //Account for file-extension length (.stlTMP)
            Directory.CreateDirectory(tryDirName);

            var jobSubmissions = new List<JobInfo>();
            // Job numbers are 1-based, hence PackList[i - 1].
            for (int i = 1; i <= this.PackList.Count; i++)
            {
                var packPoints = PackedPartsMesh(i);
                var collection = new Point3DCollection(packPoints.AsEnumerable());
                var tempFile = new BinarySTLFileContents(collection);

                var jobInfo = new JobInfo(tryDirName, i, this.PackList[i - 1].JobName, this.jobNameBase);
                jobSubmissions.Add(jobInfo);

                // Constructing STLFile with the file name and contents writes the job's STL.
                new STLFile(jobInfo.STLTempFilename, tempFile);

                // Save a .cmb file.
                this.PackViewInfo.ResetViewAngles();
                this.PackViewList[i - 1].GenerateThumbnails(this.PackViewInfo.Lights, this.PackViewInfo.TransGroupRotateView,
                    jobInfo.CMBThumbnailFilename, buildEnvelope.Width, buildEnvelope.Depth, buildEnvelope.Height,
                    tempFile.Mesh);
            }

            return jobSubmissions;
        }

        /// <summary>
        /// Returns the 1-based number of the first job holding any copy of the part, or 0 when none
        /// does.
        /// </summary>
        public int FirstJobContainingPart(PartInPack part)
        {
            int jobNum = 0;
            for (int i = 0; i < this.PackList.Count; i++)
            {
                if (this.PackList[i].PartsIsInPack(part))
                {
                    jobNum = i + 1;
                    break;
                }
            }
            return jobNum;
        }

        /// <summary>
        /// Registers a part whose load finishes later. The counter goes up first so AllPartsLoaded
        /// is false at once, and handlers are attached so the PartLoaded notification and copy
        /// events reach this object.
        /// </summary>
        public PartInPack LoadPart(string filename)
        {
            Interlocked.Increment(ref numPartsBeingLoaded);
            RaisePropertyChanged(AllPartsLoadedPropertyName);

            PartInPack part = new PartInPack(filename, this.buildEnvelope, this.unitSystem);
            part.PropertyChanged += new PropertyChangedEventHandler(partInPack_PropertyChanged);
            this.Parts.Add(part);
            part.RequiresRepack += new RequiresRepackEventHandler(partInPack_RequiresRepack);
            part.AddCopy += new PartCopyEventHandler(partInPack_AddCopy);
            part.RemoveCopy += new PartCopyEventHandler(partInPack_RemoveCopy);
            return part;
        }

        /// <summary>
        /// jobNum is 1-based. Only the upper bound is checked here.
        /// </summary>
        public bool PartIsInJob(PartInPack part, int jobNum)
        {
            if (jobNum > this.PackList.Count)
            {
                throw new Exception("jobNum is out of range");
            }
            return this.PackList[jobNum - 1].PartsIsInPack(part);
        }

        /// <summary>
        /// Recomputes placement, then keeps the parallel lists in step with the job count.
        /// </summary>
        public void Repack()
        {
            // Need to tell the Pack objects about any piece movements. Keep jobs closely packed
            int numJobsNeeded;
            Packing.Repack(this.Parts, buildEnvelope.Width, buildEnvelope.Depth, buildEnvelope.GutterX,
                0.0d /* min gutter z gap */, out numJobsNeeded);
            // Packs are added before PlacePartsInCorrectPack, so every new JobNum has a slot. Each
            // new pack is announced through AddPack.
            while (this.PackViewList.Count < numJobsNeeded)
            {
                PackView3D view = new PackView3D();
                this.PackViewList.Add(view);
                Pack pack = new Pack();
                this.PackList.Add(pack);
                OnAddPack(new PackEventArgs(pack, view));
            }

            // -------------
            PlacePartsInCorrectPack();

            // drop unwanted jobs
            while (this.PackViewList.Count > numJobsNeeded)
            {
                // Trailing packs are dropped only after copies have been moved out of them. Each
                // removal raises RemovePack.
                this.PackList.RemoveAt(this.PackList.Count - 1);
                this.PackViewList.RemoveAt(this.PackViewList.Count - 1);
                OnRemovePack();
            }

            // Job names depend on the final pack count, so this runs last.
            RecalculateJobInfo();
        }

        /// <summary>
        /// Removes the part's copies from the geometry map, their packs and their views, detaches
        /// the handlers, then repacks. A part in error skips geometry removal and the repack but
        /// still raises RemovePart.
        /// </summary>
        public void UnloadPart(PartInPack partToUnload)
        {
            if (!partToUnload.PartError)
            {
                foreach (PartCopyInPack partCopy in partToUnload.PartCopies)
                {
                    PartCopyGeometry3D geometry = this.partCopyGeometries[partCopy];
                    this.partCopyGeometries.Remove(partCopy);
                    this.PackList[partCopy.JobNum - 1].PartCopies.Remove(partCopy);
                    this.PackViewList[partCopy.JobNum - 1].PackViewParts.Children.Remove(geometry.Geometry);
                }
            }

            partToUnload.AddCopy -= new PartCopyEventHandler(partInPack_AddCopy);
            partToUnload.RemoveCopy -= new PartCopyEventHandler(partInPack_RemoveCopy);
            partToUnload.RequiresRepack -= new RequiresRepackEventHandler(partInPack_RequiresRepack);

            this.Parts.Remove(partToUnload);
            if (!partToUnload.PartError)
            {
                Repack();
            }
            OnRemovePart(new PartEventArgs(partToUnload));
        }

        // -----------------------------------

        public event PackEventHandler AddPack;

        protected virtual void OnAddPack(PackEventArgs e)
        {
            if (this.AddPack != null)
            {
                this.AddPack(this, e);
            }
        }

        public event EventHandler RemovePack;

        protected virtual void OnRemovePack()
        {
            if (this.RemovePack != null)
            {
                // Raised with null event args.
                this.RemovePack(this, null);
            }
        }

        public event PartEventHandler AddPart;

        protected virtual void OnAddPart(PartEventArgs e)
        {
            if (this.AddPart != null)
            {
                this.AddPart(this, e);
            }
        }

        public event PartEventHandler RemovePart;

        protected virtual void OnRemovePart(PartEventArgs e)
        {
            if (this.RemovePart != null)
            {
                this.RemovePart(this, e);
            }
        }

        // -----------------------------------
        // ------ Helper methods -------------

        private Point3D CenterOfBuildEnvelope()
        {
            // Depth is negated to match the negative Z used for pack depth in the view.
            return new Point3D(
                this.buildEnvelope.Width / 2.0d,
                this.buildEnvelope.Height / 2.0d,
                -1.0d * this.buildEnvelope.Depth / 2.0d);
        }

        /// <summary>
        /// Concatenates the transformed STL points of every copy in the 1-based job into one array,
        /// in PartCopies order.
        /// </summary>
        private Point3D[] PackedPartsMesh(int jobNum)
        {
            Point3D[] packedPoints = new Point3D[0];
            foreach (PartCopyInPack pack in this.PackList[jobNum - 1].PartCopies)
            {
                PartCopyGeometry3D g = this.partCopyGeometries[pack];
                packedPoints = packedPoints.Concat(g.TransformedSTLPoints).ToArray();
            }
            return packedPoints;
        }

        private void PlacePartsInCorrectPack()
        {
            // With no geometry registered there is nothing to move.
            if (this.partCopyGeometries.Count > 0)
            {
                foreach (PartInPack part in this.Parts)
                {
                    if (part.PartLoaded)
                    {
                        foreach (PartCopyInPack pack in part.PartCopies)
                        {
                            PartCopyGeometry3D geometry = this.partCopyGeometries[pack];

                            // Only copies whose job changed are moved. A PreviousJobNum of -1
                            // means the copy has no pack to leave.
                            if (pack.PreviousJobNum != pack.JobNum)
                            {
                                if (pack.PreviousJobNum != -1)
                                {
                                    this.PackList[pack.PreviousJobNum - 1].PartCopies.Remove(pack);
                                    this.PackViewList[pack.PreviousJobNum - 1].PackViewParts.Children.Remove(geometry.Geometry);
                                }
                                this.PackList[pack.JobNum - 1].PartCopies.Add(pack);
                                this.PackViewList[pack.JobNum - 1].PackViewParts.Children.Add(geometry.Geometry);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped until a part has loaded. singlePartName is true when every part's name equals
        /// the first part's name.
        /// </summary>
        private void RecalculateJobInfo()
        {
            if (this.atLeastOnePartLoaded)
            {
                bool singlePartName = true;

                string firstName = this.Parts[0].Name;
                foreach (PartInPack partInPack in this.Parts)
                {
                    if (partInPack.Name != firstName)
                    {
                        singlePartName = false;
                        break;
                    }
                }

                // Packs run in order, so pack 1 sets the shared jobNameBase before later packs
                // read it.
                for (int i = 0; i < this.PackList.Count; i++)
                {
                    this.PackList[i].RecalcJobInfo(singlePartName, i + 1, this.PackList.Count, ref this.jobNameBase);
                }
            }
        }

        /// <summary>
        /// The geometry is registered before Repack, because placement looks it up by key.
        /// </summary>
        private void partInPack_AddCopy(object sender, PartCopyEventArgs e)
        {
            PartCopyGeometry3D pcg3d = new PartCopyGeometry3D(e.PartCopy, this.PackViewInfo.TransGroupRotateView);
            this.partCopyGeometries.Add(e.PartCopy, pcg3d);
            Repack();
        }

        private void partInPack_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On load, only the first copy gets geometry here. Later copies get theirs through
            // AddCopy.
            if (e.PropertyName == "PartLoaded")
            {
                PartInPack partInPack = sender as PartInPack;
                if (partInPack != null)
                {
                    // The part just got loaded, so this is a good time to create all the associated graphical info
                    // about the part's copies. Adding graphics to all copies is handled when partInPack.AddCopy
                    // event occurs.

                    PartCopyGeometry3D pcg3d = new PartCopyGeometry3D(partInPack.PartCopies[0], this.PackViewInfo.TransGroupRotateView);
                    this.partCopyGeometries.Add(partInPack.PartCopies[0], pcg3d);
                }

                // Set before Repack so RecalculateJobInfo runs for this first load.
                this.AtLeastOnePartLoaded = true;
                Interlocked.Decrement(ref numPartsBeingLoaded);
                RaisePropertyChanged(AllPartsLoadedPropertyName);

                // AddPart is raised after the repack, so listeners see the part already placed.
                Repack();

                if (partInPack != null)
                {
                    OnAddPart(new PartEventArgs(partInPack));
                }
            }
        }

        private void partInPack_RemoveCopy(object sender, PartCopyEventArgs e)
        {
            // Uses the copy's current JobNum to find the pack and view it sits in.
            PartCopyGeometry3D geometry = this.partCopyGeometries[e.PartCopy];
            this.partCopyGeometries.Remove(e.PartCopy);
            this.PackList[e.PartCopy.JobNum - 1].PartCopies.Remove(e.PartCopy);
            this.PackViewList[e.PartCopy.JobNum - 1].PackViewParts.Children.Remove(geometry.Geometry);
            Repack();
        }

        /// <summary>
        /// Any part's repack request leads to a full Repack.
        /// </summary>
        public void partInPack_RequiresRepack(object sender, EventArgs e)
        {
            Repack();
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
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
    }
}

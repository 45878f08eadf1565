/*
 * Groups the part copies that make up one build job and derives display information from them: a
 * name list, a per-name copy count, a job name and a job label. Owning code adds and removes
 * entries in PartCopies directly. RecalcJobInfo must then be called to rebuild the derived lists
 * and names. Each settable property raises PropertyChanged only when its value actually changes,
 * so bound views refresh only on real updates. CalcTotalBounds and PartsIsInPack read the current
 * copies without changing anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Telnedex.Parts.STLPacking
{
    // ***********************************************************
    // *** Genealogy of Part, Pack, PackedParts, and PartCopy ****
    // ***********************************************************
    //
    //      PartCopyInPack ----- Pack
    //           |                |
    //           |                |
    //          Part ----------- Packed
    //                            Parts

    public class Pack : INotifyPropertyChanged
    {
        /// <summary>
        /// Appended to the first part name when the job holds parts with differing names, so the
        /// job name shows that it is a mix.
        /// </summary>
        private const string PackedPartsJobNameSuffix = "_Pack";

        public Pack()
        {
            // Both lists start empty, so iteration and name lookups work before RecalcJobInfo
            // first runs. PartQuantityList stays null until then.
            this.PartCopies = new List<PartCopyInPack>();
            this.PartNameList = new List<string>();
        }

        /// <summary>
        /// Copies placed in this job. Owners change this list in place, so the derived name and
        /// quantity lists stay stale until RecalcJobInfo runs again.
        /// </summary>
        public List<PartCopyInPack> PartCopies { get; protected set; }

        // ------------------------------------

        private string jobName = "";
        private const string JobNamePropertyName = "JobName";

        public string JobName
        {
            get { return jobName; }
            protected set
            {
                // Skipping equal values avoids raising PropertyChanged when nothing changed.
                if (jobName == value)
                {
                    return;
                }
                jobName = value;
                RaisePropertyChanged(JobNamePropertyName);
            }
        }

        // ------------------------------------

        private int jobNumber;
        private const string JobNumberPropertyName = "JobNumber";

        public int JobNumber
        {
            get { return jobNumber; }
            protected set
            {
                if (jobNumber == value)
                {
                    return;
                }
                jobNumber = value;
                RaisePropertyChanged(JobNumberPropertyName);
            }
        }

        // ------------------------------------

        private int numberJobs = 0;
        private const string NumberJobsPropertyName = "NumberJobs";

        public int NumberJobs
        {
            get { return numberJobs; }
            protected set
            {
                if (numberJobs == value)
                {
                    return;
                }
                numberJobs = value;
                RaisePropertyChanged(NumberJobsPropertyName);
            }
        }

        // ------------------------------------

        private string jobNumberLabel;
        private const string JobNumberLabelPropertyName = "JobNumberLabel";

        public string JobNumberLabel
        {
            get { return jobNumberLabel; }
            protected set
            {
                if (jobNumberLabel == value)
                {
                    return;
                }
                jobNumberLabel = value;
                RaisePropertyChanged(JobNumberLabelPropertyName);
            }
        }

        // ---------------------------------------

        private List<string> partNameList;
        private const string PartNameListPropertyName = "PartNameList";

        public List<string> PartNameList
        {
            get { return partNameList; }
            protected set
            {
                // Lists are compared by reference. Assigning a new list always notifies, even with
                // identical contents, and editing the current list in place never notifies.
                if (partNameList == value) {return;}
                partNameList = value;
                RaisePropertyChanged(PartNameListPropertyName);
            }
        }

        // ---------------------------------------

        private List<int> partQuantityList;
        private const string PartQuantityListPropertyName = "PartQuantityList";

        public List<int> PartQuantityList
        {
            get { return partQuantityList; }
            protected set
            {
                if (partQuantityList == value) { return; }
                partQuantityList = value;
                RaisePropertyChanged(PartQuantityListPropertyName);
            }
        }

        /// <summary>
        /// Returns the combined extent of all copies with the axes remapped: output X comes from
        /// Bounds X, output Y from negated Bounds Z, and output Z from Bounds Y.
        /// </summary>
        public void CalcTotalBounds(out double minX, out double maxX, out double minY, out double maxY, out double minZ, out double maxZ)
        {
            // Starting values make the first copy win every comparison. With no copies, the mins
            // stay at Double.MaxValue and the maxes at Double.MinValue.
            minX = Double.MaxValue;
            maxX = Double.MinValue;
            minY = Double.MaxValue;
            maxY = Double.MinValue;
            minZ = Double.MaxValue;
            maxZ = Double.MinValue;
            foreach (PartCopyInPack pack in this.PartCopies)
            {
                minX = Math.Min(minX, pack.Bounds.X);
                maxX = Math.Max(maxX, pack.Bounds.X + pack.Bounds.SizeX);
                // Negating Z flips the range. For example, Z = -50 and SizeZ = 20 give minY = 30
                // and maxY = 50.
                minY = Math.Min(minY, -1.0 * (pack.Bounds.Z + pack.Bounds.SizeZ));
                maxY = Math.Max(maxY, -1.0 * pack.Bounds.Z);
                minZ = Math.Min(minZ, pack.Bounds.Y);
                maxZ = Math.Max(maxZ, pack.Bounds.Y + pack.Bounds.SizeY);
            }
        }

        /// <summary>
        /// Rebuilds the names and counts from PartCopies, then sets the job name and label. Any
        /// exception, such as an empty PartCopies making nameList[0] throw, is only traced, and the
        /// properties keep their old values.
        /// </summary>
        public void RecalcJobInfo(bool singlePartName, int packNum, int numPacks, ref string jobNameBase)
        {
            try
            {
                string numJobsStr = "";
                string packNumStr = "";

                var nameList = new List<string>();
                var quantityList = new List<int>();

                // Names keep the order of first appearance and counts line up by index. For
                // example, copies A, A, B give names [A, B] and counts [2, 1].
                foreach (PartCopyInPack partCopy in this.PartCopies)
                {
                    if (!nameList.Contains(partCopy.Part.Name))
                    {
                        nameList.Add(partCopy.Part.Name);
                        quantityList.Add(1);
                    }
                    else
                    {
                        int index = nameList.FindIndex((string s) => { return s == partCopy.Part.Name; });
                        quantityList[index]++;
                    }
                }

                this.PartNameList = nameList;
                this.PartQuantityList = quantityList;

                // jobNameBase is shared by reference across every pack. With one name, each pack
                // sets it to its own first name. Otherwise only pack 1 sets it to its first name
                // plus the suffix, and later packs reuse that value, so pack 1 must be processed
                // first.
                if (singlePartName)
                {
                    jobNameBase = nameList[0];
                }
                else if (packNum == 1)
                {
                    jobNameBase = nameList[0] + PackedPartsJobNameSuffix;
                }

                string partNameStr = jobNameBase;
                // With a single pack, the job name is just the base and the label stays empty.
                if (numPacks > 1)
                {
                    numJobsStr = String.Format(GlobalResources.Resources.Pack_MofN, packNum, numPacks);
                    packNumStr = String.Format(GlobalResources.Resources.Pack_JobMofN, packNum, numPacks);
                }

                this.JobName = String.Format("{0}{1}", partNameStr, numJobsStr);
                this.JobNumberLabel = packNumStr;

                this.JobNumber = packNum;
                this.NumberJobs = numPacks;
            }
            catch (Exception ex) { Trace.WriteLine(String.Format("*** PW: Pack.RecalcJobInfo. {0}", ex)); }
        }

        /// <summary>
        /// Compares Part by reference and stops at the first copy that matches.
        /// </summary>
        public bool PartsIsInPack(PartInPack part)
        {
            bool result = false;
            foreach (PartCopyInPack pack in this.PartCopies)
            {
                if (pack.Part == part)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        // ---------------------------------------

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

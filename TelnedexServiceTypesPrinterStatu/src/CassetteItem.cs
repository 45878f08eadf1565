/*
 * Holds the state of one printer cassette slot and raises PropertyChanged whenever a setter
 * actually changes a value, so bound views refresh only on real changes. The constructor fixes the
 * spool number and derives the material type from the spool's position and the printer's cassette
 * count. Callers can then fill in the descriptive fields and call ValidateStatus to reclassify
 * empty slots. ToString and ReportDiffs turn one item, or the gap between two items, into text,
 * and DeepCopy yields a field-by-field clone.
 */
using System;
using System.ComponentModel;
using System.Text;
using Telnedex.Units;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    public class CassetteItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Material type depends on both arguments: with 2 cassettes only spool 1 is ribbon, and
        /// with 4 cassettes spools 2 to 4 are ribbon. So (spool 1, count 2) gives Ribbon, (spool 1,
        /// count 4) gives Paper, and any other count, such as 3, always gives Paper.
        /// </summary>
        public CassetteItem(int spool, CassetteStatus status, int numCassettes)
        {
            // Assigning through the properties raises PropertyChanged, but at construction time
            // only the empty default handler is attached.
            Spool = spool;
            Status = status;

            if((numCassettes == 2 && spool == 1) || /* Single spool printer (2 total): spool 1 is ribbon */
                (numCassettes == 4 && spool > 1) ) /* Dual spool printer(4 total): spools 2-4 are ribbon */
            {
                MaterialType = MaterialTypes.Ribbon;
            }
            else
            {
                MaterialType = MaterialTypes.Paper;
            }
        }

        private const string SpoolPropertyName = "Spool";
        private int spool;
        public int Spool
        {
            get { return spool; }
            // The setter is protected, so outside code can read the spool but only this class or a
            // subclass can change it after construction.
            protected set
            {
                // Every setter in this class follows this guard, so assigning an equal value
                // raises no event.
                if(value != spool)
                {
                    spool = value;
                    OnPropertyChanged(SpoolPropertyName);
                }
            }
        }

        private const string MaterialTypePropertyName = "MaterialType";
        private MaterialTypes materialType;
        public MaterialTypes MaterialType
        {
            get { return materialType; }
            // Protected like Spool, because the material type is fixed from the spool layout in
            // the constructor.
            protected set
            {
                if(value != materialType)
                {
                    materialType = value;
                    OnPropertyChanged(MaterialTypePropertyName);
                }
            }
        }

        private const string StatusPropertyName = "Status";
        private CassetteStatus status;
        public CassetteStatus Status
        {
            get { return status; }
            set
            {
                if(value != status)
                {
                    status = value;
                    OnPropertyChanged(StatusPropertyName);
                }
            }
        }

        private const string NamePropertyName = "Name";
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if(value != name)
                {
                    name = value;
                    OnPropertyChanged(NamePropertyName);
                }
            }
        }

        private const string InitialMaterialPropertyName = "InitialMaterial";
        /// <summary>
        /// Null means no amount is known, and ToString and ReportDiffs print it separately from
        /// zero.
        /// </summary>
        private double? initialMaterial;
        public double? InitialMaterial
        {
            get { return initialMaterial; }
            set
            {
                if(value != initialMaterial)
                {
                    initialMaterial = value;
                    OnPropertyChanged(InitialMaterialPropertyName);
                }
            }
        }

        private const string RemainingMaterialPropertyName = "RemainingMaterial";
        private double? remainingMaterial;
        public double? RemainingMaterial
        {
            get { return remainingMaterial; }
            set
            {
                if(value != remainingMaterial)
                {
                    remainingMaterial = value;
                    OnPropertyChanged(RemainingMaterialPropertyName);
                }
            }
        }

        private const string ManufacDatePropertyName = "ManufacDate";
        private DateTime? manufacDate;
        public DateTime? ManufacDate
        {
            get { return manufacDate; }
            set
            {
                if(value != manufacDate)
                {
                    manufacDate = value;
                    OnPropertyChanged(ManufacDatePropertyName);
                }
            }
        }

        private const string ManufacLotPropertyName = "ManufacLot";
        private string manufacLot;
        public string ManufacLot
        {
            get { return manufacLot; }
            set
            {
                if(value != manufacLot)
                {
                    manufacLot = value;
                    OnPropertyChanged(ManufacLotPropertyName);
                }
            }
        }

        private const string SerialNumberPropertyName = "SerialNumber";
        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                if(value != serialNumber)
                {
                    serialNumber = value;
                    OnPropertyChanged(SerialNumberPropertyName);
                }
            }
        }

        private const string FirstUsageDatePropertyName = "FirstUsageDate";
        private DateTime? firstUsageDate;
        public DateTime? FirstUsageDate
        {
            get { return firstUsageDate; }
            set
            {
                if(value != firstUsageDate)
                {
                    firstUsageDate = value;
                    OnPropertyChanged(FirstUsageDatePropertyName);
                }
            }
        }

        //Special case for list view - records with no information and 'used' status are actually 'isNotPresent'...
        public void ValidateStatus()
        {
            if(status == CassetteStatus.isInLimbo ||
                status == CassetteStatus.isEjected ||
                status == CassetteStatus.isInZone2)
            {
                if(string.IsNullOrEmpty(name))
                {
                    // Setting through the property rather than the field makes sure listeners see
                    // the reclassification.
                    Status = CassetteStatus.isNotPresent;
                }
            }
        }

        public CassetteItem DeepCopy()
        {
            // MemberwiseClone copies every field as it stands, the PropertyChanged delegate
            // included, so the copy notifies the same subscribers that were attached to the source
            // when it was copied.
            return (CassetteItem)MemberwiseClone();
        }

        /// <summary>
        /// Starting with an empty handler means the event has a target even before anyone
        /// subscribes. Outside code can only add or remove handlers, and it cannot remove this
        /// anonymous one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { /*Nothing Done*/ };

        private void OnPropertyChanged(string prop)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public override string ToString()
        {
            // The text is laid out on three lines: identity (spool, status, name), then material
            // and manufacturing fields, then serial number and first-usage date.
            StringBuilder sb = new StringBuilder(string.Format("CassetteItem.  Spool=[{0}]", spool));
            sb.AppendFormat(", Status=[{0}]", status);
            sb.AppendFormat(", Name=[{0}]", name);
            sb.AppendLine();

            // Nullable fields print as "=null" without brackets, so a missing value looks
            // different from an empty one. A null string such as Name prints as "[]".
            if(initialMaterial.HasValue)
            {
                sb.AppendFormat("  InitialMaterial=[{0}]", initialMaterial.Value);
            }
            else
            {
                sb.Append("  InitialMaterial=null");
            }

            if(remainingMaterial.HasValue)
            {
                sb.AppendFormat(", RemainingMaterial=[{0}]", remainingMaterial.Value);
            }
            else
            {
                sb.Append(", RemainingMaterial=null");
            }

            if(manufacDate.HasValue)
            {
                sb.AppendFormat(", ManufacDate=[{0}]", manufacDate.Value);
            }
            else
            {
                sb.Append(", ManufacDate=null");
            }
            sb.AppendFormat(", ManufacLot=[{0}]", manufacLot);
            sb.AppendLine();

            sb.AppendFormat("  SerialNumber=[{0}]", serialNumber);

            if(firstUsageDate.HasValue)
            {
                sb.AppendFormat(", FirstUsageDate=[{0}]", firstUsageDate.Value);
            }
            else
            {
                sb.Append(", FirstUsageDate=null");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Reports differences between 2 cassettes.
        /// </summary>
        /// <returns>Will be null if no differences found</returns>
        public static string ReportDiffs(CassetteItem ci1, CassetteItem ci2)
        {
            // Each differing field adds "Field - first/second, " in order, first item before
            // second. For example, spools 1 and 2 give "Spool - 1/2, ", and the trailing comma and
            // space are kept.
            StringBuilder sb = new StringBuilder();
            if(ci1.spool != ci2.spool)
            {
                sb.AppendFormat("Spool - {0}/{1}, ", ci1.spool, ci2.spool);
            }

            if(ci1.materialType != ci2.materialType)
            {
                sb.AppendFormat("MaterialType - {0}/{1}, ", ci1.materialType, ci2.materialType);
            }

            if(ci1.status != ci2.status)
            {
                sb.AppendFormat("Status - {0}/{1}, ", ci1.status, ci2.status);
            }

            // String fields use the StringsDiff extension, while the other fields use the !=
            // operator.
            if (ci1.name.StringsDiff(ci2.name))
            {
                sb.AppendFormat("Name - {0}/{1}, ", ci1.name, ci2.name);
            }

            // Nullable values compare with lifted !=, so two nulls count as equal, while null
            // against 0 counts as a difference.
            if(ci1.initialMaterial != ci2.initialMaterial)
            {
                sb.AppendFormat("InitialMaterial - {0}/{1}, ", ci1.initialMaterial, ci2.initialMaterial);
            }

            if(ci1.remainingMaterial != ci2.remainingMaterial)
            {
                sb.AppendFormat("RemainingMaterial - {0}/{1}, ", ci1.remainingMaterial, ci2.remainingMaterial);
            }

            if(ci1.manufacDate != ci2.manufacDate)
            {
                // Dates are wrapped in brackets because their text can contain spaces and slashes,
                // and the brackets keep the two values apart.
                sb.AppendFormat("ManufacDate - [{0}]/[{1}], ", ci1.manufacDate, ci2.manufacDate);
            }

            if (ci1.manufacLot.StringsDiff(ci2.manufacLot))
            {
                sb.AppendFormat("ManufacLot - {0}/{1}, ", ci1.manufacLot, ci2.manufacLot);
            }

            if (ci1.serialNumber.StringsDiff(ci2.serialNumber))
            {
                sb.AppendFormat("SerialNumber - {0}/{1}, ", ci1.serialNumber, ci2.serialNumber);
            }

            if(ci1.firstUsageDate != ci2.firstUsageDate)
            {
                sb.AppendFormat("FirstUsageDate - [{0}]/[{1}], ", ci1.firstUsageDate, ci2.firstUsageDate);
            }

            // Returning null rather than an empty string lets callers test for "no differences"
            // with a null check.
            return sb.Length > 0 ? sb.ToString() : null;
        }
    }
}

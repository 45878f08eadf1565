/*
 * A read-only CSLA child describing one material record used by a job. It is loaded only from a
 * data reader row through GetJobMaterial and has getters but no setters or data access of its own.
 */
using System;
using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
    [Serializable]
    public class JobMaterial : BusinessBase<JobMaterial>
    {
        #region Properties
        // job is weakly typed. 
        private int jobID;
        public int JobID
        {
            get { return jobID; }
        }

        private string materialSerialNumber;
        public string MaterialSerialNumber
        {
            get { return materialSerialNumber; }
        }

        private DateTime materialManufacturedDate;
        public DateTime MaterialManufacturedDate
        {
            get { return materialManufacturedDate; }
        }

        private string materialLotNumber;
        public string MaterialLotNumber
        {
            get { return materialLotNumber; }
        }

        private DateTime materialTimeStamp;
        public DateTime MaterialTimeStamp
        {
            get { return materialTimeStamp; }
        }

        private string materialType;
        public string MaterialType
        {
            get { return materialType; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Marked as a child before loading and old afterward, so it counts as an existing, clean
        /// record. The column names differ from the property names: SerialNumber, ManufacturedDate,
        /// ManufacturedLot, MaterialTimestamp and MaterialTypeName. Null columns come back as
        /// SafeDataReader defaults.
        /// </summary>
        private JobMaterial(SafeDataReader dr)
        {
            MarkAsChild();
            jobID = dr.GetInt32("JobID");
            materialSerialNumber = dr.GetString("SerialNumber");
            materialManufacturedDate = dr.GetDateTime("ManufacturedDate");
            materialLotNumber = dr.GetString("ManufacturedLot");
            materialTimeStamp = dr.GetDateTime("MaterialTimestamp");
            materialType = dr.GetString("MaterialTypeName");
            MarkOld();
        }
        #endregion

        #region Factory Methods
        public static JobMaterial GetJobMaterial(SafeDataReader dr)
        {
            return new JobMaterial(dr);
        }
        #endregion
    }
}

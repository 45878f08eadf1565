/*
 * Serializable record for one calendar rule, which is either a weekday or a date range. When
 * IsDayOfWeek is true, Day is used; otherwise the rule covers StartDate to EndDate. IsNonWorking
 * marks the whole day or range as off, and WorkingTimes lists the working intervals. WorkingHours
 * builds and reads these records.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Xml.Schema;
using ILOG.Views.Gantt;

namespace OBDAVIA.Library
{
    [Serializable]
    public class WorkHours
    {
        private bool isDayOfWeek;
        private DayOfWeek day;
        private DateTime startDate;
        private DateTime endDate;
        private bool isNonWorking;
        private List<WorkTimes> workTimes = new List<WorkTimes>();
        
        /// <summary>
        /// The public parameterless constructor and read-write properties let XmlSerializer rebuild
        /// the record.
        /// </summary>
        public WorkHours()
        { 
        }

        public bool IsDayOfWeek
        {
            get { return this.isDayOfWeek; }
            set { this.isDayOfWeek = value; }
        }

        public DayOfWeek Day
        {
            get { return this.day; }
            set { this.day = value; }
        }

        public DateTime StartDate
        {
            get { return this.startDate; }
            set { this.startDate = value; }
        }

        public DateTime EndDate
        {
            get { return this.endDate; }
            set { this.endDate = value; }
        }

        public bool IsNonWorking
        {
            get { return this.isNonWorking; }
            set { this.isNonWorking = value; }
        }

        public List<WorkTimes> WorkingTimes
        {
            get { return this.workTimes; }
            set { this.workTimes = value; }
        }
    }
}

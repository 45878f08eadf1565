/*
 * Holds one working interval as two TimeSpan values and exposes them to XML as the Start and End
 * strings, while StartTime and EndTime give typed access to the same values.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Xml.Schema;
using ILOG.Views.Gantt;

namespace OBDAVIA.Library
{
    [Serializable]
    public class WorkTimes
    {
        [XmlIgnore]
        private TimeSpan startTime;

        [XmlIgnore]
        private TimeSpan endTime;

        public WorkTimes()
        { 
        }

        public WorkTimes(TimeSpan startTime, TimeSpan endTime)
        {
            this.startTime = startTime;
            this.endTime = endTime;
        }

        [XmlElement("Start", DataType = "duration")]
        public string Start
        {
            // TimeSpan text round-trips through Parse, so 8 hours 30 minutes is written as
            // 08:30:00 and read back as the same value. A malformed string makes Parse throw.
            get { return this.startTime.ToString(); }
            set { this.startTime = TimeSpan.Parse(value); }
        }

        [XmlElement("End", DataType = "duration")]
        public string End
        {
            get { return this.endTime.ToString(); }
            set { this.endTime = TimeSpan.Parse(value); }
        }

        [XmlIgnore]
        public TimeSpan StartTime
        {
            get { return this.startTime; }
            set { this.startTime = value; }
        }

        [XmlIgnore]
        public TimeSpan EndTime
        {
            get { return this.endTime; }
            set { this.endTime = value; }
        }
    }
}

/*
 * Converts an ILOG Gantt WorkCalendar to a serializable list of WorkHours and back. The
 * constructor records one entry per weekday, followed by one entry per working period.
 * GetWorkCalendar builds a new calendar by replaying the entries in list order. Weekday entries
 * set weekday rules and the other entries set date-range rules.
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
    public class WorkingHours
    {
        private List<WorkHours> workingHours = new List<WorkHours>();

        public WorkingHours() { }
        
        public WorkingHours(WorkCalendar workCalendar)
        {
            // DayOfWeek has seven values, so in a constructor-built object the first seven entries
            // are the weekdays, Sunday through Saturday.
            foreach (DayOfWeek d in Enum.GetValues(typeof(DayOfWeek)))
            {
                WorkHours wh = new WorkHours();
                wh.IsDayOfWeek = true;
                wh.Day = d;

                // get the set of working times for this day
                WorkingTime[] workingTimes = workCalendar.GetWorkingTimes(d);

                // if we have no working times, it means the day is non-working
                wh.IsNonWorking = (workingTimes.Length == 0);

                // A free Saturday, for example, gives IsNonWorking true and an empty interval
                // list.
                foreach (WorkingTime wt in workingTimes)
                {
                    wh.WorkingTimes.Add(new WorkTimes(wt.StartTime, wt.EndTime));
                }

                this.workingHours.Add(wh);
            }

            WorkingPeriod[] workingPeriods = workCalendar.GetPeriods();
            foreach (WorkingPeriod wp in workingPeriods)
            {
                WorkHours wh = new WorkHours();

                wh.IsDayOfWeek = false;
                wh.StartDate = wp.StartDate;
                wh.EndDate = wp.EndDate;
                // Period entries keep their dates and take their non-working flag from the
                // period's IsWorking value, and the period's intervals are copied as they are.
                wh.IsNonWorking = !wp.IsWorking;

                foreach (WorkingTime wt in wp.GetWorkingTimes())
                {
                    wh.WorkingTimes.Add(new WorkTimes(wt.StartTime, wt.EndTime));
                }

                this.workingHours.Add(wh);
            }
        }

        public List<WorkHours> WorkHours
        {
            get { return this.workingHours; }
            set { this.workingHours = value; }
        }

        public WorkCalendar GetWorkCalendar()
        {
            // A fresh calendar is built on each call, so edits to it do not change this object.
            WorkCalendar workCalendar = new WorkCalendar("WorkCalendar", null); 

            foreach (WorkHours wh in this.workingHours)
            {
                if (wh.IsDayOfWeek)
                {
                    // A non-working entry ignores any intervals it lists; only the flag is
                    // applied.
                    if (wh.IsNonWorking)
                    {
                        workCalendar.SetNonWorking(wh.Day);
                    }
                    else
                    {
                        List<WorkingTime> workingTimes = new List<WorkingTime>();
                        foreach (WorkTimes wt in wh.WorkingTimes)
                        {
                            workingTimes.Add(new WorkingTime(wt.StartTime, wt.EndTime));
                        }
                        workCalendar.SetWorkingTimes(wh.Day, workingTimes.ToArray());
                    }

                }
                else
                {
                    // Date-range entries are applied after the weekday entries whenever the list
                    // keeps the constructor's order.
                    if (wh.IsNonWorking)
                    {
                        workCalendar.SetNonWorking(wh.StartDate, wh.EndDate);
                    }
                    else
                    {
                        List<WorkingTime> workingTimes = new List<WorkingTime>();
                        foreach (WorkTimes wt in wh.WorkingTimes)
                        {
                            workingTimes.Add(new WorkingTime(wt.StartTime, wt.EndTime));
                        }
                        workCalendar.SetWorkingTimes(wh.StartDate, wh.EndDate, workingTimes.ToArray());
                    }

                }

            }

            return workCalendar;
        }
    }

}

using System;
using System.Collections.Generic;

using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;

using OBDAVIA.UI.ILog;
using System.Diagnostics;
using System.Configuration;

using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Controls
{
  public class ILogUtils
  {
    /// <summary>
    /// Sort ILOG Activities by start time
    /// </summary>
    class StartTimeComparer : IComparer<IActivity>
    {
      /// <summary>
      /// IComparer interface for sorting ILOG Activities
      /// </summary>
      /// <param name="a1">first activity</param>
      /// <param name="a2">second activity</param>
      /// <returns></returns>
      public int Compare(IActivity a1, IActivity a2)
      {
        // Ascending start time, so callers meet the earliest conflict first.
        return a1.StartTime.CompareTo(a2.StartTime);
      }
    }

    /// <summary>
    /// Get all activities that use the same resources as a given activity.
    /// </summary>
    /// <param name="activity">given activity</param>
    /// <returns>list of all activities that use the same resources as the given activity</returns>
    public static List<IActivity> GetRelatedActivities(IActivity activity)
    {
      List<IActivity> relatedActivities = new List<IActivity>();
      foreach(IReservation reservation in activity.Reservations)
      {
        IResource resource = reservation.Resource;
        if(resource != null)
        {
          foreach(IReservation res in resource.Reservations)
          {
            // Only job activities count. The activity's own reservation is skipped.
            if((res.Activity is JobActivity) && (res != reservation))
              relatedActivities.Add(res.Activity);
        
          }
        }
      }
      relatedActivities.Sort(new StartTimeComparer());
      return relatedActivities;
    }

    /// <summary>
    /// Get all other job activities that use a specific resource
    /// </summary>
    /// <param name="activity">given activity</param>
    /// <param name="resource">give resource</param>
    /// <returns>list of all job activities other than the given activity using the given resource</returns>
    public static List<IActivity> GetRelatedActivities(IActivity activity, IResource resource)
    {
      List<IActivity> relatedActivities = new List<IActivity>();
      foreach(IReservation res in resource.Reservations)
      {
        if((res.Activity is JobActivity) && (res.Activity != activity))
          relatedActivities.Add(res.Activity);
      }
      relatedActivities.Sort(new StartTimeComparer());
      return relatedActivities;
    }

    /// <summary>
    /// Verify the validity of the interval being modified based on newInterval and oldInterval. Make sure no activity overlaps
    /// with the resulting interval.
    /// </summary>
    /// <param name="activity">enclosing activity of the interval being modified</param>
    /// <param name="relatedActivities">list of all activities sharing resources with the modified activity</param>
    /// <param name="oldInterval">the old (current) interval of the object being modified</param>
    /// <param name="newInterval">the new interval suggested by ILOG DataInteractor</param>
    /// <param name="direction">1 if the interval is being moved right in time, 0 if not</param>
    /// <param name="alwaysAfter">true if the new interval should always be scheduled after all activities if overlap</param>
    /// <param name="attemptToInsert">true if the algorithm should try to insert a job between conflicting (same resource) jobs</param>
    /// <returns></returns>
    public static DateTimeInterval CheckIntervalValidity(IActivity activity, List<IActivity> relatedActivities, DateTimeInterval oldInterval, DateTimeInterval newInterval, int direction, bool alwaysAfter, bool attemptToInsert)
    {
      try
      {
        foreach(IActivity act in relatedActivities)
        {
          DateTimeInterval actInterval = act.TimeInterval;
          if(newInterval.Overlaps(actInterval))
          {
          
            // Intervals that only touch at an edge are not a conflict unless insertion is on.
            if(((newInterval.End != actInterval.Start) && (newInterval.Start != actInterval.End)) || attemptToInsert) 
            {
              DateTimeInterval interval;
              // An unchanged duration means a move and the whole interval is shifted. Otherwise an
              // edge was dragged and is clipped.
              if(oldInterval.Duration == newInterval.Duration)
              {
                // For example, a move to 10:00–11:00 against a job at 10:30–12:00 becomes
                // 12:00–13:00.
                if(alwaysAfter)
                  interval = new DateTimeInterval(actInterval.End, newInterval.Duration);
                else
                {
                  // Moving right places the job just before the conflict, otherwise just after it.
                  interval = ((direction == 1) || (oldInterval.Start < newInterval.Start)) ? new DateTimeInterval(actInterval.Start - newInterval.Duration, newInterval.Duration) : new DateTimeInterval(actInterval.End, newInterval.Duration);
                  // Pins an unknown direction to the way this first shift went, so later shifts
                  // keep that direction.
                  if (direction == 0)
                    direction = interval.Start < newInterval.Start ? -1 : 1;
                }
              }
              else
                interval = oldInterval.Start != newInterval.Start ? new DateTimeInterval(actInterval.End, newInterval.End) : new DateTimeInterval(newInterval.Start, actInterval.Start);
            
              // With insertion, the first adjustment is accepted without checking the other jobs.
              if(attemptToInsert)
              {
                newInterval = interval;
                break;
              }
              else
              {
                // Recheck the shifted interval against every job, since it may now overlap
                // another. The break stops the outer loop because the recursion covers the whole
                // list.
                newInterval = CheckIntervalValidity(activity, relatedActivities, oldInterval, interval, direction, alwaysAfter, false);
                break;
              }
            }
          }
        }
      }
      catch(Exception e1)
			{
        // If an exception occurs, it is published and the interval reached so far is returned.
        ExceptionManager.Publish(e1);
			}
      return newInterval;
    }

    
    /// <summary>
    /// Get all other job activities on the given resource, and return resulting interval
    /// </summary>
    /// <param name="activity">enclosing activity of the interval being modified</param>
    /// <param name="resource">resource being used by the interval</param>
    /// <param name="oldInterval">the old (current) interval of the object being modified</param>
    /// <param name="newInterval">the new interval suggested by ILOG DataInteractor</param>
    /// <returns></returns>
    public static DateTimeInterval CheckIntervalValidity(IActivity activity, IResource resource, DateTimeInterval oldInterval, DateTimeInterval newInterval)
    {
      
      // Insertion is on only when the setting is exactly "on". A missing key leaves it off.
      bool attemptToInsert =  System.Configuration.ConfigurationManager.AppSettings["AttemptJobInsert"] == "on"; 
      List<IActivity> relatedActivities = GetRelatedActivities(activity, resource);
      // Direction 0 lets the first shift decide it. alwaysAfter pushes a moved job past each
      // conflict.
      return CheckIntervalValidity(activity, relatedActivities, oldInterval, newInterval, 0, true, attemptToInsert);
    }

    /// <summary>
    /// Get all activities sharing resources with the given activity, and return resulting interval
    /// </summary>
    /// <param name="activity">enclosing activity of the interval being modified</param>
    /// <param name="oldInterval">the old (current) interval of the object being modified</param>
    /// <param name="newInterval">the new interval suggested by ILOG DataInteractor</param>
    /// <returns></returns>
    public static DateTimeInterval CheckIntervalValidity(IActivity activity, DateTimeInterval oldInterval, DateTimeInterval newInterval)
    {
      List<IActivity> relatedActivities = GetRelatedActivities(activity);      
      return CheckIntervalValidity(activity, relatedActivities, oldInterval, newInterval, 0, true, false);
    }
  }
}

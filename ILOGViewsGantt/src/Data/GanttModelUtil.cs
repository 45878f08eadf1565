using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;

using ILOG.Views.Internal.Collections;
using System.Runtime.InteropServices;

namespace ILOG.Views.Gantt.Data {

  /// <summary>
  /// ILOG GanttModelUtil
  /// provides basic utilities for model update and navigation.
  /// </summary>
#if !RC_CONTROL
  [Guid("9f1bc4c3-d7d6-4a4f-8609-3f1ef0a79dbf")]
#else
  [Guid("959b2e94-a3db-4275-964c-6fec039885ec")]
#endif
  public sealed class GanttModelUtil {
    private GanttModelUtil() {
    }

    internal static DateTimeInterval ComputeActivityCollectionInterval(IActivityCollection activities) {
      // no activity ?
      if(activities.Count == 0) {
        return DateTimeInterval.Empty;
      }

      DateTime start = DateTime.MaxValue;
      DateTime end = DateTime.MinValue;
        
      foreach(IActivity activity in activities) {
        // union with children
        DateTimeInterval interval = activity.TimeInterval;
        if(!activity.IsSummary && activity.ChildActivities.Count != 0) {
          DateTimeInterval intervalChild = ComputeActivityCollectionInterval(activity.ChildActivities);
          interval.Union(intervalChild);
        }

        if(interval.Start < start) {
          start = interval.Start;
        }
        if(interval.End > end) {
          end = interval.End;
        }
      }
      
      return new DateTimeInterval(start, end);
    }

    internal static DateTimeInterval MergeActivityIntervals(IActivity[] activities) {
      bool first = true;
      DateTimeInterval interval = DateTimeInterval.Empty;
      foreach(IActivity activity in activities) {
        if(first) {
          first = false;
          interval = activity.TimeInterval;
        } else {
          interval.Union(activity.TimeInterval);
        }
      }
      return interval;
    }

    internal static DateTimeInterval MergeReservationIntervals(ICollection reservations) {
      DateTimeInterval interval = DateTimeInterval.Empty;
      bool first = true;
      foreach(IReservation r in reservations) {
        if(r.Resource != null) {
          if(first) {
            interval = r.Activity.TimeInterval;
            first = false;
          } else {
            interval.Union(r.Activity.TimeInterval);
          }
        }
      }
      return interval;
    }

    internal static DateTimeInterval MergeResourceIntervals(IResource resource) {
      DateTimeInterval interval = DateTimeInterval.Empty;
      bool first = true;
      foreach(IReservation reservation in resource.Reservations) {
        if(reservation.Resource == resource) {
          if(first) {
            interval = reservation.Activity.TimeInterval;
            first = false;
          } else {
            interval.Union(reservation.Activity.TimeInterval);
          }
        }
      }
      return interval;
    }

    internal static IReservation[] GetReservations(IReservation[] reservations, IResource resource) {
      ArrayList list = new ArrayList();
      foreach(IReservation r in reservations) {
        if(r.Resource == resource) {
          list.Add(r);
        }
      }
      IReservation[] rs = new IReservation[list.Count];
      list.CopyTo(rs);
      return rs;
    }

    internal static IConstraint[] GetViolatedConstraints(IActivity activity, bool from) {
      ICollection constraints = from ? activity.FromConstraints : activity.ToConstraints;
      ArrayList violated = new ArrayList();

      foreach(IConstraint constraint in constraints) {
        switch (constraint.Type) {
          // Handle (const type == EndToStart)
        case ConstraintType.EndToStart:
          if (constraint is SchedulingConstraint) {
            SchedulingConstraint sc = (SchedulingConstraint) constraint;
            if (constraint.ToActivity.StartTime < sc.AddLag(constraint.FromActivity.EndTime)) {
              violated.Add(constraint);
            }
          }
          else if (constraint.ToActivity.StartTime < constraint.FromActivity.EndTime) {
            violated.Add(constraint);
          }
          break;
          // Handle (const type == StartToStart)
        case ConstraintType.StartToStart:
          if (constraint is SchedulingConstraint) {
            SchedulingConstraint sc = (SchedulingConstraint) constraint;
            if (constraint.ToActivity.StartTime < sc.AddLag(constraint.FromActivity.StartTime)) {
              violated.Add(constraint);
            }
          }
          else if (constraint.ToActivity.StartTime < constraint.FromActivity.StartTime) {
            violated.Add(constraint);
          }
          break;
          // Handle (const type == EndToEnd)
        case ConstraintType.EndToEnd:
          if (constraint is SchedulingConstraint) {
            SchedulingConstraint sc = (SchedulingConstraint) constraint;
            if (constraint.ToActivity.EndTime < sc.AddLag(constraint.FromActivity.EndTime)) {
              violated.Add(constraint);
            }
          }
          else if (constraint.ToActivity.EndTime < constraint.FromActivity.EndTime) {
            violated.Add(constraint);
          }
          break;
          // Handle (const type == StartToEnd)
        case ConstraintType.StartToEnd:
          if (constraint is SchedulingConstraint) {
            SchedulingConstraint sc = (SchedulingConstraint) constraint;
            if (constraint.ToActivity.EndTime < sc.AddLag(constraint.FromActivity.StartTime)) {
              violated.Add(constraint);
            }
          }
          else if (constraint.ToActivity.EndTime < constraint.FromActivity.StartTime) {
            violated.Add(constraint);
          }
          break;
        }
      }

      IConstraint[] violatedArray = (IConstraint[])violated.ToArray(typeof(IConstraint));

      return violatedArray;
    }

    /// <summary>
    /// Returns the constraints whose times are violated by the given activity with its 
    /// current time interval.
    /// </summary>
    /// <param name="activity">The activity violating some constraints.</param>
    /// <returns>The array of violated constraints.</returns>
    [Category("Function"), Description("Returns the constraints whose times are violated by the given activity with its current time interval.")]
    [FunctionDescriptionParameter("activity.phrase", "The activity violating some constraints.")]
    [FunctionDescriptionReturn("The array of violated constraints.")]
    public static IConstraint[] GetViolatedConstraints(IActivity activity) {
      IConstraint[] fromConstraints = GetViolatedConstraints(activity, true);
      IConstraint[] toConstraints = GetViolatedConstraints(activity, false);
      IConstraint[] violatedArray = new IConstraint[fromConstraints.Length + toConstraints.Length];
      fromConstraints.CopyTo(violatedArray, 0);
      toConstraints.CopyTo(violatedArray, fromConstraints.Length);      
      return violatedArray;
    }

    private static void AddConstraint(IActivity activity, HashSet activities, HashSet from, HashSet to) {
      Debug.Assert(activity != null);
      if (activities.Contains(activity)) 
        return;
      activities.Add(activity);
      foreach (IConstraint constraint in activity.FromConstraints) 
        from.Add(constraint);
      foreach (IConstraint constraint in activity.ToConstraints) 
        to.Add(constraint);
      foreach (IActivity child in activity.ChildActivities) 
        AddConstraint(child, activities, from, to);
    }

    internal static IConstraint[] GetConstraints(IActivity[] activities) {
      HashSet fromc = new HashSet();
      HashSet toc = new HashSet();
      HashSet activities2 = new HashSet();
      foreach (IActivity activity in activities) 
        AddConstraint(activity, activities2, fromc, toc);
      ArrayList both = new ArrayList();
      foreach (IConstraint constraint in fromc) {
        if (toc.Contains(constraint)) 
          both.Add(constraint);
      }
      IConstraint[] constraints = (IConstraint[]) both.ToArray(typeof(IConstraint));
      return constraints;
    }

    /// <summary>
    /// Returns whether the given resource node is an ancestor of the given resource.
    /// </summary>
    /// <param name="parent">The ancestor.</param>
    /// <param name="node">The resource.</param>
    /// <returns><code>true</code> if the resource is an ancestor or the ancestor itself.</returns>
    [Category("Function"), Description("Returns whether the given resource node is an ancestor of the given resource.")]
    [FunctionDescriptionParameter("parent", "The ancestor.")]
    [FunctionDescriptionParameter("node", "The resource.")]
    [FunctionDescriptionReturn("True if the resource is an ancestor or the ancestor itself.")]
    public static bool IsAnAncestorResource(IResource parent, IResource node) {
      if (parent == null || node == null)
        return false;
      for (node = node.Parent; node != null; node = node.Parent) {
        if (parent == node)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns whether the given activity is an ancestor of the given activity.
    /// </summary>
    /// <param name="parent">The ancestor.</param>
    /// <param name="node">The activity.</param>
    /// <returns><code>true</code> if the activity is an ancestor or the ancestor itself.</returns>
    [Category("Function"), Description("Returns whether the given activity is an ancestor of the given activity.")]
    [FunctionDescriptionParameter("parent", "The ancestor.")]
    [FunctionDescriptionParameter("node", "The activity.")]
    [FunctionDescriptionReturn("True if the activity is an ancestor or the ancestor itself.")]
    public static bool IsAnAncestorActivity(IActivity parent, IActivity node) {
      if (parent == null || node == null)
        return false;
      for (node = node.Parent; node != null; node = node.Parent) {
        if (parent == node)
          return true;
      }
      return false;
    }

    private static void RemoveResources(IResource[] resources) {
      foreach(IResource resource in resources) {
        if (resource.IsInModel) {
          IResourceCollection siblings = (resource.Parent == null) ? resource.GanttModel.Resources : resource.Parent.ChildResources;
          siblings.Remove(resource);
        }
      }      
    }

    private static Hashtable BreakSelectedResources(IResource[] resources) {
      Hashtable collections = new Hashtable();
      IResource ancestor = null;
      foreach(IResource node in resources) {
        if (node.IsInModel && (ancestor == null || !IsAnAncestorResource(ancestor, node))) {
          IResource parent = node.Parent;
          IResourceCollection siblings = (parent == null) ? node.GanttModel.Resources : parent.ChildResources;
          ArrayList selection = collections[siblings] as ArrayList;
          if (selection == null) {
            selection = new ArrayList();
            collections[siblings] = selection;
          }
          selection.Add(node);
          ancestor = node;
        }
      }
      return collections;
    }

    internal static void RemoveResources(IResource[] resources, bool isASelection, bool sorted) {
      if(resources.Length == 0) {
        return;
      }
      if(!isASelection || resources.Length == 1) {
        RemoveResources(resources);
        return;
      }
      System.Collections.Hashtable collections = BreakSelectedResources(resources);
      foreach (DictionaryEntry entry in collections) {
        ArrayList selection = entry.Value as ArrayList;
        IResourceCollection siblings = entry.Key as IResourceCollection;
        if (!sorted)
          selection.Sort(new CollectionIndexComparer(siblings));
        int start = -1;
        int end = -1;
        bool first = true;
        foreach (IResource resource in selection) {
          if (!first) {
            if (end + 1 < siblings.Count && siblings[end + 1] == resource) {
              ++end;
            } else {
              siblings.RemoveRange(start, end - start + 1);
              first = true;
            }
          }
          if (first) {
            first = false;
            end = start = siblings.IndexOf(resource);
            if (start == -1) 
              throw new InvalidOperationException("Unable to locate a child !");
          }
        }
        if (!first) 
          siblings.RemoveRange(start, end - start + 1);
      }
    }

    private static void RemoveActivities(IActivity[] activities) {
      foreach(IActivity activity in activities) {
        if (activity.IsInModel) {
          IActivityCollection siblings = (activity.Parent == null) ? activity.GanttModel.Activities : activity.Parent.ChildActivities;
          siblings.Remove(activity);
        }
      }      
    }

    private static Hashtable BreakSelectedActivities(IActivity[] activities) {
      Hashtable collections = new Hashtable();
      IActivity ancestor = null;
      foreach(IActivity node in activities) {
        if (node.IsInModel && (ancestor == null || !IsAnAncestorActivity(ancestor, node))) {
          IActivity parent = node.Parent;
          IActivityCollection siblings = (parent == null) ? node.GanttModel.Activities : parent.ChildActivities;
          ArrayList selection = collections[siblings] as ArrayList;
          if (selection == null) {
            selection = new ArrayList();
            collections[siblings] = selection;
          }
          selection.Add(node);
          ancestor = node;
        }
      }
      return collections;
    }

    internal static void RemoveActivities(IActivity[] activities, bool isASelection, bool sorted) {
      if(activities.Length == 0) {
        return;
      }
      if(!isASelection || activities.Length == 1) {
        RemoveActivities(activities);
        return;
      }
      Hashtable collections = BreakSelectedActivities(activities);
      foreach (DictionaryEntry entry in collections) {
        ArrayList selection = entry.Value as ArrayList;
        IActivityCollection siblings = entry.Key as IActivityCollection;
        if (!sorted)
          selection.Sort(new CollectionIndexComparer(siblings));
        int start = -1;
        int end = -1;
        bool first = true;
        foreach (IActivity resource in selection) {
          if (!first) {
            if (end + 1 < siblings.Count && siblings[end + 1] == resource) {
              ++end;
            } else {
              siblings.RemoveRange(start, end - start + 1);
              first = true;
            }
          }
          if (first) {
            first = false;
            end = start = siblings.IndexOf(resource);
            if (start == -1) 
              throw new InvalidOperationException("Unable to locate a child !");
          }
        }
        if (!first) 
          siblings.RemoveRange(start, end - start + 1);
      }
    }

    private class CollectionIndexComparer : IComparer {
      internal CollectionIndexComparer(ICollection collection) {
        this.collection = collection;
        int index = 0;
        foreach (object item in collection) 
          this.indexes[item] = index++;
      }

      public int Compare(object o1, object o2) {
        int index1 = (int) this.indexes[o1];
        int index2 = (int) this.indexes[o2];
        return index1.CompareTo(index2);
      }

      private ICollection collection;
      private Hashtable indexes = new Hashtable();
    }

    private class PropertyDescriptorComparer : IComparer {
      internal PropertyDescriptorComparer(PropertyDescriptor pd, bool ascending) {
        this.pd = pd;
        this.ascending = ascending;
      }

      public int Compare(object x, object y) {
        object val1 = pd.GetValue(x);
        object val2 = pd.GetValue(y);
        if (val1 == null || val2 == null) {
          int n = (val1 == null ? 0 : 1) - (val2 == null ? 0 : 1);
          return ascending ? n : -n;
        }
        if (val1 is IComparable && val2.GetType() == val1.GetType()) {
          int c = ((IComparable) val1).CompareTo(val2);
          return ascending ? c : -c;
        }
        throw new InvalidCastException("Cannot compare objects of different types !");
      }

      private PropertyDescriptor pd;
      private bool ascending;
    }

    /// <summary>
    /// Sorts the given resources collection based on a string property (which must be a valid
    /// <code>IComparable</code> property. The sort is recursive based on the depth argument.
    /// </summary>
    /// <param name="resources">The collection to sort.</param>
    /// <param name="comparer">The property to compare with.</param>
    /// <param name="depth">The depth of the recursion (<code>0</code> = no recursion, <code>1</code> = recursion on children, ...,
    /// <code>negative</code> = recursion on all children)</param>
    [Category("Function"), Description("Sorts the given resources collection based on a string property (which must be a valid IComparable property. The sort is recursive based on the depth argument.")]
    [FunctionDescriptionParameter("resources", "The collection to sort.")]
    [FunctionDescriptionParameter("comparer", "The property to compare with.")]
    [FunctionDescriptionParameter("depth", "The depth of the recursion (0 = no recursion, 1 = recursion on children, ..., negative = recursion on all children).")]
    public static void SortResources(IResourceCollection resources, IComparer comparer, int depth) {
      if (resources.Count == 0) {
        return;
      }
      IGanttModel model = resources.GanttModel;
      IResource[] rs = new IResource[resources.Count];
      resources.CopyTo(rs, 0);
      Array.Sort(rs, comparer);
      int i = 0;
      foreach(IResource r in rs) {
        if (r != resources[i])
          model.MoveResource(r, r.Parent, i);
        ++i;
      }
      if (depth != 0) {
        foreach(IResource r in rs)
          SortResources(r.ChildResources, comparer, depth < 0 ? depth : (depth - 1));
      }
    }

    /// <summary>
    /// Sorts the given resources collection based on a string property (which must be a valid
    /// <code>IComparable</code> property. Whether the collection will be in ascending order
    /// (<code>A-Z</code>) or descending order (<code>Z-A</code>) depends on the value of the <code>ascending</code> flag.
    /// The sort is recursive based on the depth argument.
    /// </summary>
    /// <param name="resources">The collection to sort.</param>
    /// <param name="mappingName">The name of the property to compare with.</param>
    /// <param name="ascending">Whether the order is <code>A-Z</code> (<code>true</code>) or
    /// <code>Z-A</code> (<code>false</code>)</param>
    /// <param name="depth">The depth of the recursion (<code>0</code> = no recursion, <code>1</code> = recursion on children, ...,
    /// <code>negative</code> = recursion on all children)</param>
    [Category("Function"), Description("Sorts the given resources collection based on a string property (which must be a valid IComparable property. Whether the collection will be in ascending order (A-Z) or descending order (Z-A) depends on the value of the ascending flag. The sort is recursive based on the depth argument.")]
    [FunctionDescriptionParameter("resources", "The collection to sort.")]
    [FunctionDescriptionParameter("mappingName", "The name of the property to compare with.")]
    [FunctionDescriptionParameter("ascending", "Whether the order is A-Z (true) or Z-A (false).")]
    [FunctionDescriptionParameter("depth", "The depth of the recursion (0 = no recursion, 1 = recursion on children, ..., negative = recursion on all children).")]
    public static void SortResources(IResourceCollection resources, string mappingName, bool ascending, int depth) {
      if (resources.Count == 0) {
        return;
      }
      PropertyDescriptorCollection pds = GanttDescriptor.GetBrowsableProperties(resources[0]);
      PropertyDescriptor pd = pds[mappingName];
      if (pd != null && typeof(IComparable).IsAssignableFrom(pd.PropertyType)) {
        IComparer comparer = new PropertyDescriptorComparer(pd, ascending);
        SortResources(resources, comparer, depth);
      } else {
        throw new ArgumentException("Cannot sort on " + mappingName + " ! ", "mappingName");
      }
    }

    /// <summary>
    /// Sorts the given activities collection based on a string property (which must be a valid
    /// <code>IComparable</code> property. The sort is recursive based on the depth argument.
    /// </summary>
    /// <param name="activities">The collection to sort.</param>
    /// <param name="comparer">The property to compare with.</param>
    /// <param name="depth">The depth of the recursion (<code>0</code> = no recursion, <code>1</code> = recursion on children, ...,
    /// <code>negative</code> = recursion on all children)</param>
    [Category("Function"), Description("Sorts the given activities collection based on a string property (which must be a valid IComparable property. The sort is recursive based on the depth argument.")]
    [FunctionDescriptionParameter("activities", "The collection to sort.")]
    [FunctionDescriptionParameter("comparer", "The property to compare with.")]
    [FunctionDescriptionParameter("depth", "The depth of the recursion (0 = no recursion, 1 = recursion on children, ..., negative = recursion on all children).")]
    public static void SortActivities(IActivityCollection activities, IComparer comparer, int depth) {
      if (activities.Count == 0) {
        return;
      }
      IGanttModel model = activities.GanttModel;
      IActivity[] acts = new IActivity[activities.Count];
      activities.CopyTo(acts, 0);
      Array.Sort(acts, comparer);
      int i = 0;
      foreach(IActivity a in acts) {
        if (a != activities[i])
          model.MoveActivity(a, a.Parent, i);
        ++i;
      }
      if (depth != 0) {
        foreach(IActivity a in acts)
          SortActivities(a.ChildActivities, comparer, depth < 0 ? depth : (depth - 1));
      }
    }

    /// <summary>
    /// Sorts the given activities collection based on a string property (which must be a valid
    /// <code>IComparable</code> property. Whether the collection will be in ascending order
    /// (<code>A-Z</code>) or descending order (<code>Z-A</code>) depends on the value of the <code>ascending</code> flag.
    /// The sort is recursive based on the depth argument.
    /// </summary>
    /// <param name="activities">The collection to sort.</param>
    /// <param name="mappingName">The name of the property to compare with.</param>
    /// <param name="ascending">Whether the order is <code>A-Z</code> (<code>true</code>) or
    /// <code>Z-A</code> (<code>false</code>)</param>
    /// <param name="depth">The depth of the recursion (<code>0</code> = no recursion, <code>1</code> = recursion on children, ...,
    /// <code>negative</code> = recursion on all children)</param>
    [Category("Function"), Description("Sorts the given activities collection based on a string property (which must be a valid IComparable property. Whether the collection will be in ascending order (A-Z) or descending order (Z-A) depends on the value of the ascending flag. The sort is recursive based on the depth argument.")]
    [FunctionDescriptionParameter("activities", "The collection to sort.")]
    [FunctionDescriptionParameter("mappingName", "The name of the property to compare with.")]
    [FunctionDescriptionParameter("ascending", "Whether the order is A-Z (true) or Z-A (false).")]
    [FunctionDescriptionParameter("depth", "The depth of the recursion (0 = no recursion, 1 = recursion on children, ..., negative = recursion on all children).")]
    public static void SortActivities(IActivityCollection activities, string mappingName, bool ascending, int depth) {
      if (activities.Count == 0) {
        return;
      }
      PropertyDescriptorCollection pds = GanttDescriptor.GetBrowsableProperties(activities[0]);
      PropertyDescriptor pd = pds[mappingName];
      if (pd != null && typeof(IComparable).IsAssignableFrom(pd.PropertyType)) {
        IComparer comparer = new PropertyDescriptorComparer(pd, ascending);
        SortActivities(activities, comparer, depth);
      } else {
        throw new ArgumentException("Cannot sort on " + mappingName + " ! ", "mappingName");
      }
    }

    private static void GetResources(IResourceCollection resources, ArrayList list) {
      if (resources.Count == 0) {
        return;
      }
      foreach(IResource resource in resources) {
        list.Add(resource);
        GetResources(resource.ChildResources, list);
      }
    }

    /// <summary>
    /// Returns the array of resources inside the model.
    /// </summary>
    /// <param name="model">The model to consider.</param>
    /// <returns>The array of resources.</returns>
    [Category("Function"), Description("Returns the array of resources inside the model.")]
    [FunctionDescriptionParameter("model", "The model to consider.")]
    [FunctionDescriptionReturn("The array of resources.")]
    public static IResource[] GetResources(IGanttModel model) {
      ArrayList list = new ArrayList(2048);
      GetResources(model.Resources, list);
      return (IResource[]) list.ToArray(typeof(IResource));
    }

    /// <summary>
    /// Enumerates the set of resources inside a Gantt model.
    /// </summary>
#if !RC_CONTROL
    [Guid("C590A2DC-05D4-48b8-BAEC-30F5719ED5AA")]
#else
    [Guid("893c9c4e-a331-4481-9766-1fc221762e11")]
#endif
    public class ResourcesEnumerator : IEnumerator, IDisposable {
      /// <summary>
      /// Initializes a new <code>ResourcesEnumerator</code> instance.
      /// </summary>
      /// <param name="model">The model being scanned.</param>
      public ResourcesEnumerator(IGanttModel model) {
        this.model = model;
      }

      /// <summary>
      /// Retrieves the model being scanned.
      /// </summary>
      public IGanttModel GanttModel {
        get { return model; }
      }

      // Sets the iterator back to the start.
      public void Reset() {
        if (started) {
          started = false;
          if (!finished) {
            model.ResourcesChanged -= new ResourcesChangeEventHandler(model_ResourcesChanged);
          } else {
            finished = false;
          }
          modifiedDuringEnumeration = false;
        }
      }

      // Used as a generic object type
      public object Current {
        get {
          if (!started) {
            throw new InvalidOperationException("Enumerator not started !");
          }
          if (finished) {
            throw new InvalidOperationException("Enumerator is over !");
          }
          return resources[index];
        }
      }

      // Used to incrementally move to the next element
      public bool MoveNext() {
        if (finished) {
          throw new InvalidOperationException("Enumerator is over !");
        }
        if (!started) {
          started = true;
          resources = model.Resources;
          indices = new Stack();
          index = 0;
          model.ResourcesChanged += new ResourcesChangeEventHandler(model_ResourcesChanged);
        } else {
          if (modifiedDuringEnumeration) {
            throw new InvalidOperationException("Collection was modified during its enumeration !");
          }
          
          IResource resource = resources[index];
          IResourceCollection children = resource.ChildResources;
          //first sub elements if any
          if (children.Count != 0) {
            //backup: we will walk back to this level
            indices.Push(index);
            
            //enter
            resources = children;
            
            //start
            index = 0;
          } else {
            while ((index + 1) >= resources.Count && indices.Count != 0) {
              if (resources.Resource != null && resources.Resource.Parent != null) {
                resources = resources.Resource.Parent.ChildResources;
              } else {
                resources = model.Resources;
              }
              index = (int)indices.Pop();
            }
            index ++;
          }
        }
        if (index >= resources.Count) {
          finished = true;
          model.ResourcesChanged -= new ResourcesChangeEventHandler(model_ResourcesChanged);
          return false;
        }
        return true;
      }

      private void model_ResourcesChanged(object sender, ResourcesChangeEventArgs e) {
        if (e.Action != ResourcesAction.PropertyChange) {
          modifiedDuringEnumeration = true;
        }
      }

      /// <summary>
      /// Implements <code>IDisposable.Dispose</code>.
      /// </summary>
      public void Dispose() {
        // We may be disposed before being finished
        if (started && !finished) {
          model.ResourcesChanged -= new ResourcesChangeEventHandler(model_ResourcesChanged);
        }
        model = null;
      }

      private IGanttModel model;
      private bool started = false;
      private bool finished = false;
      private bool modifiedDuringEnumeration = false;
      private Stack indices;
      private int index;
      private IResourceCollection resources;
    }

    private static void GetActivities(IActivityCollection activities, ArrayList list) {
      if (activities.Count == 0) {
        return;
      }
      foreach(IActivity activity in activities) {
        list.Add(activity);
        GetActivities(activity.ChildActivities, list);
      }
    }

    /// <summary>
    /// Returns the array of activities inside the model.
    /// </summary>
    /// <param name="model">The model to consider.</param>
    /// <returns>The array of activities.</returns>
    [Category("Function"), Description("Returns the array of activities inside the model.")]
    [FunctionDescriptionParameter("model", "The model to consider.")]
    [FunctionDescriptionReturn("The array of activities.")]
    public static IActivity[] GetActivities(IGanttModel model) {
      ArrayList list = new ArrayList(2048);
      GetActivities(model.Activities, list);
      return (IActivity[]) list.ToArray(typeof(IActivity));
    }

    /// <summary>
    /// Enumerates the Activities inside a model.
    /// </summary>
#if !RC_CONTROL
    [Guid("ebf3c01a-9ea1-46fa-ab94-69bdcb749403")]
#else
    [Guid("e6fb6f78-efd0-422f-be7f-d23ec5e86acc")]
#endif
    public class ActivitiesEnumerator : IEnumerator, IDisposable {
      /// <summary>
      /// Initializes a new <code>ActivitiesEnumerator</code> instance.
      /// </summary>
      /// <param name="model">The model being scanned.</param>
      public ActivitiesEnumerator(IGanttModel model) {
        this.model = model;
      }

      /// <summary>
      /// Retrieves the model being scanned.
      /// </summary>
      public IGanttModel GanttModel {
        get { return model; }
      }

      // Sets the iterator back to the start.
      public void Reset() {
        if (started) {
          started = false;
          if (!finished) {
            model.ActivitiesChanged -= new ActivitiesChangeEventHandler(model_ActivitiesChanged);
          } else {
            finished = false;
          }
          modifiedDuringEnumeration = false;
        }
      }

      // Used as a generic object type
      public object Current {
        get {
          if (!started) {
            throw new InvalidOperationException("Enumerator not started !");
          }
          if (finished) {
            throw new InvalidOperationException("Enumerator is over !");
          }
          return activities[index];
        }
      }

      // Used to incrementally move to the next element
      public bool MoveNext() {
        if (finished) {
          throw new InvalidOperationException("Enumerator is over !");
        }
        if (!started) {
          started = true;
          activities = model.Activities;
          indices = new Stack();
          index = 0;
          model.ActivitiesChanged += new ActivitiesChangeEventHandler(model_ActivitiesChanged);
        } else {
          if (modifiedDuringEnumeration) {
            throw new InvalidOperationException("Collection was modified during its enumeration !");
          }
          
          IActivity activity = activities[index];
          IActivityCollection children = activity.ChildActivities;
    
          //first sub elements if any
          if (children.Count != 0) {
            //backup: we will walk back to this level
            indices.Push(index);
            
            //enter
            activities = children;
            
            //start
            index = 0;
          } else {
            while ((index + 1) >= activities.Count && indices.Count != 0) {
              if (activities.Activity != null && activities.Activity.Parent != null) {
                activities = activities.Activity.Parent.ChildActivities;
              } else {
                activities = model.Activities;
              }
              index = (int) indices.Pop();
            }
            ++index;
          }
        }
        if (index >= activities.Count) {
          finished = true;
          model.ActivitiesChanged -= new ActivitiesChangeEventHandler(model_ActivitiesChanged);
          return false;
        }
        return true;
      }

      private void model_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
        if (e.Action != ActivitiesAction.PropertyChange) {
          modifiedDuringEnumeration = true;
        }
      }

      /// <summary>
      /// Implements <code>IDisposable.Dispose</code>.
      /// </summary>
      public void Dispose() {
        // We may be disposed before being finished
        if (started && !finished) {
          model.ActivitiesChanged -= new ActivitiesChangeEventHandler(model_ActivitiesChanged);
        }
        model = null;
      }

      private IGanttModel model;
      private bool started = false;
      private bool finished = false;
      private bool modifiedDuringEnumeration = false;
      private Stack indices;
      private int index;
      private IActivityCollection activities;
    }
  }
}

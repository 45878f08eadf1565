using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// An ordered collection of activities: the top-level activities of a model or the children
    /// of an activity.
    /// </summary>
    public interface IActivityCollection : ICollection
    {
        /// <summary>The parent activity, or null for the top-level activities.</summary>
        IActivity Activity { get; }

        /// <summary>The model of the activities.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Gets the activity at an index.</summary>
        IActivity this[int index] { get; }

        int Add(IActivity activity);
        void AddRange(IActivity[] activities);
        void Insert(int index, IActivity activity);
        void InsertRange(int index, IActivity[] activities);
        bool Contains(IActivity activity);
        int IndexOf(IActivity activity);
        void Remove(IActivity activity);
        void RemoveAt(int index);
        void RemoveRange(int index, int count);
        void Clear();
    }
}

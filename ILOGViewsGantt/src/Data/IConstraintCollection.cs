using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// The constraints of a model.
    /// </summary>
    public interface IConstraintCollection : ICollection
    {
        /// <summary>The model of the constraints.</summary>
        IGanttModel GanttModel { get; }

        void Add(IConstraint constraint);
        void AddRange(IConstraint[] constraints);
        bool Contains(IConstraint constraint);
        void Remove(IConstraint constraint);
        void RemoveRange(IConstraint[] constraints);
        void Clear();
    }
}

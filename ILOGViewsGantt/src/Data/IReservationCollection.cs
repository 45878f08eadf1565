using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// The reservations of a model.
    /// </summary>
    public interface IReservationCollection : ICollection
    {
        /// <summary>The model of the reservations.</summary>
        IGanttModel GanttModel { get; }

        void Add(IReservation reservation);
        void AddRange(IReservation[] reservations);
        bool Contains(IReservation reservation);
        void Remove(IReservation reservation);
        void RemoveRange(IReservation[] reservations);
        void Clear();
    }
}

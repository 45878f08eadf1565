using System;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>Used when an event of <see cref="GanttChart.BeforeMoveReservation"/> is raised.</summary>
    public class BeforeMoveReservationEventArgs:System.EventArgs
    {
        # region fields
        IReservation _reservation;
        /// <summary>
        /// Fixed at construction; handlers can read the target resource but not redirect it.
        /// </summary>
        IResource _toResource;
        bool _cancel;
        bool _copy;
        # endregion
        # region construction
        /// <summary>
        /// Internal, so only the chart creates these; handlers receive one per attempted move or
        /// copy and cannot construct their own.
        /// </summary>
        internal BeforeMoveReservationEventArgs(IReservation reservation, IResource resource, bool copy)
        {
            _reservation = reservation;
            _toResource = resource;
            // Every raise starts uncancelled; a handler must set Cancel to true to stop the
            // operation.
            _cancel = false;
            _copy = copy;
        }
        # endregion
        # region public
        /// <summary>the reservation which is tried to move or copy.</summary>
        public IReservation Reservation{ get {return _reservation;} }
        /// <summary>the <see cref="IResource"/> which the reservation is tried to move or copy to.</summary>
        public IResource ToResource{get {return _toResource;} }
        /// <summary>whether this is a copy operation</summary>
        public bool CopyReservation
        {
            get {return _copy;}
        }
        /// <summary>whether the event cancels the move or copy operation.</summary>
        public bool Cancel
        {
            get { return _cancel; }
            // Settable by any handler, so with several subscribers the last one to assign wins.
            set { _cancel = value; }
        }
        # endregion
    }
}

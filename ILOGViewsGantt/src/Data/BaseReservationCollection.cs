/*
 * Stores a gantt model's reservations in insertion order and funnels every change through the
 * owning model. Each mutation wraps the affected reservations in a ReservationsChangeEventArgs and
 * first offers it to the model's OnReservationsChanging, which can cancel. It then updates the
 * stores and reports through OnReservationsChanged. A linked list gives enumeration order and
 * count, and a hashtable keyed by reservation holds each one's list node for lookups and removal.
 * The single-item methods wrap their argument in a one-element array and go through the range
 * methods.
 */
using System;
using ILOG.Views.Internal.Collections;
using System.Collections;

namespace ILOG.Views.Gantt.Data {
    /// <summary>
    /// A base class for a collection of reservations.
    /// </summary>
    public class BaseReservationCollection : 
    IReservationCollection {

        private BaseGanttModel _model;
        
        /// <summary>
        /// Reservation-to-node table kept in step with _list by Add, Remove and Clear alike.
        /// </summary>
        private Hashtable _cells = new Hashtable();
        private LinkedList _list = new LinkedList();
        
        protected internal BaseReservationCollection(BaseGanttModel model) {
            _model = model;
        }

        // ICollection implementation

        public bool IsSynchronized {
            get {
                return _list.IsSynchronized;
            }
        }

        public IEnumerator GetEnumerator() {
            return _list.GetEnumerator();
        }

        public void CopyTo(Array array, int index) {
            _list.CopyTo(array, index);
        }

        public object SyncRoot {
            get {
                return _list.SyncRoot;
            }
        }

        // IReservationCollection implementation

        public int Count {
            get {
                return _list.Count;
            }
        }

        public IGanttModel GanttModel {
            get {
                return _model;
            }
        }

        public bool Contains(IReservation reservation) {
            return _cells.Contains(reservation);
        }

        public void Clear() {
            if (Count == 0) return;

            // The reservations are copied out first so the delete event names everything the clear
            // removes.
            IReservation[] reservations = new IReservation[Count];
            CopyTo(reservations, 0);
            ReservationsChangeEventArgs rcea = new ReservationsChangeEventArgs(reservations, ReservationsAction.Delete);
            OnReservationCollectionChanging(rcea);

            // Cancelling leaves both stores untouched and skips the Changed notification.
            if (rcea.Cancel) return;
            _list.Clear(); _cells.Clear();
            OnReservationCollectionChanged(rcea);
        }

        public void Add(IReservation reservation) {
            AddRange(new IReservation[]{reservation});
        }

        public void Remove(IReservation reservation) {
            RemoveReservations(new IReservation[]{reservation}, true);
        }

        public void AddRange(IReservation[] reservations) {
            // Nothing happens for an empty array, not even a Changing event.
            if (reservations.Length == 0) return;

            ReservationsChangeEventArgs rcea = new ReservationsChangeEventArgs(reservations, ReservationsAction.Add);
            OnReservationCollectionChanging(rcea);

            if (rcea.Cancel) return;
            for (int i = 0; i < reservations.Length; i++) {
                IReservation reservation = reservations[i];
                // The returned node is kept so a later removal can unlink it without walking the
                // list.
                LinkedListNode cell = _list.Append(reservation);
                _cells[reservation] = cell;
            }
            OnReservationCollectionChanged(rcea);
        }

        public void RemoveRange(IReservation[] reservations) {
            RemoveReservations(reservations, true);
        }

        /// <summary>
        /// Passing notifyBefore as false bypasses the Changing step, making the removal
        /// uncancellable. Reservations missing from the table are skipped, while the Changed event
        /// still reports the full array as passed.
        /// </summary>
        internal void RemoveReservations(IReservation[] reservations, bool notifyBefore) {
            if (reservations.Length == 0) return;
            ReservationsChangeEventArgs rcea = new ReservationsChangeEventArgs(reservations, ReservationsAction.Delete);
            if (notifyBefore) {
                OnReservationCollectionChanging(rcea);
                if (rcea.Cancel) return;
            }

            for (int i = 0; i < reservations.Length; i++) {
                IReservation reservation = reservations[i];
                LinkedListNode cell = _cells[reservation] as LinkedListNode;
                if (cell != null) {
                    _list.RemoveCell(cell);
                    _cells.Remove(reservation);
                }
            }

            OnReservationCollectionChanged(rcea);
        }

        /// <summary>
        /// Overridable hook; overriding it without calling the base method hides the pending change
        /// from the model.
        /// </summary>
        protected virtual void OnReservationCollectionChanging(ReservationsChangeEventArgs e) {
            _model.OnReservationsChanging(e);
        }

        protected virtual void OnReservationCollectionChanged(ReservationsChangeEventArgs e) {
            _model.OnReservationsChanged(e);
        }

    }
}

/*
 * Stores a gantt model's constraints in insertion order and sends every change through the owning
 * model. Each mutation builds a ConstraintsChangeEventArgs and hands it to the model's
 * OnConstraintsChanging, where listeners may cancel. It then updates both internal stores and
 * reports through OnConstraintsChanged. A linked list supplies enumeration order and count, while
 * a hashtable maps each constraint to its list node for membership tests and removal. Add and
 * Remove wrap their argument in a one-element array and reuse the range methods.
 */
using System;
using ILOG.Views.Internal.Collections;
using System.Collections;

namespace ILOG.Views.Gantt.Data {
    /// <summary>
    /// A base class for a collection of constraints.
    /// </summary>
    public class BaseConstraintCollection : 
    IConstraintCollection {

        private BaseGanttModel _model;
        
        /// <summary>
        /// Maps each constraint to the node it occupies in _list; every mutation below updates this
        /// table and the list together.
        /// </summary>
        private Hashtable _cells = new Hashtable();
        private LinkedList _list = new LinkedList();
        
        protected internal BaseConstraintCollection(BaseGanttModel model) {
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

        // IConstraintCollection implementation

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

        public bool Contains(IConstraint constraint) {
            return _cells.Contains(constraint);
        }

        public void Clear() {
            if (Count == 0) return;

            // The contents are copied before anything is cleared, so the event arguments list
            // exactly the constraints about to be deleted.
            IConstraint[] constraints = new IConstraint[Count];
            CopyTo(constraints, 0);
            ConstraintsChangeEventArgs ccea = new ConstraintsChangeEventArgs(constraints, ConstraintsAction.Delete);
            OnConstraintCollectionChanging(ccea);

            // A cancelled change returns before either store is touched, and no Changed
            // notification is raised.
            if (ccea.Cancel) return;
            _list.Clear(); _cells.Clear();
            OnConstraintCollectionChanged(ccea);
        }

        public void Add(IConstraint constraint) {
            AddRange(new IConstraint[]{constraint});
        }

        public void Remove(IConstraint constraint) {
            RemoveConstraints(new IConstraint[]{constraint}, true);
        }

        public void AddRange(IConstraint[] constraints) {
            // An empty array returns at once, raising neither event.
            if (constraints.Length == 0) return;

            ConstraintsChangeEventArgs ccea = new ConstraintsChangeEventArgs(constraints, ConstraintsAction.Add);
            OnConstraintCollectionChanging(ccea);

            if (ccea.Cancel) return;
            for (int i = 0; i < constraints.Length; i++) {
                IConstraint constraint = constraints[i];
                // Keeping the node lets removal unlink it directly instead of searching the list.
                LinkedListNode cell = _list.Append(constraint);
                _cells[constraint] = cell;
            }
            OnConstraintCollectionChanged(ccea);
        }

        public void RemoveRange(IConstraint[] constraints) {
            RemoveConstraints(constraints, true);
        }

        /// <summary>
        /// When notifyBefore is false the Changing step is skipped, so the removal cannot be
        /// cancelled. Constraints not found in the table are passed over, yet the Changed event
        /// still carries the whole array as given.
        /// </summary>
        internal void RemoveConstraints(IConstraint[] constraints, bool notifyBefore) {
            if (constraints.Length == 0) return;
            ConstraintsChangeEventArgs ccea = new ConstraintsChangeEventArgs(constraints, ConstraintsAction.Delete);
            if (notifyBefore) {
                OnConstraintCollectionChanging(ccea);
                if (ccea.Cancel) return;
            }

            for (int i = 0; i < constraints.Length; i++) {
                IConstraint constraint = constraints[i];
                LinkedListNode cell = _cells[constraint] as LinkedListNode;
                if (cell != null) {
                    _list.RemoveCell(cell);
                    _cells.Remove(constraint);
                }
            }

            OnConstraintCollectionChanged(ccea);
        }

        /// <summary>
        /// Overridable hook; an override that does not call the base method keeps the model from
        /// hearing about the change.
        /// </summary>
        protected virtual void OnConstraintCollectionChanging(ConstraintsChangeEventArgs e) {
            _model.OnConstraintsChanging(e);
        }

        protected virtual void OnConstraintCollectionChanged(ConstraintsChangeEventArgs e) {
            _model.OnConstraintsChanged(e);
        }

    }
}

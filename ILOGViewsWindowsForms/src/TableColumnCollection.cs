/*
 * Keeps the ordered columns of a TreeTable in an ArrayList and routes every change through one
 * sequence. The sequence is to build the change arguments, call the owner's
 * ColumnCollectionChanging, change the list, then call Changed. Changed tells the owner first and
 * then raises CollectionChanged. The untyped IList members cast or forward to the typed methods,
 * so changes made through them get the same notifications. Lookups by mapping name scan the list
 * in order.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// The ordered columns of a <see cref="TreeTable"/>. Every change goes through the table
    /// (which stops editing and attaches the columns) before CollectionChanged is raised.
    /// </summary>
    [ListBindable(false)]
    public class TableColumnCollection : IList
    {
        /// <summary>
        /// The owner is called before and after each change, so it must be set for any mutating
        /// call.
        /// </summary>
        readonly TreeTable _owner;
        readonly ArrayList _columns = new ArrayList();

        /// <summary>
        /// Shared zero-length result for lookups that match nothing, so a miss allocates no array.
        /// </summary>
        static readonly TableColumn[] _empty = new TableColumn[0];

        internal TableColumnCollection(TreeTable owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Occurs after columns were added, removed, replaced or moved.
        /// </summary>
        public event TableColumnsChangeEventHandler CollectionChanged;

        /// <summary>Gets the number of columns.</summary>
        public int Count
        {
            get { return _columns.Count; }
        }

        /// <summary>Gets or replaces the column at an index.</summary>
        public TableColumn this[int index]
        {
            get { return (TableColumn)_columns[index]; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Reading the old column first makes a bad index throw before the owner hears
                // anything. Setting the same instance again raises no events.
                TableColumn old = this[index];
                if (old == value)
                {
                    return;
                }
                // A replacement carries both the old and the new column. Its Columns array holds
                // only the new one.
                TableColumnsChangeEventArgs e = new TableColumnsChangeEventArgs(old, value);
                _owner.ColumnCollectionChanging(e);
                _columns[index] = value;
                Changed(e);
            }
        }

        /// <summary>Gets the first column bound to a property name, or null.</summary>
        public TableColumn this[string mappingName]
        {
            get
            {
                TableColumn[] columns = FindColumnsByMappingName(mappingName);
                // When several columns share a name, the first in list order wins.
                return columns.Length == 0 ? null : columns[0];
            }
        }

        /// <summary>Adds a column at the end.</summary>
        public int Add(TableColumn column)
        {
            Insert(_columns.Count, column);
            // After appending, the new column is the last one, so its index is Count - 1.
            return _columns.Count - 1;
        }

        /// <summary>Adds columns at the end.</summary>
        public void AddRange(TableColumn[] columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
            if (columns.Length == 0)
            {
                return;
            }
            // Every entry is checked before the owner is notified, so a null anywhere throws and
            // leaves the collection and the owner untouched. The whole range then goes out as one
            // ColumnsAdded event.
            foreach (TableColumn column in columns)
            {
                if (column == null)
                {
                    throw new ArgumentNullException("columns");
                }
            }
            TableColumnsChangeEventArgs e =
                new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded, columns);
            _owner.ColumnCollectionChanging(e);
            _columns.AddRange(columns);
            Changed(e);
        }

        /// <summary>Inserts a column at an index.</summary>
        public void Insert(int index, TableColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            TableColumnsChangeEventArgs e =
                new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsAdded,
                                                new TableColumn[] { column });
            // The owner hears of the column before it is in the list, and again through Changed
            // after the insert.
            _owner.ColumnCollectionChanging(e);
            _columns.Insert(index, column);
            Changed(e);
        }

        /// <summary>Removes a column; a column not held does nothing.</summary>
        public void Remove(TableColumn column)
        {
            // A column that is not held, including null, gives -1, and nothing happens.
            int index = _columns.IndexOf(column);
            if (index != -1)
            {
                RemoveAt(index);
            }
        }

        /// <summary>Removes the column at an index.</summary>
        public void RemoveAt(int index)
        {
            TableColumn column = this[index];
            TableColumnsChangeEventArgs e =
                new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsRemoved,
                                                new TableColumn[] { column });
            _owner.ColumnCollectionChanging(e);
            _columns.RemoveAt(index);
            Changed(e);
        }

        /// <summary>Removes every column.</summary>
        public void Clear()
        {
            // The columns are copied before clearing so the event can still list what was removed.
            // An empty collection still notifies, with an empty array.
            TableColumn[] columns = new TableColumn[_columns.Count];
            _columns.CopyTo(columns);
            TableColumnsChangeEventArgs e =
                new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnsCleared, columns);
            _owner.ColumnCollectionChanging(e);
            _columns.Clear();
            Changed(e);
        }

        /// <summary>
        /// Moves the column at <paramref name="fromIndex"/> so that it ends at
        /// <paramref name="toIndex"/>.
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            // The getter validates fromIndex. toIndex must also name an existing slot. For
            // example, with A,B,C,D, Move(0, 2) removes A to give B,C,D and then inserts it at 2,
            // giving B,C,A,D, so A ends at index 2.
            TableColumn column = this[fromIndex];
            if (toIndex < 0 || toIndex >= _columns.Count)
            {
                throw new ArgumentOutOfRangeException("toIndex");
            }
            if (fromIndex == toIndex)
            {
                return;
            }
            TableColumnsChangeEventArgs e =
                new TableColumnsChangeEventArgs(TableColumnsChangeAction.ColumnMoved,
                                                new TableColumn[] { column });
            _owner.ColumnCollectionChanging(e);
            _columns.RemoveAt(fromIndex);
            _columns.Insert(toIndex, column);
            Changed(e);
        }

        /// <summary>
        /// The owner is updated before subscribers run, so handlers see the table already in step
        /// with the list.
        /// </summary>
        void Changed(TableColumnsChangeEventArgs e)
        {
            _owner.ColumnCollectionChanged(e);
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        /// <summary>Gets the index of a column, or -1.</summary>
        public int IndexOf(TableColumn column)
        {
            return _columns.IndexOf(column);
        }

        /// <summary>Indicates whether the collection holds a column.</summary>
        public bool Contains(TableColumn column)
        {
            return _columns.Contains(column);
        }

        /// <summary>
        /// Gets the columns bound to a property name; null or empty finds the unbound columns.
        /// </summary>
        public TableColumn[] FindColumnsByMappingName(string mappingName)
        {
            // A null name is matched the same way as the empty name.
            if (mappingName == null)
            {
                mappingName = string.Empty;
            }
            // The result list is only created once the first match is found.
            ArrayList found = null;
            foreach (TableColumn column in _columns)
            {
                // String equality here is ordinal and case-sensitive.
                if (column.MappingName == mappingName)
                {
                    if (found == null)
                    {
                        found = new ArrayList();
                    }
                    found.Add(column);
                }
            }
            return found == null ? _empty : (TableColumn[])found.ToArray(typeof(TableColumn));
        }

        /// <summary>Copies the columns into an array.</summary>
        public void CopyTo(Array array, int index)
        {
            _columns.CopyTo(array, index);
        }

        /// <summary>Enumerates the columns in order.</summary>
        public IEnumerator GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        #region IList
        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // A value that is not a column throws InvalidCastException. Null passes the cast and
            // is rejected by the typed setter.
            set { this[index] = (TableColumn)value; }
        }

        int IList.Add(object value)
        {
            return Add((TableColumn)value);
        }

        bool IList.Contains(object value)
        {
            // These go straight to the list without a cast, so any object is accepted and simply
            // isn't found.
            return _columns.Contains(value);
        }

        int IList.IndexOf(object value)
        {
            return _columns.IndexOf(value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (TableColumn)value);
        }

        void IList.Remove(object value)
        {
            // Unlike Add and Insert, a value that is not a column becomes null through as, and the
            // remove does nothing.
            Remove(value as TableColumn);
        }

        /// <summary>
        /// No locking is done. SyncRoot is the collection itself.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }
        #endregion
    }
}

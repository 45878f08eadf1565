using System;
using System.Collections;
namespace ILOG.Views.Gantt.Windows.Forms

{
	[Serializable]
	public class TimeScaleRowCollection : System.Collections.CollectionBase
	{
		//----------------------------------------------------------------------
		// Private fields
		//----------------------------------------------------------------------
		private TimeScale _owner;

		//----------------------------------------------------------------------
		// Constructors
		//----------------------------------------------------------------------

		/// <summary>
		/// Default constructor only provided for serialization purposes.
		/// </summary>
		internal TimeScaleRowCollection()
		{
			// Left without an owner, this collection sends no change notifications.
			_owner = null;
		}

		/// <summary>
		/// Constructs a TimeScaleRowCollection given its owner.
		/// &lt;p>
		/// 
		/// This constructor is internally used by the TimeScale class
		/// when creating its TimeScaleRowCollection property.
		/// @param scale The TimeScale owner.
		/// </summary>
		internal TimeScaleRowCollection(TimeScale scale) : base()
		{
			if (scale == null)
			{
				throw new ArgumentNullException("scale");
			}
			_owner = scale;
		}


		//----------------------------------------------------------------------
		// Properties
		//----------------------------------------------------------------------

		/// <summary>
		/// Gets the time scale that holds this collection.
		/// @return The time scale owner.
		/// </summary>
		internal TimeScale TimeScale
		{
			get
			{
				return _owner;
			}
		}


		internal void InvalidateDateTextCaches()
		{
			foreach (TimeScaleRow row in this)
			{
				row.InvalidateDateTextCache();
			}
		}

		//----------------------------------------------------------------------
		// Property implementations
		//----------------------------------------------------------------------

		public TimeScaleRow this[int index]
		{
			get
			{
				return (ILOG.Views.Gantt.Windows.Forms.TimeScaleRow) this.List[index];
			}
			set
			{
				List[index] = value;
			}
		}


		//----------------------------------------------------------------------
		// Methods
		//----------------------------------------------------------------------

		/// <summary>
		/// Sets a range of values.
		/// @param collection The values to set.
		/// </summary>
		public void Set(TimeScaleRow[] collection)
		{
			// Clear detaches the current rows and tells the owner, so the owner is told even
			// when the new array is empty.
			Clear();
			AddRange(collection);
		}

		/// <summary>
		/// Adds a single value.
		/// @param value The value to add.
		/// </summary>
		public int Add(TimeScaleRow value)
		{
			return(List.Add((object)value));
		}

		/// <summary>
		/// Adds a range of values.
		/// @param value The values to add.
		/// </summary>
		public void AddRange(TimeScaleRow[] value)
		{
			// An empty array changes nothing and sends no notification.
			if (value.Length > 0)
			{
				int k = 0;
				// Each row is validated and attached before any is stored. Rows go straight into
				// InnerList, which raises no per-row completion callbacks, so the owner hears of
				// the change once for the whole range.
				try
				{
					foreach (TimeScaleRow row in value)
					{
						OnValidate(row);
						OnInsert(k, row);
						k++;
					}
				}
				catch
				{
					for (int i = 0; i < k; i++)
					{
						value[i].SetTimeScale(null);
					}
					throw;
				}
				this.InnerList.AddRange(value);
				OnCollectionChanged();
			}
		}

		public bool Contains(TimeScaleRow value)
		{
			return(List.Contains(value));
		}

		public void CopyTo(TimeScaleRow[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(TimeScaleRow value)
		{
			return(List.IndexOf(value));
		}

		public void Insert(int index, TimeScaleRow value)
		{
			List.Insert(index, value);
		}

		public void Remove(TimeScaleRow value)
		{
			List.Remove(value);
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			TimeScaleRow newRow = (TimeScaleRow)newValue;
			// The check comes before the old row is detached, so a refused row leaves the slot and
			// its old row as they were. Assigning a row to the slot it already holds is also
			// refused, since that row still has a TimeScale.
			if (newRow.TimeScale != null)
			{
				throw new System.ArgumentException("The TimeScaleRow being added is already in a TimeScale !");
			}
			((TimeScaleRow)oldValue).SetTimeScale(null);
			newRow.SetTimeScale(_owner);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			OnCollectionChanged();
		}

		protected override void OnInsert(int index, object value)
		{
			TimeScaleRow row = (TimeScaleRow)value;
			// A row belongs to at most one scale. It must be removed from its current scale before
			// it can be added here.
			if (row.TimeScale != null)
			{
				throw new System.ArgumentException("The TimeScaleRow being added is already in a TimeScale !");
			}
			row.SetTimeScale(_owner);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			OnCollectionChanged();
		}

		protected override void OnClear()
		{
			// OnClear runs before the list is emptied, so every row can still be detached here.
			foreach (TimeScaleRow row in this.InnerList)
			{
				//removing timescale row parent
				row.SetTimeScale(null);
			}
		}

		protected override void OnClearComplete()
		{
			OnCollectionChanged();
		}

		protected override void OnRemove(int index, object value)
		{
			((TimeScaleRow)value).SetTimeScale(null);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			OnCollectionChanged();
		}

		/// <summary>
		/// Checks whether the value being added is of type TimeScaleRow.
		/// @param value The value that is about to be added to the collection.
		/// </summary>
		protected override void OnValidate(object value)
		{
			// The base check rejects null, so the handlers below can cast without testing for
			// null.
			base.OnValidate(value);
			if (! (value is TimeScaleRow))
			{
				throw new System.InvalidCastException("Object is not a TimeScaleRow instance !");
			}
		}

		/// <summary>
		/// Callback called whenever the time scale rows are changed.
		/// </summary>
		protected virtual void OnCollectionChanged()
		{
			// The owner is null only for a collection built by the parameterless constructor, so
			// notification is skipped there.
			if (_owner != null)
			{
				_owner.TimeScaleRowCollectionChanged();
			}
		}
	}
}

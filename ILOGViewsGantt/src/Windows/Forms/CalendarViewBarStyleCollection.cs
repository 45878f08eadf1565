using System;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Collections;

using ILOG.Views;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms {
  #region CalendarViewBarStyleCollection

  [DesignerSerializer("ILOG.Views.Gantt.Windows.Forms.Design.CalendarStyleCollectionSerializer", typeof(System.ComponentModel.Design.Serialization.CodeDomSerializer))]
  // DOC_BEGIN CalendarViewBarStyleCollection
  /// <summary>
  /// A collection class to manipulate calendar bar style collections.
  /// </summary>
  // DOC_END CalendarViewBarStyleCollection
  public class CalendarViewBarStyleCollection : System.Collections.CollectionBase {
    #region Fields

    // DOC_BEGIN CollectionChanged
    /// <event file='Internal/code-doc/generated/CalendarView.cs.xml'
     /// path='doc/codeDoc[@id="CalendarViewBarStyleCollection.CollectionChanged.event:top"]'/>
        // DOC_END CollectionChanged
    public event EventHandler CollectionChanged;
    /// <summary>
    /// StyleChanged relays a style's StyleChanged. LayoutChanged relays StyleForChanged and
    /// BarRoundingChanged.
    /// </summary>
    internal event EventHandler StyleChanged;
    internal event EventHandler LayoutChanged;

    #endregion

    #region Constructors

    // DOC_BEGIN CalendarViewBarStyleCollection.CalendarViewBarStyleCollection
    /// <summary>
    /// Builds an empty and resizable collection.
    /// </summary>
    // DOC_END CalendarViewBarStyleCollection.CalendarViewBarStyleCollection
    public CalendarViewBarStyleCollection() {
    }

    #endregion

    #region Public and internal properties

    /// <summary>
    /// Whether the collection and its elements should perform actions
    /// when a style (or layout) has changed)
    /// </summary>
    internal bool ListenToStylesModifications {
      // Changing the flag does not subscribe or unsubscribe styles already held. Subscription
      // follows the flag's value at the moment each style is inserted or removed.
      get { return _listenToStyleModif; }
      set { _listenToStyleModif = value; }
    }

    // DOC_BEGIN this
    /// <summary>
    /// Gets/Sets an element of this collection.
    /// </summary>
    // DOC_END this
    public CalendarViewBarStyle this[int index] {
      get { return (CalendarViewBarStyle)base.List[index]; }
      set { base.List[index] = value; }
    }

    #endregion

    #region Private methods

    void StyleHasChanged( object sender, EventArgs e)
    {
      OnStyleChanged( EventArgs.Empty );
    }

    void LayoutHasChanged( object sender, EventArgs e)
    {
      OnLayoutChanged( EventArgs.Empty );
    }

    #endregion
    #region Protected methods

    // DOC_BEGIN OnCollectionChanged
    /// <summary>
    /// Triggers the <c>CollectionChanged</c> event.
    /// </summary>
    /// <remarks>
    /// This method is a hook for derived collection classes that want
    /// to override the <c>OnChanged</c> method.
    /// </remarks>
    /// <param name="e">
    /// A <see cref="EventArgs"/> object that
    /// specifies the event data.
    /// </param>
    // DOC_END OnCollectionChanged
    protected virtual void OnCollectionChanged(EventArgs e) {
      if ( CollectionChanged != null ) {
        CollectionChanged( this, e );
      }
    }

    internal void OnStyleChanged(EventArgs e) {
      if ( StyleChanged != null ) {
        StyleChanged( this, e );
      }
    }

    internal void OnLayoutChanged(EventArgs e) {
      if ( LayoutChanged != null ) {
        LayoutChanged( this, e );
      }
    }

    #endregion

    #region Public methods

    // DOC_BEGIN Set
    /// <summary>
    /// Sets the contents of this collection from a given collection (replace).
    /// </summary>
    /// <param name="collection">
    /// An array of calendar bar styles.
    /// </param>
    // DOC_END Set
    public void Set(CalendarViewBarStyle[] collection) {
      // InnerList.Clear bypasses OnClear and OnClearComplete, so no unregistering and no clear
      // notification happen here. Only AddRange raises CollectionChanged.
      base.InnerList.Clear();
      this.AddRange(collection);
    }

    // DOC_BEGIN Set1
    /// <summary>
    /// Adds another collection of styles to this collection (replace).
    /// </summary>
    /// <param name="collection">
    /// A collection. 
    /// </param>
    // DOC_END Set1
    public void Set(CalendarViewBarStyleCollection collection) {
      // Same bypass as the array overload.
      base.InnerList.Clear();
      this.AddRange(collection);
    }

    // DOC_BEGIN Add
    /// <summary>
    /// Stores a calendar style within this collection. 
    /// </summary>
    /// <param name="value">
    /// The calendar style to insert.
    /// </param>
    /// <returns>
    /// The zero-based index of the added element, -1 otherwise.
    /// </returns>
    // DOC_END Add
    public int Add(CalendarViewBarStyle value) {
      return base.List.Add(value);
    }

    // DOC_BEGIN AddRange
    /// <summary>
    /// Appends an array of calendar styles to the end of this collection.
    /// </summary>
    /// <param name="value">
    /// The array to append.
    /// </param>
    // DOC_END AddRange
    public void AddRange(CalendarViewBarStyle[] value) {
      // Appending is an insert at Count, so the range hooks run once for the whole array.
      this.InsertRange(Count, value);
    }

    // DOC_BEGIN AddRange1
    /// <summary>
    /// Appends a collection of styles to the end of this collection.
    /// </summary>
    /// <param name="value">
    /// The collection.
    /// </param>
    // DOC_END AddRange1
    public void AddRange(CalendarViewBarStyleCollection value) {
      // Copies into an array sized to value.Count before inserting, so adding a collection to
      // itself appends a snapshot and does not loop over a growing list.
      CalendarViewBarStyle[] calChars = new CalendarViewBarStyle[value.Count];
      value.CopyTo(calChars, 0);
      this.InsertRange(Count, calChars);
    }

    // DOC_BEGIN Contains
    /// <summary>
    /// Whether this collection contains a given calendar style.
    /// </summary>
    /// <param name="value">
    /// The calendar style to look for.
    /// </param>
    /// <returns>
    /// <c>true</c> if the calendar style was found within this collection,
    /// <c>false</c> otherwise.
    /// </returns>
    // DOC_END Contains
    public bool Contains(CalendarViewBarStyle value) {
      return base.List.Contains(value);
    }

    // DOC_BEGIN CopyTo
    /// <summary>
    /// Copies the collection to the specified <see cref="T:System.Array"/>
    /// starting at the specified target index.
    /// </summary>
    /// <param name="array">
    /// The <see cref="T:System.Array"/> to copy the collection into.
    /// </param>
    /// <param name="index">
    /// The zero-based index in <c>array</c> at which copying begins
    /// </param>
    // DOC_END CopyTo
    public void CopyTo(CalendarViewBarStyle[] array, int index) {
      base.List.CopyTo(array, index);
    }

    // DOC_BEGIN IndexOf
    /// <summary>
    /// Returns the index of a <see cref="CalendarViewBarStyle"/>
    /// in a <see cref="CalendarViewBarStyleCollection"/>.
    /// </summary>
    /// <param name="value">
    /// The <see cref="CalendarViewBarStyle"/> to locate.
    /// </param>
    /// <returns>
    /// The index of the <see cref="CalendarViewBarStyle"/> of <c>value</c>
    /// in the <see cref="CalendarViewBarStyleCollection"/>,
    /// if found; <b>-1</b> otherwise.
    /// </returns>
    // DOC_END IndexOf
    public int IndexOf(CalendarViewBarStyle value) {
      return base.List.IndexOf(value);
    }

    // DOC_BEGIN Insert
    /// <summary>
    /// Inserts a <see cref="CalendarViewBarStyle"/>
    /// into the <see cref="CalendarViewBarStyleCollection"/> at the
    /// specified index.
    /// </summary>
    /// <param name="index">
    /// The zero-based index where value should be inserted.
    /// </param>
    /// <param name="value">
    /// The <see cref="CalendarViewBarStyle"/> to insert.
    /// </param>
    // DOC_END Insert
    public void Insert(int index, CalendarViewBarStyle value) {
      base.List.Insert(index, value);
    }

    // DOC_BEGIN Remove
    /// <summary>
    /// Remove a <see cref="CalendarViewBarStyle"/>
    /// from the <see cref="CalendarViewBarStyleCollection"/>.
    /// </summary>
    /// <param name="value">
    /// The <see cref="CalendarViewBarStyle"/> to remove.
    /// </param>
    // DOC_END Remove
    public void Remove(CalendarViewBarStyle value) {
      base.List.Remove(value);
    }

    // DOC_BEGIN RemoveRange
    /// <summary>
    /// Remove a range of <see cref="CalendarViewBarStyle"/>
    /// from the <see cref="CalendarViewBarStyleCollection"/>.
    /// </summary>
    /// <param name="index">
    /// The first index to remove.
    /// </param>
    /// <param name="count">
    /// The number of items to remove.
    /// </param>
    // DOC_END RemoveRange
    public void RemoveRange(int index, int count) {
      // The removed styles are copied out first, so the completion hook can still unregister them
      // after the list has dropped them.
      CalendarViewBarStyle[] styles = new CalendarViewBarStyle[count];
      base.InnerList.CopyTo(index, styles, 0, count);
      this.OnRemoveRange(index, styles);
      base.InnerList.RemoveRange(index, count);
      this.OnRemoveRangeComplete(index, styles);
    }

    // DOC_BEGIN InsertRange
    /// <summary>
    /// Insert an array of <see cref="CalendarViewBarStyle"/>
    /// starting at a given index in the 
    /// <see cref="CalendarViewBarStyleCollection"/>.
    /// </summary>
    /// <param name="index">
    /// The index where the range should be inserted.
    /// </param>
    /// <param name="value">
    /// The <see cref="CalendarViewBarStyle"/> array to insert.
    /// </param>
    // DOC_END InsertRange
    public void InsertRange(int index, CalendarViewBarStyle[] value) {
      // Working on InnerList skips the per-item CollectionBase hooks, so a range raises
      // CollectionChanged once, not once per item.
      this.OnInsertRange(index, value);
      InnerList.InsertRange(index, value);
      this.OnInsertRangeComplete(index, value);
    }

    #endregion

    #region Overridden CollectionBase methods
    protected override void OnClear() {
      if ( this.ListenToStylesModifications )
      {
        // Handlers are unregistered while the items are still in the list to enumerate.
        foreach( CalendarViewBarStyle item in this )
        {
          UnRegisterEvent( item );
        }
      }

      base.OnClear();
    }

    protected override void OnClearComplete() {
      base.OnClearComplete ();
      OnCollectionChanged( EventArgs.Empty );
    }

    protected override void OnInsertComplete(int index, object value) {
      base.OnInsertComplete(index, value);
      if ( this.ListenToStylesModifications)
      {
        // Handlers are registered only while listening is on; OnRemoveComplete and OnSetComplete
        // unregister under the same flag.
        CalendarViewBarStyle style = (CalendarViewBarStyle)value;

        this.RegisterEvent( style );
      }
      OnCollectionChanged( EventArgs.Empty );
    }

    protected override void OnRemoveComplete(int index, object value) {
      if ( this.ListenToStylesModifications)
      {
        CalendarViewBarStyle style = (CalendarViewBarStyle)value;
        this.UnRegisterEvent( style );
      }
      base.OnRemoveComplete (index, value);
      OnCollectionChanged( EventArgs.Empty );
    }

    protected override void OnSetComplete(int index, object oldvalue,
                                          object newvalue) {
      if ( this.ListenToStylesModifications)
      {
        CalendarViewBarStyle style = (CalendarViewBarStyle)oldvalue;
        UnRegisterEvent( style );

        style = (CalendarViewBarStyle)newvalue;
        RegisterEvent( style );
      }
      base.OnSetComplete(index, oldvalue, newvalue);
      OnCollectionChanged( EventArgs.Empty );
    }

    // DOC_BEGIN OnInsertRangeComplete
    /// <summary>
    /// Called during an insertion of a range of <c>CalendarViewBarStyle</c>.
    /// </summary>
    // DOC_END OnInsertRangeComplete
    protected virtual void OnInsertRangeComplete(int index,
                                                 CalendarViewBarStyle[] objects) {
      if ( this.ListenToStylesModifications) {
        foreach (CalendarViewBarStyle style in objects) {
          this.RegisterEvent( style );
        }
      }
      OnCollectionChanged( EventArgs.Empty );
    }

    /// <summary>
    /// A StyleFor or rounding change counts as a layout change. Any other change is a style change.
    /// </summary>
    private void RegisterEvent( CalendarViewBarStyle s )
    {
      s.StyleChanged += new EventHandler(this.StyleHasChanged);
      s.StyleForChanged += new EventHandler(this.LayoutHasChanged);
      s.BarRoundingChanged += new EventHandler(this.LayoutHasChanged);
    }

    private void UnRegisterEvent( CalendarViewBarStyle s )
    {
      s.StyleChanged -= new EventHandler(this.StyleHasChanged);
      s.StyleForChanged -= new EventHandler(this.LayoutHasChanged);
      s.BarRoundingChanged -= new EventHandler(this.LayoutHasChanged);
    }

    // DOC_BEGIN OnRemoveRangeComplete
    /// <summary>
    /// Called during a deletion of a range of <c>CalendarViewBarStyle</c>.
    /// </summary>
    // DOC_END OnRemoveRangeComplete
    protected virtual void OnRemoveRangeComplete(int index,
                                                 CalendarViewBarStyle[]
                                                 objects) {
      if ( this.ListenToStylesModifications) {
        foreach (CalendarViewBarStyle style in objects) {
          this.UnRegisterEvent( style );
        }
      }
      OnCollectionChanged( EventArgs.Empty );
    }

    // DOC_BEGIN OnInsertRange
    /// <summary>
    /// Called during an insertion of a range of <c>CalendarViewBarStyle</c>.
    /// </summary>
    // DOC_END OnInsertRange
    protected virtual void OnInsertRange(int index,
                                         System.Collections.ICollection objects) {
    }

    // DOC_BEGIN CalendarViewBarStyleCollection.OnRemoveRange
    /// <summary>
    /// Called during a deletion of a range of <c>CalendarViewBarStyle</c>.
    /// </summary>
    // DOC_END CalendarViewBarStyleCollection.OnRemoveRange
    protected virtual void OnRemoveRange(int index,
                                         System.Collections.ICollection objects) {
    }
    #endregion
    #region Private fields
    
    private bool _listenToStyleModif;
    #endregion
  }
  #endregion
}

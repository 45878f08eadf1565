using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /// <summary>
  /// A collection of <see cref="ActivityBarStyle"/> instances.
  /// </summary>
  [DesignerSerializer("ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionSerializer", typeof(CodeDomSerializer))]
  public class ActivityBarStyleCollection : CollectionBase
  {
    /// <summary>
    /// Called when something changes in the collection.
    /// </summary>
    /// <remarks>
    /// Components can listen to this event, if they are interested to know if a change
    /// like add, remove, clear happened in the collection.
    /// </remarks>
    public event EventHandler CollectionChanged;

    /// <summary>
    /// Creates an instance of <see cref="ActivityBarStyleCollection"/>.
    /// </summary>
    public ActivityBarStyleCollection()
    {
    }

    /// <summary>
    /// When false, added and removed styles are neither subscribed to nor unsubscribed from, and
    /// changes inside a style raise no CollectionChanged. Toggling it while the collection holds
    /// styles leaves those subscriptions unmatched.
    /// </summary>
    internal bool ListenToStylesModifications
    {
        get
        {
            return _listenToStyleModif;
        }

        set
        {
            _listenToStyleModif = value;
        }
    }

	/// <summary>
	/// Retrieves the element at the specified index.
	/// </summary>
	/// <seealso cref="System.Collections.CollectionBase.Item(System.Int32)">Item</seealso>
	public ActivityBarStyle this[int index] 
	{
		get { return (ActivityBarStyle) List[index]; }
		set { List[index] = value; }
	}

    /// <summary>
    /// Access the element with the specified name.
    /// </summary>
    /// <param name="name">The name to match with.</param>
    /// <returns>The element with the specified name or <see langword="null"/>
    /// if no element with this name is found.</returns>
    public ActivityBarStyle this[string name]
    {
        // Linear search by Name; the first match wins when names repeat.
        get 
        {
          foreach (ActivityBarStyle style in this)
            if (style.Name == name)
              return style;
          return null;
        }
    }

    private void StyleHasChanged(object sender, EventArgs e)
    {
        OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Notifies anyone interested that something changed in the collection.
    /// </summary>
    /// <param name="e">Not used.</param>
    /// <remarks>
    /// Subclasses may want to override this method to add their update of any
    /// internal state corresponding to this collection.
    /// </remarks>
    protected virtual void OnCollectionChanged(EventArgs e)
    {
      if (CollectionChanged != null)
      {
        CollectionChanged(this, e);
      }
    }

    /// <summary>
    /// Adds the elements of the specified array to the end of the collection.
    /// </summary>
    public void Set(ActivityBarStyle[] collection)
    {
      // Clearing InnerList instead of List skips OnClear and OnClearComplete, so old styles keep
      // their StyleChanged handlers and no clear event is raised; AddRange then raises a single
      // CollectionChanged.
      InnerList.Clear();
      AddRange(collection);
    }

    /// <summary>
    /// Adds the elements of the specified collection to the end of the collection.
    /// </summary>
    public void Set(ActivityBarStyleCollection collection)
    {
      InnerList.Clear();
      AddRange(collection);
    }

    /// <summary>
    /// Adds the specified element to the collection.
    /// </summary>
    /// <seealso cref="System.Collections.IList.Add(Object)"/>
    /// <returns>The position at which the element has been inserted.</returns>
    public int Add(ActivityBarStyle value) { return List.Add(value); }

    /// <summary>
    /// Adds the elements of the specified collection to the end of the collection.
    /// </summary>
    public void AddRange(ActivityBarStyle[] value) { InsertRange(Count, value); }

    /// <summary>
    /// Adds the elements of the specified collection to the end of the collection.
    /// </summary>
    public void AddRange(ActivityBarStyleCollection value)
    {
      // Copied to an array first so that passing this collection to its own AddRange does not
      // modify it while it is read.
      ActivityBarStyle[] newobjects = new ActivityBarStyle[value.Count];
      value.CopyTo(newobjects, 0);
      InsertRange(Count, newobjects);
    }

    /// <summary>
    /// Determines whether the collection contains the specified element.
    /// </summary>
    /// <seealso cref="System.Collections.IList.Contains(Object)"/>
    public bool Contains(ActivityBarStyle value) { return List.Contains(value); }

    /// <summary>
    /// Copies the collection items to the specified array.
    /// </summary>
    /// <seealso cref="System.Collections.ICollection.CopyTo(Array, int)">System.Collections.ICollection.CopyTo</seealso>
    public void CopyTo(ActivityBarStyle[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// Searches for the specified element and returns the zero-based index 
    /// of its first occurrence
    /// </summary>
    /// <param name="value">The element to look for.</param>
    /// <returns>The zero-based index of first occurrence of the element; 
    /// -1 if it is not found.</returns>
    /// <seealso cref="System.Collections.IList.IndexOf(Object)"/>
    public int IndexOf(ActivityBarStyle value) { return List.IndexOf(value); }

    /// <summary>
    /// Inserts the specified element into the collection.
    /// </summary>
    /// <seealso cref="System.Collections.IList.Insert(Int32, Object)">IList.Insert</seealso>
    public void Insert(int index, ActivityBarStyle value) { List.Insert(index, value); }

    /// <summary>
    /// Removes the first occurrence of the specified element from the collection.
    /// </summary>
    /// <seealso cref="System.Collections.IList.Remove(Object)"/>
    public void Remove(ActivityBarStyle value) { List.Remove(value); }

    /// <summary>
    /// Removes all elements from a range defined by an index and a count.
    /// </summary>
    public void RemoveRange(int index, int count)
    {
      // Throws when index plus count runs past the end. The removed items are captured before
      // removal so that the pre- and post-removal hooks both receive them.
      ActivityBarStyle[] objects = new ActivityBarStyle[count];
      InnerList.CopyTo(index, objects, 0, count);
      OnRemoveRange(index, objects);
      InnerList.RemoveRange(index, count);
      OnRemoveRangeComplete(index, objects);
    }

    /// <summary>
    /// Inserts the elements of a specified array into the collection at a
    /// specified position.
    /// </summary>
    public void InsertRange(int index, ActivityBarStyle[] value)
    {
      // Ranges go straight to InnerList, so the per-item OnInsert and OnInsertComplete hooks are
      // not called; subscription and notification happen once in OnInsertRangeComplete.
      OnInsertRange(index, value); 
      InnerList.InsertRange(index, value);
      OnInsertRangeComplete(index, value); 
    }

    /// <summary>
    /// Called when the collection is about to be cleared.
    /// </summary>
    protected override void OnClear()
    {
      // Unsubscribes before the base clears, while the items are still enumerable.
      if (ListenToStylesModifications)
      {
        foreach (ActivityBarStyle style in this)
        {
            style.StyleChanged -= new EventHandler(StyleHasChanged);
        }
      }
      base.OnClear();
    }

    /// <summary>
    /// Called after the collection was fully cleared.
    /// </summary>
    protected override void OnClearComplete()
    {
      base.OnClearComplete();
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Called when an item has been inserted in the collection.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      base.OnInsertComplete(index, value);
      if (ListenToStylesModifications)
      {
        ActivityBarStyle newobject = (ActivityBarStyle)value;
        newobject.StyleChanged += new EventHandler(StyleHasChanged); 
      }
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Called when an item has been removed from the collection.
    /// </summary>
    protected override void OnRemoveComplete(int index, object value)
    {
      if (ListenToStylesModifications)
      {
        ActivityBarStyle oldobject = (ActivityBarStyle)value;
        oldobject.StyleChanged -= new EventHandler(StyleHasChanged);
      }
      base.OnRemoveComplete(index, value);
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Called when an item has been replaced with another one in the collection.
    /// </summary>
    protected override void OnSetComplete(int index, object oldvalue, object newvalue)
    {
      if (ListenToStylesModifications)
      {
        ActivityBarStyle oldobject = (ActivityBarStyle)oldvalue;
        oldobject.StyleChanged -= new EventHandler(StyleHasChanged);
        ActivityBarStyle newobject = (ActivityBarStyle)newvalue;
        newobject.StyleChanged += new EventHandler(StyleHasChanged);
      }
      base.OnSetComplete(index, oldvalue, newvalue); 
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Called after a range of items has been inserted.
    /// </summary>
    /// <remarks>Subclasses should override this method and update any
    /// internal state corresponding to this collection.
    /// When overriding, they must call the base implementation.
    /// </remarks>
    ///<seealso cref="OnInsertRange"/>
    protected virtual void OnInsertRangeComplete(int index, ActivityBarStyle[] objects)
    {
      if (ListenToStylesModifications)
      {
        foreach (ActivityBarStyle newobject in objects)
        {
          newobject.StyleChanged += new EventHandler(StyleHasChanged);
		}
      }
      OnCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// Called after a range of items has been removed.
    /// </summary>
    /// <remarks>Subclasses should override this method and update any
    /// internal state corresponding to this collection.
    /// When overriding, they must call the base implementation.
    /// </remarks>
    ///<seealso cref="OnRemoveRange"/>
    protected virtual void OnRemoveRangeComplete(int index, ActivityBarStyle[] objects)
    {
      if (ListenToStylesModifications)
      {
        foreach (ActivityBarStyle oldobject in objects)
        {
          oldobject.StyleChanged -= new EventHandler(StyleHasChanged);
        }
      }
      OnCollectionChanged(EventArgs.Empty);
    }

    // These methods are here to be overridden by derived classes
    /// <summary>
    /// Called when a range of items is about to be inserted.
    /// </summary>
    /// <remarks>Subclasses should override this method and initialize
    /// any internal state corresponding to this collection.
    /// The default implementation does nothing.
    /// </remarks>
    protected virtual void OnInsertRange(int index, ICollection objects)
    {
    }

    /// <summary>
    /// Called when a range of items is about to be removed.
    /// </summary>
    /// <remarks>Subclasses should override this method and update any
    /// internal state corresponding to this collection.
    /// The default implementation does nothing. 
    /// </remarks>
	protected virtual void OnRemoveRange(int index, ICollection objects) 
	{ 
	}

    /// <summary>
    /// Total text lines a row needs: the bar line plus the largest top and largest bottom counts.
    /// For example, styles with top and bottom counts of 2/0 and 1/3 give 1 + 2 + 3 = 6.
    /// </summary>
    internal int NumberOfLines()
    {
        int res = 0;
        int bot = 0;
      foreach (ActivityBarStyle style in this)
      {
        res = Math.Max(style.TopLinesCount, res);
        bot = Math.Max(style.BottomLinesCount, bot);
      }

      return 1 + res + bot;
    }

    internal bool HasTopOrBottomText(IActivity activity, bool top)
    {
      foreach (ActivityBarStyle style in this)
      {
          ActivityBarText topbot = top ? style.TopText : style.BottomText;
          string text = topbot.GetText(activity);
          if(text != null && text.Length > 0)
              return true;
      }
      return false;
    }

	internal int TopLinesCount()
	{
		int res = 0;
		foreach (ActivityBarStyle style in this)
		{
			res = Math.Max(style.TopLinesCount, res);
		}
		return res;
	}

	internal int BottomLinesCount()
	{
		int res = 0;
		foreach (ActivityBarStyle style in this)
		{
			res = Math.Max(style.BottomLinesCount, res);
		}
		return res;
	}

    internal void Paint(Graphics g, ActivityBarStyle.ActivityBarStylePaintContext context)
    {
      // Styles with fewer top lines are shifted down so that all bars in the row share one
      // baseline. For example, with a maximum of 2 top lines, a style with 0 top lines starts 2
      // font heights lower. This reads the sheet's current styles, not necessarily this instance.
      int topLines = context.sheet.ActivityBarStyles.TopLinesCount();
      int verticalPos = context.verticalPos;
      bool isrtl = context.sheet.IsRightToLeft();
      // Styles are painted in collection order, so later styles are drawn over earlier ones.
      foreach (ActivityBarStyle style in this)
      {
          // context.verticalPos is overwritten for each style and is left at the last style's
          // value when the loop ends.
          context.verticalPos = verticalPos + (topLines - style.TopLinesCount) * context.sheet.GetFontHeight();
          context.barBounds = style.GetNormalBarBounds(g, context.Object, context.sheet, context.verticalPos, isrtl);
          if (style.OwnerDraw)
              style.OwnerDrawPaint(g, context);
          else
              style.Paint(g, context);
      }
    }

    internal RectangleF GetBoundsForLinks(Graphics g, IActivity activity, GanttSheet sheet, int yPos)
    {
        int topLines = sheet.ActivityBarStyles.TopLinesCount();
        // The first linkable style with a non-zero-width result supplies the link bounds. With no
        // such style the result is an empty rectangle.
        foreach (ActivityBarStyle style in this)
            if (style.AllowConstraintLinkConnection)
            {
                int iyPos = yPos + (topLines - style.TopLinesCount) * sheet.GetFontHeight();
                RectangleF res = style.GetBarAndSymbolBounds(g, activity, sheet, iyPos);
                if (res.Width != 0)
                    return res;
            }

        return Rectangle.Empty;
    }

    internal ActivityBarStyle.HitTestInfo HitTest(Graphics g, object obj, GanttSheet sheet, int row, int offset, Point point)
    {
      int topLines = sheet.ActivityBarStyles.TopLinesCount();
      int yPos = sheet.GetRowPosition(row) + offset;
      // Searched in reverse paint order, so the topmost drawn interactive style takes the hit.
      for (int i = Count - 1; i >= 0; i--)
      {
          ActivityBarStyle style = this[i];
          if (style.Interactive)
          {
              int iyPos = yPos + (topLines - style.TopLinesCount) * sheet.GetFontHeight();
              ActivityBarStyle.HitTestInfo htinfo = style.OwnerDraw ? style.OwnerDrawHitTest(g, obj, sheet, row, iyPos, point) : style.HitTest(g, obj, sheet, row, iyPos, point);
              if (htinfo.Type != ActivityBarStyle.HitTestType.None)
                  return htinfo;
          }
      }

      return new ActivityBarStyle.HitTestInfo(ActivityBarStyle.HitTestType.None);
    }

    internal RectangleF GetBarAndSymbolBounds(Graphics g, object obj, GanttSheet sheet, int yPos)
    {
      RectangleF res = RectangleF.Empty;
      int first = sheet.ActivityBarStyles.TopLinesCount();
      bool isFirst = true;
      foreach (ActivityBarStyle style in this)
      {
        int iyPos = yPos + (first - style.TopLinesCount) * sheet.GetFontHeight();
        RectangleF r = style.GetBarAndSymbolBounds(g, obj, sheet, iyPos);
        // Empty results are skipped so that the Union does not stretch the bounds to include the
        // origin.
        if ((r.Width != 0) && (r.Height != 0))
        {
            if (isFirst)
            {
                isFirst = false;
                res = r;
            }
            else
            {
                res = RectangleF.Union(res, r);
            }
        }
      }
      return res;
    }

    internal RectangleF GetBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos)
    {
      RectangleF res = RectangleF.Empty;
      int first = sheet.ActivityBarStyles.TopLinesCount();
      bool isFirst = true;
      foreach (ActivityBarStyle style in this)
      {
        int iyPos = yPos + (first - style.TopLinesCount) * sheet.GetFontHeight();
        RectangleF r = style.GetBounds(g, obj, sheet, font, iyPos);
        if ((r.Width != 0) && (r.Height != 0))
        {
          if(isFirst)
          {
            isFirst = false;
            res = r;
          }
          else
          {
            res = RectangleF.Union(res,r);
          }
        }
      }
      return res;
    }

    internal RectangleF GetTextBounds(Graphics g, object obj, GanttSheet sheet, Font font, int yPos, bool top)
    {
      RectangleF res = RectangleF.Empty;
      int first = sheet.ActivityBarStyles.TopLinesCount();
      bool isFirst = true;
      foreach (ActivityBarStyle style in this)
      {
          ActivityBarText topbottom = top ? style.TopText : style.BottomText;
          string content = topbottom.GetText(obj);
          // Only styles with non-empty text on the requested side contribute. If none have text,
          // the result is RectangleF.Empty.
          if(content != null && content.Length > 0)
          {
              int iyPos = yPos + (first - style.TopLinesCount) * sheet.GetFontHeight();
              RectangleF r = style.GetBounds(g, obj, sheet, font, iyPos, false, topbottom);
              if ((r.Width != 0) && (r.Height != 0))
              {
                  if (isFirst)
                  {
                      isFirst = false;
                      res = r;
                  }
                  else
                  {
                      res = RectangleF.Union(res, r);
                  }
              }
          }
      }
      return res;
    }

    private bool _listenToStyleModif;
  }
}

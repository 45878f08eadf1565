/*
 * Implements a doubly linked list of object values behind the non-generic IList interface, with
 * extra operations that work on nodes directly. The list keeps _head, _tail and _count in step.
 * Append, Prepend, InsertBefore and InsertAfter create a LinkedListNode stamped with this list as
 * owner and relink the neighbours through the node's internal setters, and RemoveCell unlinks one
 * node. IList members that take an index walk from the head, so they cost time in proportion to
 * the index, and Insert and RemoveAt then reuse the node operations. Enumeration uses a nested
 * enumerator that follows Next links from First.
 */
namespace ILOG.Views.Internal.Collections
{
  using System;
  using System.Collections;
  using System.ComponentModel;

  /// <summary>
  /// One cell of a LinkedList: a value that can be changed, the list that created it, and previous
  /// and next links that are null at the ends of the chain. Only code in this assembly can change
  /// the links, through SetPrevious and SetNext.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class LinkedListNode
  {
    public LinkedListNode(Object value, LinkedList owner)
    {
      _previous = null;
      _next = null;
      _value = value;
      _owner = owner;
    }

    public object Value
    {
      get { return _value; }
      set { _value = value; }
    }

    /// <summary>
    /// Returned as Object; RemoveCell compares it by reference with the list, so it rejects nodes
    /// created by another list.
    /// </summary>
    public Object Owner
    {
      get { return _owner; }
    }

    public LinkedListNode Previous
    {
      get { return _previous; }
    }

    public LinkedListNode Next
    {
      get { return _next; }
    }

    /// <summary>
    /// Sets only this side of the link. The list calls the matching setter on the neighbour itself,
    /// and both calls are needed to keep Previous and Next consistent.
    /// </summary>
    internal void SetPrevious(LinkedListNode node)
    {
      _previous = node;
    }

    internal void SetNext(LinkedListNode node)
    {
      _next = node;
    }

    // entry links
    LinkedListNode _previous;
    LinkedListNode _next;

    Object _value;
    LinkedList _owner;

  }

  [ EditorBrowsable(EditorBrowsableState.Never)]
  internal class LinkedList : IList
  {
    public LinkedList()
    {
    }

    /// <summary>
    /// Writes the values in list order into the array, starting at arrayIndex. An empty list
    /// returns before any argument is checked. The room check requires array.Length - arrayIndex
    /// &gt;= Count: with a 5-slot array, index 3 and 3 items, 2 &lt; 3, so it throws.
    /// </summary>
    public void CopyTo(Array array, int arrayIndex)
    {
      if (_head == null)
        return;
      if (array == null)
        throw new ArgumentNullException("array", "Non-null array must be passed to CopyTo()");
      if (array.Rank != 1)
        throw new ArgumentException("Arg_RankMultiDimNotSupported");
      if (arrayIndex < 0)
        throw new ArgumentOutOfRangeException("arrayIndex", arrayIndex, "ArgumentOutOfRange_Index");
      if (array.Length - arrayIndex < Count)
        throw new ArgumentException("Argument_InvalidOffLen");

      foreach (object o in this)
        array.SetValue(o, arrayIndex++);
    }
    
    public int Count
    {
      get {return _count;}
    }

    public bool IsSynchronized 
    {
      get { return false; }
    }

    public object SyncRoot 
    {
      get { return this; }
    }

    public bool IsFixedSize 
    {
      get { return false; }
    }

    public bool IsReadOnly 
    {
      get { return false; }
    }

    public object this[int index] 
    {
      // Walks index steps from the head, so reading position n takes n hops; index must be below
      // Count.
      get 
      { 
        if (index >= Count)
          throw new ArgumentOutOfRangeException("index", index, "ArgumentOutOfRange_Index");

        LinkedListNode cell = First;
        for (int i = 0; i < index; i++)
          cell = cell.Next;

        return cell.Value;
      }
      set
      {
        if (index >= Count)
          throw new ArgumentOutOfRangeException("index", index, "ArgumentOutOfRange_Index");

        LinkedListNode cell = First;
        for (int i = 0; i < index; i++)
          cell = cell.Next;
        
        cell.Value = value;
      }
    }

    /// <summary>
    /// Adds at the tail. After Append, Count-1 is the new item's position, so the first Add on an
    /// empty list returns 0.
    /// </summary>
    public int Add(object node)
    {
      Append(node);
      return Count-1;
    }

    public void Clear()
    {
      // Clearing head and tail detaches the whole chain at once.
      _head = _tail = null;
      _count = 0;
    }

    public bool Contains(object value) 
    {
      return !(IndexOf(value) == -1);
    }

    /// <summary>
    /// Returns the zero-based position of the first node whose stored value Equals the argument, or
    /// -1 when none matches. Contains relies on that -1.
    /// </summary>
    public int IndexOf(object value) 
    {
      LinkedListNode cell = _head;
      int i = 0;
      while (cell != null)
      {
        if (cell.Value.Equals(value))
          return i;
        cell = cell.Next;
        i++;
      }
      return -1;
    }

    /// <summary>
    /// Places the value before the item now at index, so the new value takes that index and later
    /// items shift up. Index must be below Count, so adding at the end goes through Add or Append
    /// instead.
    /// </summary>
    public void Insert(int index, object value) 
    {
      if (index >= Count)
        throw new ArgumentOutOfRangeException("index", index, "Must be smaller than IListl.Count");

      LinkedListNode cell = _head;
      for (int i = 0; i < index; i++)
        cell = cell.Next;

      InsertBefore(cell, value);
    }

    /// <summary>
    /// Removes only the first matching node, comparing as IndexOf does. A value that is not in the
    /// list leaves the list unchanged.
    /// </summary>
    public void Remove(object value) 
    {
      LinkedListNode cell = _head;
      while (cell != null)
      {
        if (cell.Value.Equals(value))
        {
          RemoveCell(cell);
          return;
        }
        cell = cell.Next;
      }
    }

    public void RemoveAt(int index) 
    {
      if (index >= Count)
        throw new ArgumentOutOfRangeException("index", index, "Must be smaller than IListl.Count");

      LinkedListNode cell = _head;
      for (int i = 0; i < index; i++)
        cell = cell.Next;

      RemoveCell(cell);
    }

    public IEnumerator GetEnumerator() 
    {
      return new LinkedListEnumerator(this);
    }

    /// <summary>
    /// An empty list (null head) makes the new node both head and tail; otherwise the node is
    /// linked after the old tail. Returns the node so callers can later pass it to InsertBefore,
    /// InsertAfter or RemoveCell.
    /// </summary>
    public LinkedListNode Append(object value)
    {
      LinkedListNode tmp = new LinkedListNode(value, this);
      if (_head == null)
        _head = tmp;
      else
      {
        _tail.SetNext(tmp);
        tmp.SetPrevious(_tail);
      }
      _tail = tmp;
      _count++;
      return tmp;
    }

    /// <summary>
    /// Mirror of Append: a null tail means the list is empty, so the new node becomes the tail as
    /// well as the head.
    /// </summary>
    public LinkedListNode Prepend(object value)
    {
      LinkedListNode tmp = new LinkedListNode(value, this);
      if (_tail == null)
        _tail = tmp;
      else
      {
        _head.SetPrevious(tmp);
        tmp.SetNext(_head);
      }
      _head = tmp;
      _count++;
      return tmp;
    }

    /// <summary>
    /// before must be a non-null node of this list. The new node takes over before's old
    /// predecessor; if there was none, before was the head, so the new node becomes the head. The
    /// tail never changes here, because before stays after the new node.
    /// </summary>
    public LinkedListNode InsertBefore(LinkedListNode before, object value)
    {
      LinkedListNode node = new LinkedListNode(value, this);
      LinkedListNode beforePrevious = before.Previous;
      node.SetNext(before);
      node.SetPrevious(beforePrevious);
      before.SetPrevious(node);
      if (beforePrevious != null)
        beforePrevious.SetNext(node);
      else
        _head = node;
      
      _count++;
      return node;
    }

    /// <summary>
    /// Mirror of InsertBefore: with no successor, after was the tail, so the new node becomes the
    /// tail; the head never changes.
    /// </summary>
    public LinkedListNode InsertAfter(LinkedListNode after, object value)
    {
      LinkedListNode node = new LinkedListNode(value, this);
      LinkedListNode afterNext = after.Next;
      node.SetNext(afterNext);
      node.SetPrevious(after);
      after.SetNext(node);
      if (afterNext != null)
        afterNext.SetPrevious(node);
      else
        _tail = node;
      _count++;
      return node;
    }

    /// <summary>
    /// Rejects a null node, an empty list and a node owned by another list. It then unlinks the
    /// node in one of four cases: the only node, the head, the tail, or an interior node.
    /// </summary>
    public void RemoveCell(LinkedListNode node)
    {
      if (node == null)
        throw new Exception("Attempt to remove null node");
      if (_head == null)
        throw new Exception("Attempt to remove node from empty list");
      if (node.Owner != this)
        throw new Exception("Attempt to remove node which does not exist in list");

      // unlink the node from the previous & next
      LinkedListNode previous = node.Previous, next = node.Next;

      // first we handle singleton list case
      if (node == _head && node == _tail)
        _head = _tail = null;
      // then other boundary cases
      else if (node == _head)
      {
        // The second node becomes the head and its back link is cleared. next cannot be null here,
        // because the node was not also the tail.
        _head = next;
        _head.SetPrevious(null);
      }
      else if (node == _tail)
      {
        // The node before the tail becomes the new tail and its forward link is cleared. previous
        // cannot be null here, because the node was not also the head.
        _tail = previous;
        _tail.SetNext(null);
      }
      // lastly adjacent cell
      else
      {
        // An interior node has both neighbours, and they are linked to each other directly.
        next.SetPrevious(previous);
        previous.SetNext(next);
      }
      // The count drops only after a successful unlink; every error path above throws first.
      _count--;
    }

    public LinkedListNode First
    {
      get {return _head;}
    }


    public LinkedListNode Last
    {
      get {return _tail;}
    }


    /// <summary>
    /// Invariant kept by every mutator: _head and _tail are both null exactly when the list is
    /// empty, and _count equals the number of nodes reachable from _head.
    /// </summary>
    int _count = 0;
    LinkedListNode _head = null;
    LinkedListNode _tail = null;

    /// <summary>
    /// Walks the live list. _current null with _EOF false means the enumerator is before the first
    /// item. _EOF true means the end has been passed, and MoveNext then keeps returning false until
    /// Reset.
    /// </summary>
    class LinkedListEnumerator : IEnumerator
    {
      public LinkedListEnumerator (LinkedList list)
      {
        _list = list;
        _current = null;
        _EOF = false;
      }

      public object Current
      {
        get { return _current.Value; }
      }

      public bool MoveNext()
      {
        if (_EOF)
          return false;

        if (_current == null)
          _current = _list.First;
        else
          _current = _current.Next;

        // Assigns and tests in one step: reaching a null Next sets _EOF, so later calls stop at
        // the check above.
        if (_EOF = _current == null)
          return false; // EOF

        return true;
      }
 
      public void Reset()
      {
        _current = null;
        _EOF     = false;
      }

      LinkedList _list;
      LinkedListNode _current;
      bool _EOF;
    }
  }
}

// Stand-in for Northwoods.Go (GoDiagram): the document, its layers and the enumerators over
// them. Only the members the packing grid (015 PackingGridControl) uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Northwoods.Go
{
    /// <summary>
    /// The objects shown by a view, kept in layers painted bottom to top. A new document has one
    /// layer, Default. Changes are reported through Changed so that views repaint.
    /// </summary>
    public class GoDocument
    {
        private readonly GoLayerCollection _layers;
        private bool _maintainsPartID;
        private bool _fixedSize;

        public GoDocument()
        {
            _layers = new GoLayerCollection(this);
        }

        public event EventHandler Changed;

        public GoLayerCollection Layers
        {
            get { return _layers; }
        }

        /// <summary>Whether the document keeps part identifiers for its nodes (kept as a setting).</summary>
        public bool MaintainsPartID
        {
            get { return _maintainsPartID; }
            set { _maintainsPartID = value; }
        }

        /// <summary>Whether the document keeps its size as objects are added (the views here do not scroll).</summary>
        public bool FixedSize
        {
            get { return _fixedSize; }
            set { _fixedSize = value; }
        }

        public void Add(GoObject obj)
        {
            _layers.Default.Add(obj);
        }

        /// <summary>Removes a top-level object from its layer; views drop it from their selections.</summary>
        public void Remove(GoObject obj)
        {
            if (obj != null && obj.Layer != null && obj.Layer.Document == this)
            {
                obj.Layer.Remove(obj);
            }
        }

        /// <summary>Every top-level object, bottom layer first. The enumerator works on a copy, so objects may be removed meanwhile.</summary>
        public GoLayerCollectionObjectEnumerator GetEnumerator()
        {
            List<GoObject> all = new List<GoObject>();
            foreach (GoLayer layer in _layers)
            {
                all.AddRange(layer.Objects);
            }
            return new GoLayerCollectionObjectEnumerator(all);
        }

        internal event Action<GoObject> ObjectRemoved;

        internal void RaiseRemoved(GoObject obj)
        {
            Action<GoObject> handler = ObjectRemoved;
            if (handler != null)
            {
                handler(obj);
            }
            RaiseChanged();
        }

        internal void RaiseChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>One layer of a document: its top-level objects in painting order.</summary>
    public class GoLayer
    {
        private readonly List<GoObject> _objects = new List<GoObject>();

        internal GoLayer(GoDocument document)
        {
            Document = document;
            AllowSelect = true;
            AllowLink = true;
            AllowCopy = true;
            AllowDelete = true;
        }

        public GoDocument Document { get; private set; }

        public object Identifier { get; set; }

        public bool AllowSelect { get; set; }

        public bool AllowLink { get; set; }

        public bool AllowCopy { get; set; }

        public bool AllowDelete { get; set; }

        internal List<GoObject> Objects
        {
            get { return _objects; }
        }

        public void Add(GoObject obj)
        {
            if (obj == null || obj.Layer == this)
            {
                return;
            }
            if (obj.Layer != null)
            {
                obj.Layer.Remove(obj);
            }
            obj.Layer = this;
            _objects.Add(obj);
            Document.RaiseChanged();
        }

        public void Remove(GoObject obj)
        {
            if (obj != null && _objects.Remove(obj))
            {
                obj.Layer = null;
                Document.RaiseRemoved(obj);
            }
        }
    }

    /// <summary>The layers of a document, bottom first.</summary>
    public class GoLayerCollection : IEnumerable<GoLayer>
    {
        private readonly List<GoLayer> _layers = new List<GoLayer>();
        private readonly GoDocument _document;
        private readonly GoLayer _default;

        internal GoLayerCollection(GoDocument document)
        {
            _document = document;
            _default = new GoLayer(document);
            _layers.Add(_default);
        }

        public GoLayer Default
        {
            get { return _default; }
        }

        /// <summary>The lowest layer, painted first.</summary>
        public GoLayer Bottom
        {
            get { return _layers[0]; }
        }

        public GoLayer CreateNewLayerBefore(GoLayer dest)
        {
            GoLayer layer = new GoLayer(_document);
            int index = dest != null ? _layers.IndexOf(dest) : -1;
            _layers.Insert(index < 0 ? 0 : index, layer);
            return layer;
        }

        public IEnumerator<GoLayer> GetEnumerator()
        {
            return _layers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Walks a copy of a document's top-level objects.</summary>
    public class GoLayerCollectionObjectEnumerator : IEnumerator<GoObject>
    {
        private readonly List<GoObject> _items;
        private int _index = -1;

        internal GoLayerCollectionObjectEnumerator(List<GoObject> items)
        {
            _items = items;
        }

        public GoObject Current
        {
            get { return _index >= 0 && _index < _items.Count ? _items[_index] : null; }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            if (_index < _items.Count)
            {
                _index++;
            }
            return _index < _items.Count;
        }

        public void Reset()
        {
            _index = -1;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Walks a copy of a collection (a selection), in either direction.</summary>
    public class GoCollectionEnumerator : GoLayerCollectionObjectEnumerator
    {
        internal GoCollectionEnumerator(IEnumerable<GoObject> items, bool forward)
            : base(Copy(items, forward))
        {
        }

        private static List<GoObject> Copy(IEnumerable<GoObject> items, bool forward)
        {
            List<GoObject> copy = new List<GoObject>(items);
            if (!forward)
            {
                copy.Reverse();
            }
            return copy;
        }
    }
}

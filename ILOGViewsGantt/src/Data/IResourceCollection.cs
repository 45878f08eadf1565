using System.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// An ordered collection of resources: the top-level resources of a model or the children
    /// of a resource.
    /// </summary>
    public interface IResourceCollection : ICollection
    {
        /// <summary>The parent resource, or null for the top-level resources.</summary>
        IResource Resource { get; }

        /// <summary>The model of the resources.</summary>
        IGanttModel GanttModel { get; }

        /// <summary>Gets the resource at an index.</summary>
        IResource this[int index] { get; }

        int Add(IResource resource);
        void AddRange(IResource[] resources);
        void Insert(int index, IResource resource);
        void InsertRange(int index, IResource[] resources);
        bool Contains(IResource resource);
        int IndexOf(IResource resource);
        void Remove(IResource resource);
        void RemoveAt(int index);
        void RemoveRange(int index, int count);
        void Clear();
    }
}

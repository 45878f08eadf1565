using System;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Tells whether a property of a model item is written by the serializers and whether its
    /// changes are observed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class GanttPropertyAttribute : Attribute
    {
        private bool _streamable;
        private bool _observable;

        public GanttPropertyAttribute(bool streamable)
            : this(streamable, true)
        {
        }

        public GanttPropertyAttribute(bool streamable, bool observable)
        {
            _streamable = streamable;
            _observable = observable;
        }

        /// <summary>Whether the property is written by the serializers.</summary>
        public bool Streamable
        {
            get { return _streamable; }
        }

        /// <summary>Whether the changes of the property are observed.</summary>
        public bool Observable
        {
            get { return _observable; }
        }
    }

    /// <summary>
    /// Describes a parameter of a function offered to expressions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class FunctionDescriptionParameterAttribute : Attribute
    {
        private string _name;
        private string _description;

        public FunctionDescriptionParameterAttribute(string name, string description)
        {
            _name = name;
            _description = description;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Description
        {
            get { return _description; }
        }
    }

    /// <summary>
    /// Describes the result of a function offered to expressions.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionDescriptionReturnAttribute : Attribute
    {
        private string _description;

        public FunctionDescriptionReturnAttribute(string description)
        {
            _description = description;
        }

        public string Description
        {
            get { return _description; }
        }
    }
}

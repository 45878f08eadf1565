using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Declares the type of the value editor to use when editing the value
    /// using a <see cref="TreeTable"/>.
    /// You can use this attribute to indicate which kind of editor
    /// you want to use in case the default heuristics fail:
    /// <code>
    ///   [TreeTableEditor("ILOG.Views.Windows.Forms.DateTimeValueEditor, ILOG.Views.Windows.Forms.4.0")]
    ///   public DateTime Timestamp {
    ///      get { return _ts; }
    ///      set { _ts = value; }
    ///   }
    /// </code>
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TreeTableEditorAttribute : Attribute
    {
        string _typeName;

        /// <summary>
        /// Creates a new instance of a <see cref="TreeTableEditorAttribute"/>
        /// with the <paramref name="type"/> of the value editor.
        /// The <paramref name="type"/> must extend
        /// <see cref="ITreeTableCellEditor"/> and must have a
        /// parameterless constructor.
        /// </summary>
        public TreeTableEditorAttribute(Type type)
            : this(type.AssemblyQualifiedName)
        { }

        /// <summary>
        /// Creates a new instance of a <see cref="TreeTableEditorAttribute"/>
        /// with the fully qualified <paramref name="typeName"/> of the
        /// value editor.
        /// The type must extend <see cref="ITreeTableCellEditor"/> and
        /// must have a parameterless constructor.
        /// </summary>
        public TreeTableEditorAttribute(string typeName)
        {
            this._typeName = typeName;
        }
        
        /// <summary>
        /// Gets the fully qualified name of the type of the value editor.
        /// </summary>
        public string TypeName
        {
            get
            { return _typeName; }
        }

        internal ITreeTableCellEditor CreateEditor()
        {
            // A name that cannot be resolved gives null rather than throwing, so the caller falls
            // back to another editor.
            Type type = Type.GetType(this._typeName);
            if (type == null)
            {
                return null;
            }
            // Types implementing the editor interface are created directly; GenericValueEditor
            // types are wrapped in DefaultTreeTableCellEditor.
            if (typeof(ITreeTableCellEditor).IsAssignableFrom(type))
            {
                ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
                // No parameterless constructor means no editor, not an exception.
                if (ctor == null)
                {
                    return null;
                }
                return (ITreeTableCellEditor)ctor.Invoke(null);
            }
            else if (typeof(GenericValueEditor).IsAssignableFrom(type))
            {
                ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
                if (ctor == null)
                {
                    return null;
                }
                GenericValueEditor genericValueEditor
                    = (GenericValueEditor)ctor.Invoke(null);
                if (genericValueEditor == null)
                {
                    return null;
                }
                return new DefaultTreeTableCellEditor(genericValueEditor);
            }
            // Any other type yields no editor.
            return null;
        }
    }
}

using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security;

using ILOG.Views.Windows;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
    // DOC_BEGIN GanttTable
    /// <summary>
    /// This class implements a table that displays hierarchical data from
    /// a <see cref="IGanttModel"/>.
    /// </summary>
    /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable:top"]/summary' />
    /// <seealso cref="IGanttModel"/>
    /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable:top"]/seealso' />
    [Designer( "ILOG.Views.Gantt.Windows.Forms.Design.GanttTableDesigner" )]
    [DefaultProperty( "GanttModel" )]
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    public abstract class GanttTable: TreeTable, IGanttRowController
    {
        // DOC_END GanttTable

        #region Abstract methods

        /// <summary>
        /// Creates an ITreeModel instance adapted to the gantt model
        /// that the tree table controls.
        /// </summary>
        protected abstract ITreeModel CreateTreeModel( IGanttModel ganttModel );
        
        #endregion

        
        #region Public methods

        /// <summary>
        /// Moves the node at the specified index and all subsequent
        /// nodes in the same parent node.
        /// </summary>
        /// <param name="node">The node to be moved.</param>
        /// <param name="newParent">The new parent of the node.</param>
        /// <param name="index">The new index of the node.</param>
        protected abstract void MoveNode( object node,
                                          object newParent,
                                          int index );

        /// <summary>
        /// Removes all selected rows in this table.
        /// </summary>
        public abstract void RemoveSelectedRows();

        /// <summary>
        /// Cuts the current table selection to the clipboard.
        /// </summary>
        public abstract void CutToClipboard();
        
        /// <summary>
        /// Copies the current table selection to the clipboard.
        /// </summary>
        public abstract void CopyToClipboard();
        
        /// <summary>
        /// Pastes the clipboard content to the table.
        /// </summary>
        public abstract void PasteFromClipboard();
        
        #endregion
    
        /// <summary>
        /// Never null once construction finishes: the constructor goes through the GanttModel
        /// setter, which puts a SimpleGanttModel in place of null.
        /// </summary>
        private IGanttModel _ganttModel = null;

        #region Events
        
        // DOC_BEGIN GanttModelChanged
        /// <event file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.GanttModelChanged.event:top"]'/>
        [Description("Occurs when the GanttModel property has changed on the control.")]
        [Category("Property Changed")]
        // DOC_END GanttModelChanged

        public event EventHandler GanttModelChanged;

        // DOC_BEGIN GanttModelChanging
        /// <event file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.GanttModelChanging.event:top"]'/>
        [Description("Occurs when the GanttModel property is changing on the control.")]
        [Category("Property Changed")]
        // DOC_END GanttModelChanging

        public event EventHandler GanttModelChanging;

        #endregion

        #region Protected constructors & destructors
        /// <summary>
        /// The default constructor of <c>GanttTable</c>.
        /// </summary>
        protected GanttTable(): this( (IGanttModel)null ) {}
        
        /// <summary>
        /// Constructor that takes a model argument.
        /// </summary>
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.GanttTable.IGanttModel.init:top"]/summary' />
        protected GanttTable( IGanttModel model ): this( model, true ) {}

        /// <summary>
        /// True while the current model is the default one created here. ShouldSerializeGanttModel
        /// reads it so the designer does not write that default model into generated code.
        /// </summary>
        private bool _defaultGanttModel = true;
        
        // Internal constructor of GanttTable
        internal GanttTable( IGanttModel model, bool checkLicense ):
            base(checkLicense)
        {
            // Assigns through the property rather than the field so that null becomes a default
            // model, the Disposed hook is attached, the tree model is built and both change events
            // are raised. This runs the abstract CreateTreeModel before the derived constructor
            // body has run.
            GanttModel =  model;
        }
        
        /// <summary>
        /// Overrides the <c>Dispose</c> method of
        /// <see cref="T:ILOG.Views.Windows.Forms.Sheet"/>.
        /// </summary>
        /// <param name="disposing">
        /// <c>true </c>if resources should be disposed, <c>false </c> if not.
        /// </param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // Unhooks from a component model so that disposing the model later does not call
                // DetachGanttModel on this disposed table.
                if ( _ganttModel is IComponent )
                {
                    ((IComponent)_ganttModel).Disposed
                        -= new EventHandler( DetachGanttModel );
                }
                // Listeners get GanttModelChanging before the model goes away. The replacement
                // SimpleGanttModel is not hooked, and the tree model is not rebuilt from it.
                OnGanttModelChanging( EventArgs.Empty );
                _ganttModel = new SimpleGanttModel();
            }
            base.Dispose( disposing );
        }
        #endregion


        #region Public operations and properties
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.TreeModel.getter.ITreeModel.init:top"]/summary' />
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.TreeModel.getter.ITreeModel.init:top"]/seealso' />
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        public new ITreeModel TreeModel
        {
            get
            {
                return base.TreeModel;
            }
        }
    
        // DOC_BEGIN GanttModel
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.GanttModel.getter.IGanttModel.init:top"]/summary' />
        [Description( "The Gantt data model that contains the data to display "
                      +"in the table." )]
        [Category("Data")]
        public IGanttModel GanttModel
        {
            // DOC_END GanttModel

            get
            {
                return _ganttModel;
            }
            set
            {
                // The null test lets the first assignment run even when value is null. After that,
                // assigning the same instance does nothing. Assigning null twice is not ignored,
                // though: the field then holds a default model, which differs from null, so each
                // null assignment creates a fresh SimpleGanttModel.
                if ( _ganttModel == null || _ganttModel != value )
                {
                    if ( _ganttModel is IComponent )
                    {
                        ((IComponent)_ganttModel).Disposed
                            -= new EventHandler( DetachGanttModel );
                    }
                    // Decided from the caller's value, before null is replaced by the default
                    // model.
                    _defaultGanttModel = ( value == null );
                    if ( _defaultGanttModel )
                    {
                        value = new SimpleGanttModel( );
                    }
                    // Raised before the field changes, so handlers still read the outgoing model.
                    OnGanttModelChanging( EventArgs.Empty );
                    _ganttModel = value;
                    if ( _ganttModel is IComponent )
                    {
                        ((IComponent)_ganttModel).Disposed
                            += new EventHandler( DetachGanttModel );
                    }
                    // The tree model is rebuilt before GanttModelChanged, so handlers of that
                    // event see a TreeModel that matches the new GanttModel.
                    base.TreeModel = CreateTreeModel( _ganttModel );
                    OnGanttModelChanged( EventArgs.Empty );
                }
            }
        }
        /// <summary>
        /// When a component model is disposed, the table falls back to a fresh default model
        /// instead of keeping the disposed one.
        /// </summary>
        void DetachGanttModel( object sender, EventArgs e )
        {
            GanttModel = null;
        }

        /// <summary>
        /// Designer convention, found by name: only a model the user assigned is serialized.
        /// </summary>
        internal bool ShouldSerializeGanttModel()
        {
            return ! _defaultGanttModel;
        }

        /// <summary>
        /// Designer convention, found by name: Reset assigns null, which installs a new default
        /// model.
        /// </summary>
        internal void ResetGanttModel()
        {
            GanttModel = null;
        }
        
        // DOC_BEGIN RowFilter
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.RowFilter.IRowFilter.init:top"]/summary' />
        [Description("A filter expression to show subsets of rows "
                     +"depending on their column values.")]
        [DefaultValue( "" )]
        [Localizable( true )]
        [Category("Data")]
        public string RowFilter
        {
            // DOC_END RowFilter

            get
            {
                // Only a DefaultRowFilter carries text. Any other filter, such as one installed
                // through SetRowFilter, reads here as an empty string.
                if ( TreeModelView.RowFilter is DefaultRowFilter )
                {
                    return ((DefaultRowFilter)TreeModelView.RowFilter).Filter;
                }
                return string.Empty;
            }
            set
            {
                // Null is rejected. The empty string is the way to clear the filter.
                if ( value == null )
                {
                    throw new ArgumentNullException("RowFilter");
                }
                // Assigning the current text again leaves the view alone.
                if ( value != RowFilter )
                {
                    // An empty string resets the view rather than installing an empty filter
                    // expression.
                    if ( value.Length == 0 )
                    {
                        TreeModelView.ResetView();
                    }
                    else if ( TreeModelView.RowFilter is DefaultRowFilter )
                    {
                        ((DefaultRowFilter)TreeModelView.RowFilter).Filter
                            = value;
                    }
                    else
                    {
                        // Any other filter type is replaced with a new DefaultRowFilter.
                        TreeModelView.RowFilter
                            = new DefaultRowFilter( value );
                    }
                }
            }
        }

        // DOC_BEGIN SetRowFilter
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SetRowFilter.IRowFilter.init:top"]/summary' />
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.RowFilter.IRowFilter.init:top"]/summary' />
        public void SetRowFilter( IRowFilter filter )
        {
            // DOC_END SetRowFilter

            TreeModelView.RowFilter = filter;
        }

        // DOC_BEGIN SetRowGroup
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SetRowGroup.IRowGroup.init:top"]/summary' />
        public void SetRowGroup( IRowGroup group )
        {
            // DOC_END SetRowGroup

            TreeModelView.RowGroup = group;
        }
        
        // DOC_BEGIN NeedsMapping
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.NeedsMapping.getter.bool.init:top"]/summary' />
        [Browsable( false )]
        public bool NeedsMapping
        {
            // DOC_END NeedsMapping

            get
            {
                return TreeModelView.NeedsMapping;
            }
        }

        // DOC_BEGIN ResetView
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.ResetView.System.Void.init:top"]/summary' />
        public void ResetView()
        {
            // DOC_END ResetView

            TreeModelView.ResetView();
        }

        // DOC_BEGIN SortRows
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SortRows.System.object_string_bool_int.init:top"]/summary' />
        public void SortRows( object node,
                              string mappingName,
                              bool ascending,
                              int depth )
        {
            // DOC_END SortRows

            TreeModelView.SortRows( node, mappingName, ascending, depth );
        }

        // DOC_BEGIN SortRows1
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SortRows1.System.string_bool.init:top"]/summary' />
        public void SortRows( string mappingName, bool ascending )
        {
            // DOC_END SortRows1

            TreeModelView.SortRows( null, mappingName, ascending, -1 );
        }

        // DOC_BEGIN SortRows2
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SortRows2.System.object_System.Collections.ICompare_int.init:top"]/summary' />
        public void SortRows( object node,
                              IComparer comparer,
                              int depth )
        {
            // DOC_END SortRows2

            TreeModelView.SortRows( node, comparer, depth );
        }

        // DOC_BEGIN SortRows3
        /// <include file='Internal/code-doc/generated/GanttTable.cs.xml' path='doc/codeDoc[@id="GanttTable.SortRows3.System.Collections.IComparer.init:top"]/summary' />
        public void SortRows( IComparer comparer )
        {
            // DOC_END SortRows3

            TreeModelView.SortRows( null, comparer, -1 );
        }

        // DOC_BEGIN OnGanttModelChanged
        /// <summary>
        /// Invoked when the <see cref="GanttModel"/> property has changed.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains
        /// the event data.</param>
        // DOC_END OnGanttModelChanged

        protected virtual void OnGanttModelChanged( EventArgs e )
        {
            if ( GanttModelChanged != null )
            {
                GanttModelChanged( this, e );
            }
        }

        // DOC_BEGIN OnGanttModelChanging
        /// <summary>
        /// Invoked when the <see cref="GanttModel"/> property is changing.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs" /> that contains
        /// the event data.</param>
        // DOC_END OnGanttModelChanging

        protected virtual void OnGanttModelChanging( EventArgs e )
        {
            if ( GanttModelChanging != null )
            {
                GanttModelChanging( this, e );
            }
        }

        /// <summary>
        /// Invoked when the row controller is changed.
        /// </summary>
        /// <param name="e">the event arguments.</param>
        protected override void OnRowControllerChanged(
                                    RowControllerChangeEventArgs e )
        {
            base.OnRowControllerChanged( e );
        }

        // DOC_BEGIN IndentNode
        /// <summary>
        /// Makes a node the last child of its preceding sibling.
        /// </summary>
        /// <remarks>
        /// <p>This action first checks if the selected node has a preceding
        /// sibling (if not, it does nothing).</p>
        /// <p>If the selected node does have one, the selected node's
        /// parent is replaced by the selected node's preceding sibling.</p>
        /// </remarks>
        /// <param name="node">The node to be indented.</param>
        // DOC_END IndentNode

        public void IndentNode( object node )
        {
            object parent = GetParent( node );
            int childIndex = GetIndexOfChild( parent, node );
            // Index 0 means there is no preceding sibling, so the call does nothing.
            if ( childIndex != 0 )
            {
                object prevSibling = GetChild( parent, childIndex-1 );

                // Selection and current-row state are captured before the move, because the move
                // shifts row indices.
                int iRow = IndexOfRow( node );
                bool selected = iRow != -1 ? IsSelected( iRow ) : false;
                bool current = ( CurrentRow == iRow );

                // The node is appended as the last child of its preceding sibling.
                MoveNode( node,
                          prevSibling,
                          GetChildCount( prevSibling ) );

                // That sibling may be collapsed. Ancestors are expanded upward until the node has
                // a visible row.
                parent = node;
                while ( ! IsRowVisible( parent ) )
                {
                    parent = GetParent( parent );
                    ExpandRow( parent );
                }
                // Looked up again because the row index changed with the move.
                iRow = IndexOfRow( node );
                if ( iRow != -1 )
                {
                    if ( selected )
                    {
                        SetSelected( iRow, true );
                    }
                    if ( current )
                    {
                        CurrentRow = iRow; 
                    }
                    EnsureRowVisible( iRow );
                }
            }
        }

        // DOC_BEGIN OutdentNode
        /// <summary>
        /// Moves a node to its parent's level.
        /// </summary>
        /// <param name="node">The node to be outdented.</param>
        // DOC_END OutdentNode

        public void OutdentNode( object node )
        {
            object parent = GetParent( node );
            // A node with no parent cannot be outdented, so the call does nothing.
            if ( parent == null )
            {
                return;
            }
            // Taken before the move. The siblings that followed the node will become its children.
            int childIndex = GetIndexOfChild( parent, node );
            object grandParent = GetParent( parent );
            int parentIndex = GetIndexOfChild( grandParent, parent );

            // Placed in the grandparent directly after its former parent.
            MoveNode( node, grandParent, parentIndex+1 );
            // Each move takes a child out of the parent, so the same index keeps pointing at the
            // next sibling. For example, if the parent holds A, B, C, D and B is outdented, B goes
            // after the parent and then C and D become B's last children, in that order.
            while ( childIndex < GetChildCount( parent ) )
            {
                MoveNode( GetChild( parent, childIndex ),
                          node,
                          GetChildCount( node ) );
            }
            int iRow = IndexOfRow( node );
            if ( iRow != -1 )
            {
                EnsureRowVisible( iRow );
            }
        }

        // DOC_BEGIN MoveUp
        /// <summary>
        /// Moves a node to its preceding sibling.
        /// </summary>
        /// <remarks>
        /// <p>This action first checks if the selected node has a preceding
        /// sibling (if not, it does nothing).</p>
        /// <p>If the selected node does have one, the selected node and its
        /// subtree are moved above their preceding sibling in the model.
        /// </p>
        /// </remarks>
        /// <param name="node">The node to move.</param>
        /// <seealso cref="MoveDown(object)"/>
        // DOC_END MoveUp

        public void MoveUp( object node )
        {
            object parent = GetParent( node );
            int childIndex = GetIndexOfChild( parent, node );
            // Index 0 has no preceding sibling to move above, so the call does nothing.
            if ( childIndex != 0 )
            {
                MoveNode( node, parent, childIndex - 1 );
                // The variable is reused: it now holds the node's row index, which is -1 if the
                // row is not shown.
                childIndex = IndexOfRow( node );
                if ( childIndex != -1 )
                {
                    EnsureRowVisible( childIndex );
                }
            }
        }

        // DOC_BEGIN MoveDown
        /// <summary>
        /// Moves a node to its following sibling.
        /// </summary>
        /// <remarks>
        /// <p>This action first checks if the selected node has a following
        /// sibling (if not, it does nothing).</p>
        /// <p>If the selected node does have one, the selected node and its
        /// subtree are moved below their following sibling in the model.</p>
        /// </remarks>
        /// <param name="node">The node to move.</param>
        /// <seealso cref="MoveUp(object)"/>
        // DOC_END MoveDown

        public void MoveDown( object node )
        {
            object parent = GetParent( node );
            int childIndex = GetIndexOfChild( parent, node );
            // The last child has no following sibling, so the call does nothing.
            if ( childIndex < GetChildCount( parent ) - 1 )
            {
                MoveNode( node, parent, childIndex + 1 );
                childIndex = IndexOfRow( node );
                if ( childIndex != -1 )
                {
                    EnsureRowVisible( childIndex );
                }
            }
        }
        #endregion
    }
}

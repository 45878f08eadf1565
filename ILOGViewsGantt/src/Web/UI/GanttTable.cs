using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Web.UI;
using ILOG.Views.Internal;
using WF = ILOG.Views.Gantt.Windows.Forms;
using WF2 = ILOG.Views.Windows.Forms;


namespace ILOG.Views.Gantt.Web.UI
{
	/// <summary>
	/// A Web interactive table specialized for Gantt charts.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This table is the abstract base class of <see cref="ReservationTable"/>,
	/// but you may directly use <see cref="ReservationTable"/>.
	/// </para>
	/// <para>
	/// You can pass an <see cref="IGanttModel"/> to the table. A Gantt data
	/// model is natively a tree model, but it contains more information on
	/// resources, activities and reservations.
	/// </para>
	/// </remarks>
	[DefaultProperty("GanttModel"),
	Designer("ILOG.Views.Gantt.Web.UI.Design.GanttTableDesigner"),
	LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
	public abstract class GanttTable : ILOG.Views.Web.UI.TreeTable, IGanttRowController
	{
		internal GanttTable(WF.GanttTable table) : base(table)
		{
			_innerControl = table;
			_innerControl.UseCompatibleTextRendering = true;
			// Model change events are re-raised with this Web control as sender.
			InnerControl.GanttModelChanging += new System.EventHandler(GanttModelIsChanging);
			InnerControl.GanttModelChanged += new System.EventHandler(GanttModelHasChanged);
		}

		/// <summary>
		/// Gets the control wrapped by this Gantt table.
		/// </summary>
		internal new WF.GanttTable InnerControl
		{
			get
			{
				// The handle is created on first access because the desktop control is never shown
				// on a form, and some of its operations need a handle to work.
				if (!((System.Windows.Forms.Control)_innerControl).IsHandleCreated)
					((System.Windows.Forms.Control)_innerControl).CreateControl();
				return _innerControl;
			}
		}
		private WF.GanttTable _innerControl;

		/// <summary>
		/// This control need not be disposed explicitly, but calling Dispose explicitly enables to
		/// dispose inner objects early.
		/// </summary>
		public override void Dispose()
		{
			// Detaching happens through the property getter, so it may create the handle just
			// before disposal.
			InnerControl.GanttModelChanging -= new System.EventHandler(GanttModelIsChanging);
			InnerControl.GanttModelChanged -= new System.EventHandler(GanttModelHasChanged);
			base.Dispose();
		}

		void GanttModelIsChanging(object sender, System.EventArgs e)
		{
			if (ganttModelChangingS != null)
				ganttModelChangingS(this, e);
		}

		void GanttModelHasChanged(object sender, System.EventArgs e)
		{
			if (ganttModelChangedS != null)
				ganttModelChangedS(this, e);
		}

		#region EVENTS

		/// <summary>
		/// Occurs when the GanttModel property is changing on the table.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the GanttModel property is changing on the control.")
		]
		public event EventHandler GanttModelChanging
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ganttModelChangingS += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ganttModelChangingS -= value;
			}
		}

		/// <summary>
		/// Occurs when the GanttModel property has changed on the table.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the GanttModel property has changed on the control.")
		]
		public event EventHandler GanttModelChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ganttModelChangedS += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ganttModelChangedS -= value;
			}
		}
		event System.EventHandler ganttModelChangingS, ganttModelChangedS;

		#endregion

		/// <summary>
		/// Gets the model that contains the tree structure to display in the table.
		/// </summary>
		/// <value>
		/// This property is read-only. To specify the Gantt data model, use the GanttModel property.
		/// </value>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public new WF2.ITreeModel TreeModel
		{
			get
			{
				return base.TreeModel;
			}
		}

		/// <summary>
		/// Gets/Sets the Gantt data model whose structure is used to display the table.
		/// </summary>
		/// <value>
		/// A Gantt data model is natively a tree model, but it contains more information on
		/// resources, activities and reservations.
		/// </value>
		[
		Category("Data"),
		Description("The Gantt data model that contains the data to display in the table."),
		AmbientValue(null),
		Bindable(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public IGanttModel GanttModel
		{
			get
			{
				return InnerControl.GanttModel;
			}

			set
			{
				InnerControl.GanttModel = value;
			}
		}

		/// <summary>
		/// Gets/Sets the filter expression used to filter out certain rows.
		/// </summary>
		/// <value>
		/// By default, the expression is empty.
		/// </value>
		[
		Category("Data"),
		DefaultValue(""),
		Description("A filter expression to show subsets of rows depending on their column values."),
		ViewStateProperty
		]
		public string RowFilter
		{
			get
			{
				return InnerControl.RowFilter;
			}
			set
			{
				InnerControl.RowFilter = value;
			}
		}

		/// <summary>
		/// Specifies the filter used to filter out some rows.
		/// </summary>
		/// <param name="filter">The filter to apply to this table.</param>
		public void SetRowFilter(IRowFilter filter)
		{
			InnerControl.SetRowFilter(filter);
		}

		/// <summary>
		/// Gets whether this control needs mapping.
		/// </summary>
		/// <returns>
		/// True if the control needs mapping.
		/// </returns>
		[Browsable(false)]
			public bool NeedsMapping
		{
			get
			{
				return InnerControl.NeedsMapping;
			}
		}

		/// <summary>
		/// Resets the table
		/// </summary>
		public void ResetView()
		{
			InnerControl.ResetView();
		}

		/// <summary>
		/// Sorts the subnodes of a given node.
		/// </summary>
		public void SortRows(object node, string mappingName, bool ascending, int depth)
		{
			InnerControl.SortRows(node, mappingName, ascending, depth);
		}

		/// <summary>
		/// Sorts the rows in the table.
		/// </summary>
		public void SortRows(string mappingName, bool ascending)
		{
			InnerControl.SortRows(mappingName, ascending);
		}

		public void SortRows(object node, IComparer comparer,
							 int depth)
		{
			InnerControl.SortRows(node, comparer, depth);
		}

		public void SortRows(IComparer comparer)
		{
			InnerControl.SortRows(comparer);
		}

		public void SetRowGroup(IRowGroup group)
		{
			InnerControl.SetRowGroup(group);
		}

		public void IndentNode(object node)
		{
			InnerControl.IndentNode(node);
		}

		public void OutdentNode(object node)
		{
			InnerControl.OutdentNode(node);
		}

		public void MoveUp(object node)
		{
			InnerControl.MoveUp(node);
		}

		public void MoveDown(object node)
		{
			InnerControl.MoveDown(node);
		}

		public void RemoveSelectedRows()
		{
			InnerControl.RemoveSelectedRows();
		}

		/// <summary>
		/// Walks the tree depth first from the given node; null stands for the invisible root,
		/// which itself is not recorded, only its children.
		/// </summary>
		private void ComputeNodeInfos(object node,
									  ArrayList collapsedNodes,
									  ArrayList selectedNodes,
									  Hashtable rowHeights)
		{
			if (node != null)
			{
				string id = GetIDFromValue(node);
				// A node without an ID cannot be found again on postback, so neither it nor any of
				// its descendants are recorded.
				if (id == null)
				{
					return;
				}
				if (!IsRowExpanded(node))
				{
					collapsedNodes.Add(id);
				}
				// A collapsed ancestor hides the node, so IndexOfRow returns -1 and the node
				// cannot be recorded as selected.
				int row = this.IndexOfRow(node);
				if (row != -1 && IsSelected(row))
				{
					selectedNodes.Add(id);
				}
				int h = GetRowHeight(node);
				// Only heights that differ from PreferredRowHeight are saved, keeping the view
				// state small; a node with the default height has no entry.
				if (h != PreferredRowHeight)
				{
					rowHeights[id] = h;
				}
			}
			int n = GetChildCount(node);
			for (int i = 0; i < n; ++i)
			{
				object child = GetChild(node, i);
				ComputeNodeInfos(child,
								 collapsedNodes,
								 selectedNodes,
								 rowHeights);
			}
		}

		/// <summary>
		/// Expansion, selection, row heights and scroll position are stored by node ID rather than
		/// row index, because row indexes change when the data is rebound.
		/// </summary>
		internal void SaveDataRelatedViewState()
		{
			ArrayList collapsedNodes = new ArrayList();
			ArrayList selectedNodes = new ArrayList();
			Hashtable rowHeights = new Hashtable();
			ComputeNodeInfos(null, collapsedNodes, selectedNodes, rowHeights);
			// Empty lists are removed from view state instead of stored, so a later load sees null
			// and leaves the table as it is.
			if (collapsedNodes.Count != 0)
			{
				ViewState["CollapsedNodes"] =
					(string[])collapsedNodes.ToArray(typeof(string));
			}
			else
			{
				ViewState.Remove("CollapsedNodes");
			}
			if (selectedNodes.Count != 0)
			{
				ViewState["SelectedNodes"] =
					(string[])selectedNodes.ToArray(typeof(string));
			}
			else
			{
				ViewState.Remove("SelectedNodes");
			}
			if (rowHeights.Count != 0)
			{
				ViewState["RowHeights"] = rowHeights;
			}
			else
			{
				ViewState.Remove("RowHeights");
			}
			// With no rows there is no current or first visible row to look up, so stale IDs are
			// cleared.
			if (this.RowCount > 0)
			{
				ViewState["CurrentRowID"] =
					GetIDFromValue(GetValueAt(this.CurrentRow));
				ViewState["FirstRowID"] =
					GetIDFromValue(this.GetValueAt(this.FirstVisibleRow));
			}
			else
			{
				ViewState.Remove("FirstRowID");
				ViewState.Remove("CurrentRowID");
			}
		}

		/// <summary>
		/// The ID must be a string that GetValueFromID can map back to the same node in a rebuilt
		/// model; null means the node is not tracked.
		/// </summary>
		protected abstract string GetIDFromValue(object o);

		protected abstract object GetValueFromID(string id);

		internal void LoadDataRelatedViewState()
		{
			// Everything is expanded first, so only the saved collapsed nodes end up collapsed,
			// regardless of the initial state of the rebuilt tree.
			ExpandAll();
			Hashtable rowHeights = ViewState["RowHeights"] as Hashtable;
			if (rowHeights != null)
			{
				foreach (DictionaryEntry e in rowHeights)
				{
					string id = e.Key as string;
					object o = GetValueFromID(id);
					if (o != null)
					{
						// Heights are restored before collapsing so that every node is still a
						// visible row when its height is set.
						SetRowHeight(o, (int)e.Value);
					}
				}
			}
			string[] collapsedNodes =
				(string[])ViewState["CollapsedNodes"];
			if (collapsedNodes != null)
			{
				foreach (string id in collapsedNodes)
				{
					object o = GetValueFromID(id);
					if (o != null)
					{
						// IDs whose nodes no longer exist in the model are skipped silently.
						CollapseRow(o);
					}
				}
			}
			// Current and first visible rows are restored after collapsing, because collapsing
			// changes the row indexes.
			string currentRowValue =
				ViewState["CurrentRowID"] as string;
			if (currentRowValue != null)
			{
				object o = this.GetValueFromID(currentRowValue);
				if (o != null)
				{
					int i = this.IndexOfRow(o);
					if (i != -1)
					{
						this.CurrentRow = i;
					}
				}
			}
			string firstVisibleRowValue =
				ViewState["FirstRowID"] as string;
			if (firstVisibleRowValue != null)
			{
				object o = GetValueFromID(firstVisibleRowValue);
				if (o != null)
				{
					int i = IndexOfRow(o);
					if (i != -1)
					{
						FirstVisibleRow = i;
					}
				}
			}
			string[] selectedNodes =
				(string[])ViewState["SelectedNodes"];
			if (selectedNodes != null)
			{
				// The selection is cleared only when a saved selection exists; with none saved,
				// the current selection is kept.
				ClearSelection();
				foreach (string id in selectedNodes)
				{
					object o = GetValueFromID(id);
					if (o != null)
					{
						int i = IndexOfRow(o);
						if (i != -1)
						{
							this.SetSelected(i, true);
						}
					}
				}
			}
		}

		protected override object SaveViewState()
		{
			// Data-related state is written into ViewState before the base serializes it,
			// otherwise it would miss this round trip.
			SaveDataRelatedViewState();
			return base.SaveViewState ();
		}

		protected override void OnLoad(EventArgs e)
		{
			// State is restored in OnLoad, after the base has loaded view state, and only on
			// postbacks with view state enabled.
			if (EnableViewState && Page != null && Page.IsPostBack)
			{
				LoadDataRelatedViewState();
			}
			base.OnLoad (e);
		}
	}
}

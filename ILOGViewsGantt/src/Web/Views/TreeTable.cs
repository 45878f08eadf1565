using System;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms;
using WF = ILOG.Views.Windows.Forms;

namespace ILOG.Views.Web.UI
{
    /// <summary>
    /// The base class of the Web tables: shows a Windows Forms <see cref="WF.TreeTable"/> as a
    /// picture, and controls its rows like it (<see cref="IRowController"/>).
    /// </summary>
    /// <remarks>
    /// A click on the picture goes to the wrapped table (a click on a node's sign expands or
    /// collapses it, a click on a row selects it); the cells whose column shows tooltips get an
    /// area of the image map with the tooltip.
    /// </remarks>
    [DefaultProperty("TreeModel")]
    [Designer("ILOG.Views.Web.UI.Design.TreeTableDesigner")]
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    public abstract class TreeTable : ImageControl, IRowController
    {
        private WF.TreeTable _innerControl;

        /// <summary>
        /// Wraps <paramref name="table"/>, which this control owns from now on. The licence is
        /// validated first. The table stays in its initialization until OnInit or LoadViewState.
        /// </summary>
        protected internal TreeTable(WF.TreeTable table)
        {
            table.ValidateLicense(typeof(TreeTable), this);
            _innerControl = table;
            _innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            _innerControl.RowControllerChanged +=
                new RowControllerChangeEventHandler(RowControllerHasChanged);
            _innerControl.BeginInit();
        }

        /// <summary>
        /// Gets the wrapped table; its handle is created on first use, since the table is never
        /// shown on a form.
        /// </summary>
        internal WF.TreeTable InnerControl
        {
            get
            {
                if (!_innerControl.IsHandleCreated)
                {
                    _innerControl.CreateControl();
                }
                return _innerControl;
            }
        }

        /// <summary>
        /// Unhooks the table, then disposes it.
        /// </summary>
        public override void Dispose()
        {
            _innerControl.RowControllerChanged -=
                new RowControllerChangeEventHandler(RowControllerHasChanged);
            base.Dispose();
            _innerControl.Dispose();
        }

        private void RowControllerHasChanged(object sender, RowControllerChangeEventArgs e)
        {
            if (_rowControllerChanged != null)
            {
                _rowControllerChanged(this, e);
            }
        }

        private RowControllerChangeEventHandler _rowControllerChanged;

        /// <summary>
        /// Occurs when rows, heights, selection or the first visible row change.
        /// </summary>
        [Category("Property Changed")]
        [Description("Occurs when the rows of the table have changed.")]
        public event RowControllerChangeEventHandler RowControllerChanged
        {
            add { _rowControllerChanged += value; }
            remove { _rowControllerChanged -= value; }
        }

        #region Control

        /// <summary>The width, in pixels, is that of the wrapped table.</summary>
        [ViewStateProperty]
        public override Unit Width
        {
            get { return Unit.Pixel(InnerControl.Width); }
            set
            {
                InnerControl.Width = (int)value.Value;
                base.Width = (Unit)InnerControl.Width;
            }
        }

        /// <summary>The height, in pixels, is that of the wrapped table.</summary>
        [ViewStateProperty]
        public override Unit Height
        {
            get { return Unit.Pixel(InnerControl.Height); }
            set
            {
                InnerControl.Height = (int)value.Value;
                base.Height = (Unit)InnerControl.Height;
            }
        }

        #endregion

        #region Tree

        /// <summary>Gets the model that holds the rows of the table.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITreeModel TreeModel
        {
            get { return InnerControl.TreeModel; }
        }

        /// <summary>Gets the view (filter, sort, groups) of the model shown.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeModelView TreeModelView
        {
            get { return InnerControl.TreeModelView; }
        }

        /// <summary>Gets the number of children of a node (null: the root).</summary>
        public int GetChildCount(object node)
        {
            return InnerControl.GetChildCount(node);
        }

        /// <summary>Gets a child of a node (null: the root).</summary>
        public object GetChild(object node, int index)
        {
            return InnerControl.GetChild(node, index);
        }

        /// <summary>Indicates whether a node is expanded.</summary>
        public bool IsRowExpanded(object node)
        {
            return InnerControl.IsRowExpanded(node);
        }

        /// <summary>Collapses a node.</summary>
        public void CollapseRow(object node)
        {
            InnerControl.CollapseRow(node);
        }

        /// <summary>Expands every node.</summary>
        public void ExpandAll()
        {
            InnerControl.ExpandAll();
        }

        /// <summary>Gets the height of the row showing a node.</summary>
        public int GetRowHeight(object value)
        {
            return InnerControl.GetRowHeight(value);
        }

        /// <summary>Sets the height of the row showing a node.</summary>
        public void SetRowHeight(object value, int height)
        {
            InnerControl.SetRowHeight(value, height);
        }

        /// <summary>Gets or sets the default height of the rows.</summary>
        [Category("Layout")]
        [Description("The default height of the rows.")]
        [ViewStateProperty]
        public int PreferredRowHeight
        {
            get { return InnerControl.PreferredRowHeight; }
            set { InnerControl.PreferredRowHeight = value; }
        }

        private bool ShouldSerializePreferredRowHeight()
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(InnerControl)["PreferredRowHeight"];
            return prop.ShouldSerializeValue(InnerControl);
        }

        #endregion

        #region IRowController

        /// <summary>Gets or sets the index of the first visible row.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FirstVisibleRow
        {
            get { return InnerControl.FirstVisibleRow; }
            set { InnerControl.FirstVisibleRow = value; }
        }

        bool IRowController.FirstVisibleRowAdjusting
        {
            get { return ((IRowController)InnerControl).FirstVisibleRowAdjusting; }
            set { ((IRowController)InnerControl).FirstVisibleRowAdjusting = value; }
        }

        bool IRowController.SelectionAdjusting
        {
            get { return ((IRowController)InnerControl).SelectionAdjusting; }
            set { ((IRowController)InnerControl).SelectionAdjusting = value; }
        }

        /// <summary>Gets or sets the index of the current row.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int CurrentRow
        {
            get { return InnerControl.CurrentRow; }
            set { InnerControl.CurrentRow = value; }
        }

        /// <summary>Gets the number of rows.</summary>
        [Browsable(false)]
        public int RowCount
        {
            get { return InnerControl.RowCount; }
        }

        /// <summary>Gets the sorted indexes of the selected rows.</summary>
        public int[] GetSelection()
        {
            return InnerControl.GetSelection();
        }

        /// <summary>Selects exactly the rows from index0 to index1.</summary>
        public void SetSelectionInterval(int index0, int index1)
        {
            InnerControl.SetSelectionInterval(index0, index1);
        }

        /// <summary>Adds the rows from index0 to index1 to the selection.</summary>
        public void AddSelectionInterval(int index0, int index1)
        {
            InnerControl.AddSelectionInterval(index0, index1);
        }

        /// <summary>Removes the rows from index0 to index1 from the selection.</summary>
        public void RemoveSelectionInterval(int index0, int index1)
        {
            InnerControl.RemoveSelectionInterval(index0, index1);
        }

        /// <summary>Selects or deselects a row.</summary>
        public void SetSelected(int row, bool value)
        {
            InnerControl.SetSelected(row, value);
        }

        /// <summary>Indicates whether a row is selected.</summary>
        public bool IsSelected(int row)
        {
            return InnerControl.IsSelected(row);
        }

        /// <summary>Deselects every row.</summary>
        public void ClearSelection()
        {
            InnerControl.ClearSelection();
        }

        /// <summary>Gets the top of a row in the picture.</summary>
        public int GetRowPosition(int row)
        {
            return InnerControl.GetRowPosition(row);
        }

        /// <summary>Gets the height of a row.</summary>
        public int GetRowHeight(int row)
        {
            return InnerControl.GetRowHeight(row);
        }

        /// <summary>Sets the height of a row.</summary>
        public void SetRowHeight(int row, int height)
        {
            InnerControl.SetRowHeight(row, height);
        }

        /// <summary>Sets the height of every row.</summary>
        public void SetRowHeights(int height)
        {
            InnerControl.SetRowHeights(height);
        }

        /// <summary>Gets the value shown in a row.</summary>
        public object GetValueAt(int index)
        {
            return InnerControl.GetValueAt(index);
        }

        /// <summary>Gets the row showing a value, or -1.</summary>
        public int IndexOfRow(object row)
        {
            return InnerControl.IndexOfRow(row);
        }

        #endregion

        #region Rendering and round-trips

        /// <summary>
        /// Ends the initialization of the table now when no view state is to be restored;
        /// otherwise LoadViewState ends it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (!EnableViewState || Page == null || !Page.IsPostBack)
            {
                InnerControl.EndInit();
            }
            base.OnInit(e);
        }

        /// <summary>
        /// Restores the properties, then ends the initialization of the table.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            if (InnerControl.IsInitializing())
            {
                InnerControl.EndInit();
            }
        }

        /// <summary>
        /// Draws the table; a drawing failure is drawn into the picture instead.
        /// </summary>
        protected override void GenerateImageURL()
        {
            try
            {
                Image = InnerControl.ToImage();
            }
            catch (Exception ex)
            {
                Image = CreateErrorImage(ex);
            }
            base.GenerateImageURL();
        }

        /// <summary>The picture is clickable while the control is enabled.</summary>
        protected override bool IsInteractive
        {
            get { return Enabled; }
        }

        /// <summary>
        /// Hands the click to the table before the Click event is raised.
        /// </summary>
        protected override void OnClick(ImageClickEventArgs e)
        {
            InnerControl.OnImageClick(new Point(e.X, e.Y));
            base.OnClick(e);
        }

        /// <summary>Writes a map only when there are rows.</summary>
        protected override string RenderImageMap(HtmlTextWriter writer)
        {
            if (RowCount != 0)
            {
                return base.RenderImageMap(writer);
            }
            return null;
        }

        /// <summary>
        /// Writes one area for each part of a visible cell whose column shows tooltips.
        /// </summary>
        protected override void RenderImageMapAreas(HtmlTextWriter writer)
        {
            WF.TreeTable table = InnerControl;
            Rectangle bounds = table.CellsRectangle;
            int startcol = Math.Max(0, table.ColumnFromPoint(bounds.Left));
            for (int col = startcol; col < table.Columns.Count; col++)
            {
                if (table.GetColumnBounds(col).Left > bounds.Right)
                {
                    break;
                }
                TableColumn column = table.Columns[col];
                if (!column.ShowToolTip)
                {
                    continue;
                }
                for (int row = table.FirstVisibleRow; row < table.RowCount; row++)
                {
                    if (table.GetRowPosition(row) > bounds.Bottom)
                    {
                        break;
                    }
                    Rectangle cell = table.GetCellBounds(row, col);
                    foreach (Rectangle part in column.GetToolTipAreas(row))
                    {
                        Point center = new Point(part.X + part.Width / 2, part.Y + part.Height / 2);
                        Rectangle area = part;
                        area.Offset(cell.Location);
                        area.Intersect(bounds);
                        if (area.Width == 0 || area.Height == 0)
                        {
                            continue;
                        }
                        string value = column.ShouldShowToolTip(row, center)
                            ? column.GetToolTipValue(row, center) : null;
                        if (value != null && value.Length != 0)
                        {
                            AddToolTipMapArea(writer, area, value, null);
                        }
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * Builds a resource-oriented gantt chart from a ResourceTable on the left and a scrolling
 * ScheduleSheet on the right, both created through the factory overrides. Every schedule property,
 * cursor and event declared here is a pass-through to the ScheduleSheet returned by GanttSheet, so
 * values and handlers live on the sheet and not on the chart. The IResourceRowController members
 * forward to the ResourceTable, so row indexes, selection and expansion state are the table's own.
 */
using System;
using System.ComponentModel;
using Rectangle = System.Drawing.Rectangle;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms {
/// <summary>
/// Displays a resource oriented Gantt Chart.
/// </summary>
[Description("Displays a resource oriented Gantt Chart.")]
[LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
public class ScheduleChart : HierarchyChart, IResourceRowController
{
    /// <summary>
    /// Creates a new instance of the ScheduleChart class.
    /// </summary>
    public ScheduleChart()
        : this(true)
    {
    }

    /// <summary>
    /// Derived and internal creators pass false to skip the license check that the public
    /// constructor performs.
    /// </summary>
    internal ScheduleChart(bool checkLicense)
        : base(checkLicense)
    {
    }

    /// <summary>
    /// Gets the resource table associated with this chart.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public new ResourceTable GanttTable
    {
        get
        {
            // The cast requires the base table to be a ResourceTable; CreateGanttTable below
            // supplies one, and any other table type would throw InvalidCastException here.
            return (ResourceTable) base.GanttTable;
        }
    }

    /// <summary>
    /// Gets the default gantt table instance for this control.
    /// </summary>
    protected override GanttTable CreateGanttTable()
    {
        // The table starts with no gantt model and with license checking off, since this chart's
        // own constructor already handles licensing.
        return new ResourceTable((IGanttModel) null, false);
    }

    /// <summary>
    /// Gets the schedule sheet associated with this chart.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(false)]
    public new ScheduleSheet GanttSheet
    {
        get
        {
            // The cast requires the base sheet to be a ScheduleSheet; another sheet type would
            // throw InvalidCastException on every forwarded member below.
            return (ScheduleSheet) base.GanttSheet;
        }
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.ActivityLayoutStyle"]/*'/>
    [DefaultValue(ActivityLayoutStyle.Pretty)]
    [Browsable(true)]
    [Localizable(true)]
    [Category("Appearance")]
    [Description("The style of layout for activities in a schedule sheet row.")]
    public ActivityLayoutStyle ActivityLayoutStyle
    {
        get
        {
            // The DefaultValue attribute above only tells the designer when to serialize; the
            // actual value is whatever the sheet currently holds.
            return GanttSheet.ActivityLayoutStyle;
        }
        set
        {
            // The new style is stored on the sheet, which also raises ActivityLayoutStyleChanged.
            GanttSheet.ActivityLayoutStyle = value;
        }
    }

    /// <summary>
    /// Occurs when the ActivityLayoutStyle property is changed on the control.
    /// </summary>
    /// <seealso cref="ActivityLayoutStyle"/>
    [Description("Occurs when the ActivityLayoutStyle property is changed on the control.")]
    [Category("Property Changed")]
    public event EventHandler ActivityLayoutStyleChanged
    {
        add
        {
            // Handlers are added to the sheet's event, so the sheet appears as the sender and one
            // list serves both the chart and the sheet.
            GanttSheet.ActivityLayoutStyleChanged += value;
        }
        remove
        {
            GanttSheet.ActivityLayoutStyleChanged -= value;
        }
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="E:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.RowLayoutStyle"]/*'/>
    [Category("Appearance")]
    [Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
    public event RowLayoutStyleEventHandler RowLayoutStyle
    {
        add
        {
            // Subscribing here is the same as subscribing on the sheet. The sheet raises the event
            // when it needs a layout style for a resource's row.
            GanttSheet.RowLayoutStyle += value;
        }
        remove
        {
            GanttSheet.RowLayoutStyle -= value;
        }
    }

    /// <summary>
    /// Occurs when the QueryReservationZOrder event is called to query the z-order of a reservation in a row.
    /// </summary>
    /// <seealso cref="OnQueryReservationListZOrder"/>
    /// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet"/>
    [Description("Event fired to query the z-order of a reservation in a row.")]
    [Category("Appearance")]
    public event QueryReservationZOrderEventHandler QueryReservationZOrder
    {
        add
        {
            // Forwarded to the sheet, which asks its handlers for the stacking order of
            // reservations in a row.
            GanttSheet.QueryReservationZOrder += value;
        }
        remove
        {
            GanttSheet.QueryReservationZOrder -= value;
        }
    }

    /// <summary>
    /// Occurs when the LayoutReservations event is called to layout the reservations in a row.
    /// </summary>
    /// <seealso cref="OnLayoutReservations"/>
    /// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet"/>
    [Description("Event fired to layout reservations in a row.")]
    [Category("Appearance")]
    public event LayoutReservationsEventHandler LayoutReservations
    {
        add
        {
            // Forwarded to the sheet; handlers take part in placing the reservations of a row.
            GanttSheet.LayoutReservations += value;
        }
        remove
        {
            GanttSheet.LayoutReservations -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="E:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.BeforeMoveReservation"]/*'/>
    [Description("Event fired before a reservation is moved to another resource using the mouse pointer.")]
    [Category("Behavior")]
    public event BeforeMoveReservationEventHandler BeforeMoveReservation
    {
        add
        {
            // Forwarded to the sheet, which raises it before a reservation is dragged onto another
            // resource.
            GanttSheet.BeforeMoveReservation += value;
        }
        remove
        {
            GanttSheet.BeforeMoveReservation -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanMoveReservation"]/*'/>
    [Category("Behavior")]
    [Description("Indicates whether reservations can have their resource changed using the mouse pointer.")]
    [DefaultValue(true)]
    public bool CanMoveReservation
    {
        get
        {
            // Reads the sheet's flag; the chart keeps no copy, so a change made directly on the
            // sheet shows here too.
            return GanttSheet.CanMoveReservation;
        }
        set
        {
            // The new value goes straight to the sheet; the DefaultValue of true only guides
            // designer serialization.
            GanttSheet.CanMoveReservation = value;
        }
    }

    /// <summary>
    /// Occurs when the CanMoveReservation property is changed on the control.
    /// </summary>
    /// <seealso cref="CanMoveReservation"/>
    [Category("Property Changed")]
    [Description("Occurs when the CanMoveReservation property is changed on the control.")]
    public event EventHandler CanMoveReservationChanged
    {
        add
        {
            // Forwarded to the sheet, which raises it when CanMoveReservation changes.
            GanttSheet.CanMoveReservationChanged += value;
        }
        remove
        {
            GanttSheet.CanMoveReservationChanged -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.MoveReservationCursor"]/*'/>
    [Category("Behavior")]
    [Description("The Cursor used when changing the resource of a reservation.")]
    [Browsable(true)]
    public System.Windows.Forms.Cursor MoveReservationCursor
    {
        get
        {
            // Returns the sheet's cursor for moving a reservation to another resource.
            return GanttSheet.MoveReservationCursor;
        }
        set
        {
            // Stored on the sheet, which raises MoveReservationCursorChanged.
            GanttSheet.MoveReservationCursor = value;
        }
    }

    private void ResetMoveReservationCursor()
    {
        // The Windows Forms designer finds this private method by its Reset prefix and the
        // property name, and calls it to restore the default cursor.
        GanttSheet.ResetMoveReservationCursor();
    }

    private bool ShouldSerializeMoveReservationCursor()
    {
        // Found by the designer through the ShouldSerialize naming pattern; the sheet decides
        // whether the cursor differs from its default and must be written out.
        return GanttSheet.ShouldSerializeMoveReservationCursor();
    }

    /// <summary>
    /// Occurs when the MoveReservationCursor property is changed on the control.
    /// </summary>
    /// <seealso cref="MoveReservationCursor"/>
    [Category("Property Changed")]
    [Description("Occurs when the MoveReservationCursor property is changed on the control.")]
    public event EventHandler MoveReservationCursorChanged
    {
        add
        {
            // Forwarded to the sheet, which raises it when MoveReservationCursor changes.
            GanttSheet.MoveReservationCursorChanged += value;
        }
        remove
        {
            GanttSheet.MoveReservationCursorChanged -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanCopyReservation"]/*'/>
    [Category("Behavior")]
    [Description("Indicates whether reservations can be copied to other resources using the mouse.")]
    [DefaultValue(true)]
    public bool CanCopyReservation
    {
        get
        {
            // Reads the sheet's flag that allows copying reservations to other resources with the
            // mouse.
            return GanttSheet.CanCopyReservation;
        }
        set
        {
            // Stored on the sheet; the default of true declared above affects designer
            // serialization only.
            GanttSheet.CanCopyReservation = value;
        }
    }

    /// <summary>
    /// Occurs when the CanCopyReservation property is changed on the control.
    /// </summary>
    /// <seealso cref="CanCopyReservation"/>
    [Category("Property Changed")]
    [Description("Occurs when the CanCopyReservation property is changed on the control.")]
    public event EventHandler CanCopyReservationChanged
    {
        add
        {
            // Forwarded to the sheet, which raises it when CanCopyReservation changes.
            GanttSheet.CanCopyReservationChanged += value;
        }
        remove
        {
            GanttSheet.CanCopyReservationChanged -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CopyReservationCursor"]/*'/>
    [Category("Behavior")]
    [Description("The Cursor used when copying a reservation.")]
    [Browsable(true)]
    public System.Windows.Forms.Cursor CopyReservationCursor
    {
        get
        {
            // Returns the sheet's cursor for copying a reservation.
            return GanttSheet.CopyReservationCursor;
        }
        set
        {
            // Stored on the sheet, which raises CopyReservationCursorChanged.
            GanttSheet.CopyReservationCursor = value;
        }
    }

    private void ResetCopyReservationCursor()
    {
        // Called by the designer through the Reset naming pattern to put the copy cursor back to
        // the sheet's default.
        GanttSheet.ResetCopyReservationCursor();
    }

    private bool ShouldSerializeCopyReservationCursor()
    {
        // Called by the designer through the ShouldSerialize naming pattern; the sheet reports
        // whether the copy cursor differs from its default.
        return GanttSheet.ShouldSerializeCopyReservationCursor();
    }

    /// <summary>
    /// Occurs when the CopyReservationCursor property is changed on the control.
    /// </summary>
    /// <seealso cref="CopyReservationCursor"/>
    [Category("Property Changed")]
    [Description("Occurs when the CopyReservationCursor property is changed on the control.")]
    public event EventHandler CopyReservationCursorChanged
    {
        add
        {
            // Forwarded to the sheet, which raises it when CopyReservationCursor changes.
            GanttSheet.CopyReservationCursorChanged += value;
        }
        remove
        {
            GanttSheet.CopyReservationCursorChanged -= value;
        }
    }

    /// <summary>
    /// Gets the default instance of ScrollGanttSheet.
    /// </summary>
    protected override ScrollGanttSheet CreateScrollGanttSheet()
    {
        // The scrolling wrapper pairs a time scale with a ScheduleSheet and is created with
        // license checking off, like the table.
        return new ScrollScheduleSheet(false);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetResourceAt(System.Int32)"]/*'/>
    public IResource GetResourceAt(int rowIndex) {
        // The index is a row of the resource table; a row whose value is not a resource gives
        // null.
        return GanttTable.GetResourceAt(rowIndex);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetSelectedResources"]/*'/>
    public IResource[] GetSelectedResources() {
        // Returns the table's selected rows as resources, leaving out rows that are not resources.
        return GanttTable.GetSelectedResources();
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetCurrentResource"]/*'/>
    public IResource GetCurrentResource() {
        // Returns null when the table has no rows, otherwise the resource at the table's current
        // row.
        return GanttTable.GetCurrentResource();
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.NewResource(System.String,System.String)"]/*'/>
    public int NewResource(string id, string name) {
        // Adds the resource to the model through the table and returns its row index, or -1 when
        // no row shows it; with a null name the table also starts editing the Name cell.
        return GanttTable.NewResource(id, name);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.GetRowHeight(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public int GetRowHeight(IResource resource) {
        // Row heights belong to the table and are looked up by resource, not by row index.
        return GanttTable.GetRowHeight(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.SetRowHeight(ILOG.Views.Gantt.Data.IResource,System.Int32)"]/*'/>
    public void SetRowHeight(IResource resource, int height) {
        // Sets the resource's row height on the table.
        GanttTable.SetRowHeight(resource, height);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.IsExpanded(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public bool IsExpanded(IResource resource) {
        // The controller name IsExpanded maps to the table's IsRowExpanded.
        return GanttTable.IsRowExpanded(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.Expand(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void Expand(IResource resource) {
        // Expands the resource's row in the table, one level.
        GanttTable.ExpandRow(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.Collapse(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void Collapse(IResource resource) {
        // Collapses the resource's row in the table.
        GanttTable.CollapseRow(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.IsRowVisible(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public bool IsRowVisible(IResource resource) {
        // Reports whether the table currently shows a row for the resource.
        return GanttTable.IsRowVisible(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.ExpandAll(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void ExpandAll(IResource resource) {
        // Expands the resource's row and its descendants through the table's ExpandAll.
        GanttTable.ExpandAll(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.CollapseAll(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void CollapseAll(IResource resource) {
        // Collapses the resource's row and its descendants through the table's CollapseAll.
        GanttTable.CollapseAll(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.IndentResource(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void IndentResource(IResource resource) {
        // Resource indenting is the table's generic IndentNode applied to the resource's node.
        GanttTable.IndentNode(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.OutdentResource(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void OutdentResource(IResource resource) {
        // Resource outdenting is the table's generic OutdentNode applied to the resource's node.
        GanttTable.OutdentNode(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.MoveResourceUp(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void MoveResourceUp(IResource resource) {
        // Moves the resource's node up through the table's MoveUp.
        GanttTable.MoveUp(resource);
    }

    ///<include file='ResourceTableDoc.xml' path='doc/members/member[@name="M:ILOG.Views.Gantt.Windows.Forms.IResourceRowController.MoveResourceDown(ILOG.Views.Gantt.Data.IResource)"]/*'/>
    public void MoveResourceDown(IResource resource) {
        // Moves the resource's node down through the table's MoveDown.
        GanttTable.MoveDown(resource);
    }
}
}

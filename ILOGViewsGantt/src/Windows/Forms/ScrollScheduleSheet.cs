using Rectangle = System.Drawing.Rectangle;
using ILOG.Views;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
/// <summary>
/// Displays a TimeScale and a ScheduleSheet synchronized in time.
/// </summary>
[Description("Displays a TimeScale and a ScheduleSheet synchronized in time.")]
[LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
public class ScrollScheduleSheet : ScrollGanttSheet
{
    /// <summary>
    /// Initializes a newly created ScrollScheduleSheet.
    /// </summary>
    public ScrollScheduleSheet()
        : this(true)
	{
    }

    /// <summary>
    /// Internal constructor lets containers skip the license check; the public constructor always
    /// passes true.
    /// </summary>
    internal ScrollScheduleSheet(bool checkLicense)
        : base(checkLicense)
	{
    }

    /// <summary>
    /// Gets the ScheduleSheet that displays reservations with a style approriate for resource schedules.
    /// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ScheduleSheet GanttSheet
    {
        get
        {
            // The cast holds because CreateGanttSheet always returns a ScheduleSheet; an override
            // returning another sheet type would make this throw InvalidCastException.
            return (ScheduleSheet) base.GanttSheet;
        }
    }

    /// <summary>
    /// Gets the default gantt sheet instance for this control.
    /// </summary>
    protected override GanttSheet CreateGanttSheet()
    {
        // Passes false so the inner sheet does not repeat the license check already made by this
        // control.
        return new ScheduleSheet(false);
    }

    ///<include file='GanttSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.GanttSheet.ActivityLayoutStyle"]/*'/>
    [Category("Appearance")]
    [DefaultValue(ActivityLayoutStyle.Pretty)]
    [Browsable(true)]
    [Localizable(true)]
    [Description("The style of layout for activities in a schedule sheet row.")]
    public ActivityLayoutStyle ActivityLayoutStyle
    {
        get
        {
            // State lives only on the inner sheet, so the control and the sheet can never disagree
            // on the layout style.
            return GanttSheet.ActivityLayoutStyle;
        }
        set
        {
        	GanttSheet.ActivityLayoutStyle = value;
        }
    }

    /// <summary>
    /// Occurs when the ActivityLayoutStyle property is changed on the control.
    /// </summary>
    /// <seealso cref="ActivityLayoutStyle"/>
    [Category("Property Changed")]
    [Description("Occurs when the ActivityLayoutStyle property is changed on the control.")]
    public event EventHandler ActivityLayoutStyleChanged
    {
        add
        {
            // Handlers are attached to the inner sheet, so the sender seen by subscribers is the
            // sheet, not this control.
            GanttSheet.ActivityLayoutStyleChanged += value;
        }
        remove
        {
        	GanttSheet.ActivityLayoutStyleChanged -= value;
	    }
    }

    /// <summary>
    /// Occurs when the RowLayoutStyle event is called to query the layout style that will be used to layout the reservation of a specified resource.
    /// </summary>
    /// <seealso cref="OnQueryRowLayoutStyle"/>
    /// <seealso cref="ILOG.Views.Gantt.Windows.Forms.ScheduleSheet"/>
    [Category("Appearance")]
    [Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
    public event RowLayoutStyleEventHandler RowLayoutStyle
    {
        add
        {
            // Forwarded to the sheet; handlers stay bound to the sheet instance created at
            // construction.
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
    [Category("Appearance")]
    [Description("Event fired to query the z-order of a reservation in a row.")]
    public event QueryReservationZOrderEventHandler QueryReservationZOrder
    {
        add
        {
            // Subscriptions go straight to the sheet, which raises the event when it orders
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
    [Category("Appearance")]
    [Description("Event fired to layout reservations in a row.")]
    public event LayoutReservationsEventHandler LayoutReservations
    {
        add
        {
            // Handlers are stored on the sheet; removing must use the same delegate through this
            // accessor or the sheet.
            GanttSheet.LayoutReservations += value;
        }
        remove
        {
        	GanttSheet.LayoutReservations -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="E:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.BeforeMoveReservation"]/*'/>
    [Category("Behavior")]
    [Description("Event fired before a reservation is moved to another resource using the mouse pointer.")]
    public event BeforeMoveReservationEventHandler BeforeMoveReservation
    {
        add
        {
            // Raised by the sheet before a mouse move changes a reservation's resource.
            GanttSheet.BeforeMoveReservation += value;
        }
        remove
        {
        	GanttSheet.BeforeMoveReservation -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanMoveReservation"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether reservations can have their resource changed using the mouse pointer.")]
    public bool CanMoveReservation
    {
        get
        {
            // Default true is declared here but held by the sheet; the DefaultValue attribute must
            // match the sheet's own default for designer serialization to stay correct.
            return GanttSheet.CanMoveReservation;
        }
        set
        {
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
            return GanttSheet.MoveReservationCursor;
        }
        set
        {
        	GanttSheet.MoveReservationCursor = value;
        }
    }

    /// <summary>
    /// Found by the designer through the naming convention Reset plus property name; it must stay
    /// private with this exact name.
    /// </summary>
    private void ResetMoveReservationCursor()
    {
        GanttSheet.ResetMoveReservationCursor();
    }

    /// <summary>
    /// Designer convention: decides whether MoveReservationCursor is written to generated code,
    /// deferring to the sheet.
    /// </summary>
    private bool ShouldSerializeMoveReservationCursor()
    {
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
            GanttSheet.MoveReservationCursorChanged += value;
        }
        remove
        {
        	GanttSheet.MoveReservationCursorChanged -= value;
        }
    }

    ///<include file='ScheduleSheetDoc.xml' path='doc/members/member[@name="P:ILOG.Views.Gantt.Windows.Forms.ScheduleSheet.CanCopyReservation"]/*'/>
    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether reservations can be copied to other resources using the mouse.")]
    public bool CanCopyReservation
    {
        get
        {
            return GanttSheet.CanCopyReservation;
        }
        set
        {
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
            return GanttSheet.CopyReservationCursor;
        }
        set
        {
        	GanttSheet.CopyReservationCursor = value;
        }
    }

    /// <summary>
    /// Designer convention for the Reset action of CopyReservationCursor; the name must match the
    /// property.
    /// </summary>
    private void ResetCopyReservationCursor()
    {
        GanttSheet.ResetCopyReservationCursor();
    }

    /// <summary>
    /// Designer convention deciding whether CopyReservationCursor is serialized; delegates to the
    /// sheet.
    /// </summary>
    private bool ShouldSerializeCopyReservationCursor()
    {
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
            GanttSheet.CopyReservationCursorChanged += value;
        }
        remove
        {
        	GanttSheet.CopyReservationCursorChanged -= value;
        }
    }

    /// <summary>
    /// Gets or sets an IRowController for the schedule sheet.
    /// </summary>
    /// <seealso cref="ILOG.Views.Windows.Forms.GanttSheet.RowController"/>
    [Category("Data")]
    [DefaultValue(null)]
    [Description("The row controller of the schedule sheet.")]
    public new IResourceRowController RowController
    {
        get
        {
            // Hides the base property to return the resource-specific interface; throws
            // InvalidCastException if the stored controller does not implement
            // IResourceRowController.
            return (IResourceRowController) base.RowController;
        }
        set
        {
        	// Any controller accepted by the base setter is stored, so the typed getter can fail
        	// later rather than here.
        	base.RowController = value;
        }
    }
}
}

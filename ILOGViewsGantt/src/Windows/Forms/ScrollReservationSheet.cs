using System.ComponentModel;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Windows.Forms
{
/// <summary>
/// Displays a TimeScale and a ReservationSheet synchronized in time.
/// </summary>
[Description("Displays a TimeScale and a ReservationSheet synchronized in time.")]
[LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
public class ScrollReservationSheet : ScrollGanttSheet
{
    /// <summary>
    /// Initializes a newly created ScrollReservationSheet.
    /// </summary>
    public ScrollReservationSheet()
        : this(true)
	{
    }

    /// <summary>
    /// Internal constructor lets containers skip the license check.
    /// </summary>
    internal ScrollReservationSheet(bool checkLicense)
        : base(checkLicense)
	{
    }

	/// <summary>
	/// Gets the ReservationSheet that displays reservations with a style approriate for resource reservations.
	/// </summary>
    [Browsable(false)]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ReservationSheet GanttSheet
    {
        get
        {
            // The cast holds because CreateGanttSheet always returns a ReservationSheet.
            return (ReservationSheet) base.GanttSheet;
        }
    }

    /// <summary>
    /// Gets the default gantt sheet instance for this control.
    /// </summary>
    protected override GanttSheet CreateGanttSheet()
    {
        // Passes false so the inner sheet skips the license check.
        return new ReservationSheet(false);
    }

    /// <summary>
    /// Gets or sets an IRowController for the reservation sheet.
    /// </summary>
    /// <seealso cref="ILOG.Views.Windows.Forms.GanttSheet.RowController"/>
    [Category("Data")]
    [DefaultValue(null)]
    [Description("The row controller of the reservation sheet.")]
    public new IResourceRowController RowController
    {
        get
        {
            // Throws InvalidCastException if the stored controller is not an
            // IResourceRowController.
            return (IResourceRowController) base.RowController;
        }
        set
        {
        	base.RowController = value;
        }
    }
}
}

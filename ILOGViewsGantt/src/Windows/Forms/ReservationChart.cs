/*
 * Hierarchy chart whose rows are reservations. It overrides the two factory methods to build a
 * ReservationTable and a ScrollReservationSheet. The GanttTable and GanttSheet properties are
 * redeclared with those narrower types by casting the base values. The reservation row-controller
 * methods are forwarded to the table.
 */
using System.ComponentModel;
using ILOG.Views;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
  [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
  [Description("Displays a Gantt chart of reservations.")]
  public class ReservationChart : HierarchyChart, IReservationRowController, IGanttRowController, ILOG.Views.Windows.Forms.IRowController
  {
    public ReservationChart() : this(true)
    {
    }

    /// <summary>
    /// The public constructor always asks the base to check the license. This internal one lets
    /// code in the same assembly choose.
    /// </summary>
    internal ReservationChart(bool checkLicense) : base(checkLicense)
    {
    }

    /// <summary>
    /// Hidden from the property grid and from designer code serialization, because the table is
    /// created internally.
    /// </summary>
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new ReservationTable GanttTable
    {
      get
      {
        // The cast works because CreateGanttTable returns a ReservationTable. A subclass whose
        // override returns another table type would make this getter throw InvalidCastException.
        return (ReservationTable)base.GanttTable;
      }
    }

    protected override GanttTable CreateGanttTable()
    {
      return new ReservationTable((IGanttModel)null, false);
    }

    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public new ReservationSheet GanttSheet
    {
      get
      {
        // Depends in the same way on CreateScrollGanttSheet returning a ScrollReservationSheet.
        return (ReservationSheet)base.GanttSheet;
      }
    }

    protected override ScrollGanttSheet CreateScrollGanttSheet()
    {
      return new ScrollReservationSheet(false);
    }

    public IReservation GetReservationAt(int rowIndex)
    {
      return GanttTable.GetReservationAt(rowIndex);
    }

    public IReservation[] GetSelectedReservations()
    {
      return GanttTable.GetSelectedReservations();
    }

    public IReservation GetCurrentReservation()
    {
      return GanttTable.GetCurrentReservation();
    }

    public int GetRowHeight(IReservation reservation)
    {
      // The cast to object picks the table's general row overload.
      return GanttTable.GetRowHeight((object)reservation);
    }

    public void SetRowHeight(IReservation reservation, int height)
    {
      GanttTable.SetRowHeight((object)reservation, height);
    }

    public bool IsRowVisible(IReservation reservation)
    {
      return GanttTable.IsRowVisible((object)reservation);
    }

    public void MoveReservationUp(IReservation reservation)
    {
      GanttTable.MoveUp(reservation);
    }

    public void MoveReservationDown(IReservation reservation)
    {
      GanttTable.MoveDown(reservation);
    }
  }
}

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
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
	/// A Web interactive table specialized for Gantt charts that shows reservations.
	/// </summary>
	/// <remarks>
	/// A reservation is defined as a tuple of one activity and one resource.
	/// </remarks>
	[Description("Displays a hierarchical table of reservations."),
	LicenseProvider(typeof(ILOGWinFormsLicenseProvider)),
	ToolboxData("<{0}:ReservationTable runat=server></{0}:ReservationTable>")]
	public class ReservationTable : GanttTable, IReservationRowController
	{
		/// <summary>
		/// Creates a reservation table.
		/// </summary>
		public ReservationTable()
			: base(new WF.ReservationTable((IGanttModel)null, false))
		{
		}

		internal new WF.ReservationTable InnerControl
		{
			get
			{
				return (WF.ReservationTable)base.InnerControl;
			}
		}

		/// <summary>
		/// Gets the reservation at the given index.
		/// </summary>
		/// <param name="rowIndex">
		/// Row index of the desired reservation.
		/// </param>
		/// <returns>
		/// The reservation at that row position.
		/// </returns>
		public ILOG.Views.Gantt.Data.IReservation GetReservationAt(int rowIndex)
		{
			return InnerControl.GetReservationAt(rowIndex);
		}

		/// <summary>
		/// Gets an array of reservations for all the selected rows.
		/// </summary>
		/// <returns>
		/// An array of the selected reservations.
		/// </returns>
		public ILOG.Views.Gantt.Data.IReservation[] GetSelectedReservations()
		{
			return InnerControl.GetSelectedReservations();
		}

		/// <summary>
		/// Gets the currently selected reservation.
		/// </summary>
		/// <returns>
		/// The currently selected reservation, if any.
		/// </returns>
		public ILOG.Views.Gantt.Data.IReservation GetCurrentReservation()
		{
			return InnerControl.GetCurrentReservation();
		}

		/// <summary>
		/// Joins resource and activity IDs into one key; an ID containing this separator would be
		/// split at its first occurrence.
		/// </summary>
		static readonly string ReservationSeparator = "_&_";

		protected override string GetIDFromValue(object o)
		{
			ILOG.Views.Gantt.Data.IReservation r = o as ILOG.Views.Gantt.Data.IReservation;
			if (r != null)
			{
				// A reservation ID is the resource ID, the separator, then the activity ID; for
				// resource "R1" and activity "A7" it is "R1_&_A7".
				return r.Resource.ID + ReservationSeparator + r.Activity.ID;
			}
			// Any row that is not a reservation is treated as a group row and identified by its
			// group ID.
			return PropertyDescriptorUtil.GetGroupID(o);
		}

		protected override object GetValueFromID(string id)
		{
			if (GanttModel == null)
			{
				return null;
			}
			// IDs without the separator, or reservations no longer in the model, fall back to
			// group lookup.
			int k = id.IndexOf(ReservationSeparator);
			if (k != -1)
			{
				string rID = id.Substring(0, k);
				string acId = id.Substring(k + ReservationSeparator.Length);
				// FindReservation takes the activity ID first, the reverse of the order in the
				// key.
				object o = GanttModel.FindReservation(acId, rID);
				if (o != null)
				{
					return o;
				}
			}
			return TreeModelView.FindGroup(id);
		}

	}
}

/*
 * Web control that wraps a Windows Forms reservation chart and forwards row, selection, expansion
 * and bounds calls to it. Returned bounds are offset into the control's coordinates. Reservations
 * get string IDs by joining their resource and activity IDs with a separator, and GetValueFromID
 * reverses this through the Gantt model, falling back to a group lookup. RenderImageMapAreas scans
 * rows from the first visible one and writes image-map areas that carry tooltips for each
 * reservation's bars. It uses per-style tooltips when EnableStyleToolTips is set and one tooltip
 * per activity otherwise.
 */
using System.Web.UI;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Gantt;
using System.Collections;
using System;
using ILOG.Views.Internal;
using System.Drawing;
namespace ILOG.Views.Gantt.Web.UI
{
    [ToolboxData("<{0}:ReservationChart runat=server></{0}:ReservationChart>"),
      System.ComponentModel.Description("Displays a Gantt chart of reservations."),
      System.ComponentModel.LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    public class ReservationChart : HierarchyChart, IReservationRowController
    {
        /// <summary>
        /// Builds the inner Windows Forms chart and passes it to the base class; InnerControl later
        /// casts it back.
        /// </summary>
        public ReservationChart () :
            base(new ILOG.Views.Gantt.Windows.Forms.ReservationChart(false))
        {
        }

        /// <summary>
        /// Hides the base property with the concrete chart type. The cast holds because the
        /// constructor supplies that type.
        /// </summary>
        internal new ILOG.Views.Gantt.Windows.Forms.ReservationChart InnerControl
        {
            get { return (ILOG.Views.Gantt.Windows.Forms.ReservationChart)base.InnerControl; }
        }

        public IReservation GetReservationAt(int rowIndex)
        {
            return InnerControl.GetReservationAt(rowIndex);
        }
        
        public IReservation[] GetSelectedReservations()
        {
            return InnerControl.GetSelectedReservations();
        }

        public IReservation GetCurrentReservation()
        {
            return InnerControl. GetCurrentReservation();
        }

        public int GetRowHeight(IReservation reservation)
        {            
            return InnerControl.GetRowHeight(reservation);
        }

        public void SetRowHeight(IReservation reservation, int height)
        {
            InnerControl.SetRowHeight(reservation, height);
        }
      
        /// <summary>
        /// Expansion and visibility calls are forwarded to the inner chart's GanttTable, with the
        /// reservation naming the row.
        /// </summary>
        public bool IsExpanded(IReservation reservation)
        {
            return InnerControl.GanttTable.IsRowExpanded(reservation);
        }

        public void Expand(IReservation reservation)
        {
            InnerControl.GanttTable.ExpandRow(reservation);
        }

        public void Collapse(IReservation reservation)
        {
            InnerControl.GanttTable.CollapseRow(reservation);
        }

        public bool IsRowVisible(IReservation reservation)
        {
            return InnerControl.GanttTable.IsRowVisible(reservation);
        }
      
        public void ExpandAll(IReservation reservation)
        {
            InnerControl.GanttTable.ExpandAll(reservation);
        }

        public void CollapseAll(IReservation reservation)
        {
            InnerControl.GanttTable.CollapseAll(reservation);
        }

        /// <summary>
        /// A reservation whose resource ID is R1 and activity ID is A2 becomes "R1_&amp;_A2". Any
        /// other object is treated as a group and gets its ID from PropertyDescriptorUtil.
        /// </summary>
        protected override string GetIDFromValue (object o)
        {
            IReservation reservation = o as IReservation;
            if (reservation != null)
                return reservation.Resource.ID + ReservationSeparator + reservation.Activity.ID;
            else
                return PropertyDescriptorUtil.GetGroupID(o);
        }

        /// <summary>
        /// Returns null when there is no Gantt model. The ID is split at the first separator into
        /// resource and activity parts. If there is no separator, or no reservation matches, the
        /// whole ID is looked up as a group.
        /// </summary>
        protected override object GetValueFromID (string id)
        {
            if (GanttModel == null)
                return null;
            int index = id.IndexOf(ReservationSeparator);
            if (index != -1)
            {
                string resourceId = id.Substring(0, index);
                string activityId = id.Substring(index + ReservationSeparator.Length);
                object o = GanttModel.FindReservation(activityId, resourceId);
                if (o != null) return o;
            }
            return InnerControl.GanttTable.TreeModelView.FindGroup(id);
        }

        protected override void RenderImageMapAreas(HtmlTextWriter writer)
        {
            base.RenderImageMapAreas(writer);

            int rowCount = RowCount;
            Rectangle timeRectangle = InnerControl.GanttSheet.TimeRectangle;

            // The loop ends at the first row whose top lies below the bottom of the time
            // rectangle.
            for (int rowIndex = InnerControl.GanttSheet.FirstVisibleRow; rowIndex < rowCount; rowIndex++)
            {
                Rectangle rowBounds = InnerControl.GanttSheet.GetRowBounds(rowIndex);
                if (rowBounds.Y > timeRectangle.Bottom)
                    break;
                IReservation reservation = InnerControl.GanttSheet.GetReservationAt(rowIndex);
                if (reservation != null)
                {
                    IActivity activity = reservation.Activity;
      
                    if (EnableStyleToolTips)
                    {
                        // gets the different style configurations.
                        using (Graphics graphics = InnerControl.CreateGraphics())
                        {
                            ActivityBarStyleCollection activityBarStyles = InnerControl.GanttSheet.InternalGetActivityBarStyles(reservation);
                            // Styles are written in reverse order. In an HTML image map the first
                            // matching area wins where areas overlap, so the last style's area
                            // takes precedence.
                            ArrayList activityBarStylesArray = new ArrayList(activityBarStyles);
                            activityBarStylesArray.Reverse();

                            foreach (ActivityBarStyle activityBarStyle in activityBarStylesArray)
                            {
                                if (activityBarStyle.ShowToolTip)
                                {
                                    RectangleF activityBarBounds = activityBarStyle.GetBarAndSymbolBounds(graphics, reservation, InnerControl.GanttSheet, rowBounds.Y);

                                    // Bounds are rounded outward to whole pixels and clipped to
                                    // the time rectangle. A bar entirely outside it leaves an
                                    // empty rectangle and produces no area.
                                    Rectangle intRect = Rectangle.Ceiling(activityBarBounds);
                                    intRect.Intersect(timeRectangle);
                                    if (intRect.Width != 0 && intRect.Height != 0)
                                    {
                                        string activityTooltip = InnerControl.GanttSheet.GetStyleToolTip(reservation, activityBarStyle);
                                        // Styles with an empty tooltip produce no area.
                                        if (activityTooltip.Length != 0)
                                        {
                                            // Shifts sheet-relative bounds by the scroll sheet's
                                            // left and the sheet's top, the same offsets the
                                            // bounds methods below apply.
                                            intRect.X += InnerControl.ScrollGanttSheet.Left;
                                            intRect.Y += InnerControl.GanttSheet.Top;
                                            AddToolTipMapArea(writer, intRect, activityTooltip, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without style tooltips, one area per reservation covers the activity bar
                        // and shows the activity's tooltip.
                        RectangleF activityBarBounds = InnerControl.GanttSheet.GetActivityBarBounds(reservation);

                        Rectangle intRect = Rectangle.Ceiling(activityBarBounds);
                        intRect.Intersect(timeRectangle);
                        if (intRect.Width != 0 && intRect.Height != 0)
                        {
                            string activityTooltip = InnerControl.GanttSheet.GetActivityToolTip(activity);
                            if (activityTooltip.Length != 0)
                            {
                                intRect.X += InnerControl.ScrollGanttSheet.Left;
                                intRect.Y += InnerControl.GanttSheet.Top;
                                AddToolTipMapArea(writer, intRect, activityTooltip, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same offsets as RenderImageMapAreas, converting sheet-relative bounds into
        /// the control's coordinates.
        /// </summary>
        public RectangleF GetActivityBounds(IReservation reservation)
        {
            RectangleF r = InnerControl.GanttSheet.GetActivityBounds(reservation);
            r.X += InnerControl.ScrollGanttSheet.Left;
            r.Y += InnerControl.GanttSheet.Top;
            return r;
        }

        public RectangleF GetActivityBarBounds(IReservation reservation)
        {
            RectangleF r = InnerControl.GanttSheet.GetActivityBarBounds(reservation);
            r.X += InnerControl.ScrollGanttSheet.Left;
            r.Y += InnerControl.GanttSheet.Top;
            return r;
        }

        public void MoveReservationUp(IReservation reservation)
        {
            InnerControl.MoveReservationUp(reservation);
        }
      
        /// <summary>
        /// Forwards to the inner chart's MoveReservationDown for the given reservation.
        /// </summary>
        public void MoveResourceDown(IReservation reservation)
        {
            InnerControl.MoveReservationDown(reservation);
        }

        /// <summary>
        /// Separates resource and activity IDs. GetValueFromID splits an ID at the first occurrence
        /// of this string.
        /// </summary>
        static private readonly string ReservationSeparator = "_&_";
    }
}

/*
 * Exposes a Windows Forms reservation sheet as a web control. Every public query forwards to the
 * wrapped inner sheet. When the page renders, RenderImageMapAreas walks the visible rows and
 * writes HTML image-map areas that carry tooltips. With EnableStyleToolTips set, it writes one
 * area per tooltip-enabled bar style of each reservation; otherwise it writes one area per
 * activity bar.
 */
namespace ILOG.Views.Gantt.Web.UI
{
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using ILOG.Views.Gantt.Data;
    using GWin = ILOG.Views.Gantt.Windows.Forms;

    /// <summary>
    /// Provides a chart where each line represents a reservation bar along the
    /// time. The component must be connected to a reservation table.
    /// </summary>
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    [Description("Displays a chart where each line represents a reservation bar along the time. The component must be connected to a reservation table.")]
    [Designer("ILOG.Views.Gantt.Web.UI.Design.ReservationSheetDesigner")]
    [ToolboxData("<{0}:ReservationSheet runat=server></{0}:ReservationSheet>")]
    public class ReservationSheet : GanttSheet
    {
        /// <summary>
        /// The base class keeps this new inner sheet as InnerControl, and every method below
        /// forwards to it.
        /// </summary>
        public ReservationSheet() : base(new GWin.ReservationSheet(false))
        {
        }

        /// <summary>
        /// Hides the base property with a typed view; the cast holds because the constructor
        /// supplies a GWin.ReservationSheet.
        /// </summary>
        internal new GWin.ReservationSheet InnerControl
        {
            get { return (GWin.ReservationSheet) base.InnerControl; }
        }

        public int GetRowIndex(IReservation reservation)
        {
            return InnerControl.GetRowIndex(reservation);
        }

        public IReservation GetReservationAt(int rowIndex)
        {
            return InnerControl.GetReservationAt(rowIndex);
        }

        public RectangleF GetActivityBounds(IReservation reservation)
        {
            return InnerControl.GetActivityBounds(reservation);
        }

        public RectangleF GetActivityBarBounds(IReservation reservation)
        {
            return InnerControl.GetActivityBarBounds(reservation);
        }

        /// <summary>
        /// Starts at FirstVisibleRow and skips rows without a reservation. Each area is the bar's
        /// bounds rounded to whole pixels and clipped to the visible time rectangle; an area is
        /// written only when its clipped size is non-zero and its tooltip text is non-empty.
        /// </summary>
        protected override void RenderImageMapAreas(HtmlTextWriter writer)
        {
            int rowCount = RowCount;
            Rectangle visibleBounds = TimeRectangle;
            for (int i = FirstVisibleRow; i < rowCount; i++)
            {
                Rectangle rowBounds = GetRowBounds(i);
                // The loop ends at the first row whose top lies below the visible bottom, on the
                // assumption that later rows lie further down.
                if (rowBounds.Y > visibleBounds.Bottom)
                {
                    return;
                }
                IReservation reservation = GetReservationAt(i);
                if (reservation != null)
                {
                    IActivity activity = reservation.Activity;
                    if (EnableStyleToolTips)
                    {
                        // A Graphics is needed to measure bar and symbol bounds; the using block
                        // disposes it after each reservation.
                        using (Graphics gr = InnerControl.CreateGraphics())
                        {
                            GWin.ActivityBarStyleCollection activityStyles =
                                InnerControl.
                                    InternalGetActivityBarStyles(reservation);
                            // The styles are copied and reversed so the last style is written
                            // first; in an HTML image map the first listed area wins where areas
                            // overlap.
                            ArrayList all = new ArrayList(activityStyles);
                            all.Reverse();
                            foreach (GWin.ActivityBarStyle cur in all)
                            {
                                if (cur.ShowToolTip)
                                {
                                    RectangleF box =
                                        cur.GetBarAndSymbolBounds(gr, reservation,
                                                                  InnerControl,
                                                                  rowBounds.Y);
                                    // Rectangle.Ceiling rounds X, Y, Width and Height up
                                    // separately, so (10.2, 5.5, 3.1, 2.0) becomes (11, 6, 4, 2).
                                    // Intersect then clips that to the visible time rectangle.
                                    Rectangle ibox = Rectangle.Ceiling(box);
                                    ibox.Intersect(visibleBounds);
                                    // A zero width or height means the bar lies wholly outside the
                                    // visible area, so no area is written.
                                    if (ibox.Width != 0 && ibox.Height != 0)
                                    {
                                        string s =
                                            InnerControl.GetStyleToolTip(reservation,
                                                                         cur);
                                        if (s.Length != 0)
                                        {
                                            AddToolTipMapArea(writer, ibox, s, null);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without style tooltips, a single area covers the activity bar and shows
                        // the activity's own tooltip text.
                        RectangleF box = GetActivityBarBounds(reservation);
                        Rectangle ibox = Rectangle.Ceiling(box);
                        ibox.Intersect(visibleBounds);
                        if (ibox.Width != 0 && ibox.Height != 0)
                        {
                            string s = InnerControl.GetActivityToolTip(activity);
                            if (s.Length != 0)
                            {
                                AddToolTipMapArea(writer, ibox, s, null);
                            }
                        }
                    }
                }
            }
        }
    }
}

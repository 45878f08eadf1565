/*
 * Exposes a Windows Forms schedule sheet as a web control. The constructor builds the inner sheet,
 * and most members pass straight through to it. Three layout events of the inner sheet are caught
 * and raised again to this control's subscribers, with this control as sender; the handlers are
 * attached in the constructor and detached in Dispose. At render time, RenderImageMapAreas walks
 * the visible rows and writes image map areas carrying tooltip text. It writes one area per
 * visible activity bar, or per tooltip-enabled bar style.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.Design;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI {
    // ==================================================================
    // Class ScheduleSheet
    // ------------------------------------------------------------------
    /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/*' />
    /// <internalonly/>
    [ToolboxData("<{0}:ScheduleSheet runat=server></{0}:ScheduleSheet>")]
    [Designer("ILOG.Views.Gantt.Web.UI.Design.ScheduleSheetDesigner")]
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    [Description("Displays a chart where each line represents activity bars for the reservations of a resource along the time. The component must be connected to a resource table.")]
    public class ScheduleSheet : ILOG.Views.Gantt.Web.UI.GanttSheet {
        /// <summary>
        /// Subscriber lists for the three forwarded events. They are filled and drained by the
        /// synchronized add and remove accessors below and read by the inner-sheet handlers.
        /// </summary>
        private RowLayoutStyleEventHandler rowLayoutStyle;
        private QueryReservationZOrderEventHandler queryReservationZOrder;
        private LayoutReservationsEventHandler layoutReservations;

        // ==============================================================
        // Constructor
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Constructor[@name="ScheduleSheet"]/*' />
        public ScheduleSheet()
            : base(new ILOG.Views.Gantt.Windows.Forms.ScheduleSheet(false)) {
            // Hooked once per instance. The same three handlers are removed in Dispose, so both
            // places must change together when an event is added.
            InnerControl.RowLayoutStyle +=
                new RowLayoutStyleEventHandler(InnerControl_RowLayoutStyle);
            InnerControl.QueryReservationZOrder +=
                new QueryReservationZOrderEventHandler(InnerControl_QueryReservationZOrder);
            InnerControl.LayoutReservations +=
                new LayoutReservationsEventHandler(InnerControl_LayoutReservations);
        }

        // ==============================================================
        // Property InnerControl
        // --------------------------------------------------------------
        internal new Views.Gantt.Windows.Forms.ScheduleSheet InnerControl {
            get { return (Views.Gantt.Windows.Forms.ScheduleSheet)base.InnerControl; }
        }

        // ==============================================================
        // Method Dispose
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Member[@name="M:System.ComponentModel.Component.Dispose"]/*' />
        public override void Dispose() {
            // Unhook from the inner sheet before base disposal, removing exactly the delegates
            // added in the constructor.
            InnerControl.RowLayoutStyle -=
                new RowLayoutStyleEventHandler(InnerControl_RowLayoutStyle);
            InnerControl.QueryReservationZOrder -=
                new QueryReservationZOrderEventHandler(InnerControl_QueryReservationZOrder);
            InnerControl.LayoutReservations -=
                new LayoutReservationsEventHandler(InnerControl_LayoutReservations);
            base.Dispose();
        }

        private void InnerControl_RowLayoutStyle(object sender,
                                        RowLayoutStyleEventArgs e) {
            // Nothing is raised without subscribers. Otherwise they receive the inner sheet's own
            // args object unchanged, with only the sender replaced by this web control.
            if (rowLayoutStyle != null) {
                rowLayoutStyle(this, e);
            }
        }

        private void InnerControl_QueryReservationZOrder(object sender,
                                        QueryReservationZOrderEventArgs e) {
            if (queryReservationZOrder != null) {
                queryReservationZOrder(this, e);
            }
        }

        private void InnerControl_LayoutReservations(object sender,
                                        LayoutReservationsEventArgs args) {
            if (layoutReservations != null) {
                layoutReservations(this, args);
            }
        }

        // ==============================================================
        // Method GetRowIndex
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Method[@name="GetRowIndex(ILOG.Views.Gantt.Data.IResource)"]/*' />
        public int GetRowIndex(IResource resource) {
            // Row and resource lookups are answered by the inner sheet. RenderImageMapAreas uses
            // GetResourceAt to map each visible row to its resource.
            return InnerControl.GetRowIndex(resource);
        }


        // ==============================================================
        // Method GetResourceAt
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Method[@name="GetResourceAt(System.Int32)"]/*' />
        public IResource GetResourceAt(int rowIndex) {
            return InnerControl.GetResourceAt(rowIndex);
        }

        // ==============================================================
        // Property ActivityLayoutStyle
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Property[@name="ActivityLayoutStyle"]/*' />
        [Category("Appearance")]
        [DefaultValue(ILOG.Views.Gantt.Windows.Forms.ActivityLayoutStyle.Pretty)]
        [Description("The style of layout for activities in a schedule sheet row.")]
        [ILOG.Views.Internal.ViewStateProperty()]
        public ILOG.Views.Gantt.Windows.Forms.ActivityLayoutStyle ActivityLayoutStyle {
            // The value is stored on the inner sheet, not in a field of this class.
            get { return InnerControl.ActivityLayoutStyle; }
            set { InnerControl.ActivityLayoutStyle = value; }
        }

        // ==============================================================
        // Event RowLayoutStyle
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Event[@name="RowLayoutStyle"]/*' />
        [Category("Appearance")]
        [Description("Event fired to query the layout style that will be used to layout the reservation of a specified resource.")]
        public event RowLayoutStyleEventHandler RowLayoutStyle {
            // Synchronized accessors lock on this instance while combining delegates, so
            // concurrent subscriptions don't overwrite each other.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { rowLayoutStyle += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { rowLayoutStyle -= value; }
        }

        // ==============================================================
        // Event QueryReservationZOrder
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Event[@name="QueryReservationZOrder"]/*' />
        [Description("Event fired to query the z-order of a reservation in a row.")]
        [Category("Appearance")]
        public event QueryReservationZOrderEventHandler QueryReservationZOrder {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { queryReservationZOrder += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { queryReservationZOrder -= value; }
        }

        // ==============================================================
        // Event LayoutReservations
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Event[@name="LayoutReservations"]/*' />
        [Category("Appearance")]
        [Description("Event fired to layout reservations in a row.")]
        public event LayoutReservationsEventHandler LayoutReservations {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { layoutReservations += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { layoutReservations -= value; }
        }

        // ==============================================================
        // Method GetActivityBounds
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Method[@name="GetActivityBounds(ILOG.Views.Gantt.Data.IReservation)"]/*' />
        public RectangleF GetActivityBounds(IReservation reservation) {
            return InnerControl.GetActivityBounds(reservation);
        }


        // ==============================================================
        // Method GetActivityBarBounds
        // --------------------------------------------------------------
        /// <include file='doc.xml' path='/ILOG.Views.Doc/Type[@name="ScheduleSheet"]/Method[@name="GetActivityBarBounds(ILOG.Views.Gantt.Data.IReservation)"]/*' />
        public RectangleF GetActivityBarBounds(IReservation reservation) {
            // RenderImageMapAreas uses these bounds' Y as the row offset for style bounds. Without
            // style tooltips, it uses the bounds themselves as the area.
            return InnerControl.GetActivityBarBounds(reservation);
        }

        protected override void RenderImageMapAreas(
            HtmlTextWriter writer) {
            // Rows are taken from FirstVisibleRow onward. The loop stops at the first row whose
            // top lies below the time rectangle's bottom, and later rows are not examined.
            int rowCount = RowCount;
            Rectangle timeRect = TimeRectangle;

            for (int i = FirstVisibleRow; i < rowCount; i++) {
                Rectangle rowRect = GetRowBounds(i);
                if (rowRect.Y > timeRect.Bottom)
                    break;

                IResource resource = GetResourceAt(i);
                // A row without a resource produces no areas.
                if (resource == null)
                    continue;

                foreach (IReservation reservation in resource.Reservations) {
                    IActivity activity = reservation.Activity;

                    // With style tooltips, each bar style that shows a tooltip gets its own area.
                    // Otherwise one area per reservation carries the activity's tooltip.
                    if (EnableStyleToolTips) {
                        // One Graphics per reservation is created from the inner sheet to measure
                        // style bounds. It is released in the finally block even if a style
                        // throws.
                        Graphics graphics = InnerControl.CreateGraphics();
                        try {
                            ActivityBarStyleCollection styles =
                                InnerControl.InternalGetActivityBarStyles(
                                    reservation);
                            // The styles are copied before reversing, so the collection itself
                            // keeps its order. In an HTML image map the first listed area wins
                            // where areas overlap, so writing the last style first gives it
                            // precedence.
                            ArrayList reversedStyles =
                                new ArrayList(styles);
                            reversedStyles.Reverse();
                            foreach (ILOG.Views.Gantt.Windows.Forms.ActivityBarStyle style in reversedStyles) {
                                if (!style.ShowToolTip)
                                    continue;

                                RectangleF activityBarRect =
                                    GetActivityBarBounds(reservation);
                                // A style may cover more than the bar, such as a symbol, so its
                                // own bounds are computed, anchored at the bar's Y truncated to an
                                // integer.
                                RectangleF activityRect =
                                    style.GetBarAndSymbolBounds(
                                    graphics,
                                    reservation,
                                    InnerControl,
                                    (int)activityBarRect.Y);
                                // Rectangle.Ceiling rounds each coordinate and size up, so (10.2,
                                // 4.5, 20.5, 8.0) becomes (11, 5, 21, 8). Intersecting with the
                                // time rectangle then clips the area to the chart, and a bar
                                // wholly outside ends with zero width or height and is skipped.
                                Rectangle iactivityRect =
                                    Rectangle.Ceiling(activityRect);
                                iactivityRect.Intersect(timeRect);
                                if (!(iactivityRect.Width == 0 ||
                                    iactivityRect.Height == 0)) {
                                    string styleTooltip =
                                        InnerControl.GetStyleToolTip(
                                        reservation, style);
                                    // A style with an empty tooltip adds no area.
                                    if (styleTooltip.Length != 0)
                                        AddToolTipMapArea(writer,
                                            iactivityRect,
                                            styleTooltip, null);
                                }
                            }
                        } finally {
                            if (graphics != null)
                                graphics.Dispose();
                        }
                    } else {
                        // Without style tooltips, the plain bar bounds become the area, with the
                        // same rounding and clipping as above.
                        RectangleF activityRect =
                            GetActivityBarBounds(reservation);
                        Rectangle iactivityRect =
                            Rectangle.Ceiling(activityRect);
                        iactivityRect.Intersect(timeRect);
                        if (!(iactivityRect.Width == 0 ||
                            iactivityRect.Height == 0)) {
                            string toolTip =
                                InnerControl.GetActivityToolTip(activity);
                            // An empty activity tooltip adds no area, so the map only gets areas
                            // that carry text.
                            if (toolTip.Length != 0)
                                AddToolTipMapArea(writer, iactivityRect,
                                    toolTip,
                                    null);
                        }
                    }
                }
            }
        }
    }
}

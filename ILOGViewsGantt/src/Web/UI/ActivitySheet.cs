namespace ILOG.Views.Gantt.Web.UI
{
	using ILOG.Views.Internal;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Gantt.Windows.Forms;

    using System.ComponentModel;
    using System.Drawing;
    using System.Web.UI;
    using System.Web.UI.Design.WebControls;


    /// <summary>
    /// Displays a chart where each line displays an activity bar along the time.
    /// The component must be connected to an activity table.
    /// </summary>
    [
        LicenseProvider(typeof(ILOGWinFormsLicenseProvider))
    ]
    [
    ToolboxData("<{0}:ActivitySheet runat=server></{0}:ActivitySheet>"),
    Designer("ILOG.Views.Gantt.Web.UI.Design.ActivitySheetDesigner"),
    Description("Displays a chart where each line displays an activity bar along the time. The component must be connected to an activity table.")
    ]
    public class ActivitySheet : GanttSheet
    {
        ///<summary>
        /// Creates an instance of this control.
        ///</summary>
        public ActivitySheet() : base(new ILOG.Views.Gantt.Windows.Forms.ActivitySheet(false))
        {
        }

        /// <summary>
        /// The cast holds because the only constructor passes a Windows Forms ActivitySheet to the
        /// base.
        /// </summary>
        internal new ILOG.Views.Gantt.Windows.Forms.ActivitySheet InnerControl
        {
            get
            {
                return (ILOG.Views.Gantt.Windows.Forms.ActivitySheet)base.InnerControl;
            }
        }

        /// <summary>
        /// Retrieves the index of a given activity in the
        /// associated activity model.
        /// </summary>
        /// <param name="activity">the activity whose index
        /// is to be retrieved</param>
        /// <returns>the index of the activity</returns>
        public int GetRowIndex(IActivity activity)
        {
            return InnerControl.GetRowIndex(activity);
        }

        /// <summary>
        /// Retrieves the activity at the given row.
        /// </summary>
        /// <param name="rowIndex">the index of the
        /// activity to retrieve</param>
        /// <returns>the activity at the given row index.</returns>
        public IActivity GetActivityAt(int rowIndex)
        {
            return InnerControl.GetActivityAt(rowIndex);
        }

        /// <summary>
        /// Specifies whether the user will handle the painting of constraint links.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates if the user will handle the painting of constraint links.")]
        [DefaultValue(false)]
        [ViewStateProperty]
        public bool ConstraintsOwnerDraw
        {
            get { return InnerControl.ConstraintsOwnerDraw; }
            set { InnerControl.ConstraintsOwnerDraw = value; }
        }

        /// <summary>
        /// Occurs when an activity sheet draws constraint links in owner draw mode.
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when the activity sheet draws constraint links in owner draw mode.")]
        public event DrawConstraintLinkEventHandler DrawConstraintLink
        {
            // Handlers are attached directly to the inner control, so they fire whenever it draws
            // links in owner draw mode.
            add { InnerControl.DrawConstraintLink += value; }
            remove { InnerControl.DrawConstraintLink -= value; }
        }

        /// <summary>
        /// Occurs when an activity sheet does hit testing on constraint links in owner draw mode.
        /// </summary>
        [Category("Behavior")]
        [Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")]
        public event HitTestConstraintLinkEventHandler HitTestConstraintLink
        {
            add { InnerControl.HitTestConstraintLink += value; }
            remove { InnerControl.HitTestConstraintLink -= value; }
        }

        /// <summary>
        /// Gets and sets the style of links paths between activities.
        /// </summary>
        [ViewStateProperty]
        [DefaultValue(ConstraintLinkStyle.Direct)]
        [Category("Appearance")]
        [Description("The style of constraint links between activities.")]
        public ConstraintLinkStyle ConstraintLinkStyle
        {
            get { return InnerControl.ConstraintLinkStyle; }
            set { InnerControl.ConstraintLinkStyle = value; }
        }

        /// <summary>
        /// Gets or sets the color of the constraint links.
        /// </summary>
        /// <remarks>
        /// Set it to Color.Empty to use the repository value.
        /// </remarks>
        [ViewStateProperty]
        [AmbientValue(typeof(Color), "")]
        [Category("Colors")]
        [Description("The color of constraint links.")]
        public Color ConstraintsColor
        {
            get { return InnerControl.ConstraintsColor; }
            set { InnerControl.ConstraintsColor = value; }
        }

        /// <summary>
        /// Serialization follows the inner control's own decision for ConstraintsColor. The lookup
        /// is by name, so both properties must keep that name.
        /// </summary>
        private bool ShouldSerializeConstraintsColor()
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(InnerControl)["ConstraintsColor"];
            return prop.ShouldSerializeValue(InnerControl);
        }

        /// <summary>
        /// Returns the bounds of the activity passed as a parameter, regardless of which 
        /// bars of the activity are visible.
        /// </summary>
        /// <param name="activity">The activity whose bounds are to be returned.</param>
        /// <returns>The bounds or RectangleF.Empty</returns>
        public RectangleF GetActivityBounds(IActivity activity)
        {
            return InnerControl.GetActivityBounds(activity);
        }

        /// <summary>
        /// Returns the bounds of the activity bar (excluding pinned bars) of the activity passed as a 
        /// parameter. The height of the activity is computed separately from that of its pinned bars.
        /// </summary>
        /// <param name="activity">The activity whose bounds are to be returned.</param>
        /// <returns>The bounds or RectangleF.Empty</returns>
        public RectangleF GetActivityBarBounds(IActivity activity)
        {
            return InnerControl.GetActivityBarBounds(activity);
        }

        /// <summary>
        /// Returns the bounds of the constraint passed as a parameter.
        /// </summary>
        /// <param name="constraint">The constraint whose bounds are to be returned.</param>
        /// <returns>The bounds or RectangleF.Empty</returns>
        public RectangleF GetConstraintBounds(IConstraint constraint)
        {
            return InnerControl.GetConstraintBounds(constraint);
        }

        /// <summary>This method is called by WebControl's Render method. It turns the global image map into a tooltip/area hotspot map.</summary>
        /// <param name="writer">HtmlTextWriter used to write Html into.</param>
        protected override void RenderImageMapAreas(HtmlTextWriter writer)
        {
            // Walks from the first visible row and stops at the first row that starts below the
            // time area. A row starting exactly at its bottom still gets an area, but clipping
            // gives it zero height and it is skipped.
            int last = RowCount;
            Rectangle timeRect = TimeRectangle;

            for (int row = FirstVisibleRow; row < last; row++)
            {
                Rectangle rowRect = GetRowBounds(row);
                if (rowRect.Y > timeRect.Bottom)
                    break;
                IActivity activity = GetActivityAt(row);
                if (activity != null)
                {
                    if (EnableStyleToolTips)
                    {
                        // One Graphics per activity is used to measure the bar and symbol bounds
                        // of each style.
                        using (Graphics g = InnerControl.CreateGraphics())
                        {
                            ActivityBarStyleCollection styles = InnerControl.InternalGetActivityBarStyles(activity);
                            // reverse order of list
                            System.Collections.ArrayList list = new System.Collections.ArrayList(styles);
                            list.Reverse();
                            // iterate (in reverse order)
                            foreach (ActivityBarStyle style in list)
                            {
                                if (style.ShowToolTip)
                                {
                                    RectangleF rr = style.GetBarAndSymbolBounds(g, activity, InnerControl, rowRect.Y);
                                    // Ceiling rounds each field up; for example, (10.2, 5.5, 20.1,
                                    // 3.0) becomes (11, 6, 21, 3). Intersect then clips the area
                                    // to the time area and leaves it empty when they do not
                                    // overlap.
                                    Rectangle ri = Rectangle.Ceiling(rr);
                                    ri.Intersect(timeRect);

                                    // A zero width or height means the bar lies outside the
                                    // visible time area, so no hotspot is written.
                                    if (ri.Width != 0 && ri.Height != 0)
                                    {
                                        string toolTip = InnerControl.GetStyleToolTip(activity, style);
                                        // An empty tooltip writes no area, so bars without text
                                        // get no hotspot.
                                        if (toolTip.Length != 0)
                                        {
                                            AddToolTipMapArea(writer, ri, toolTip, null);
                                        }
                                    }
                                }
                            } // foreach
                        } // using
                    }
                    else
                    {
                        // Without style tooltips, each activity gets one area from its activity
                        // bar bounds, pinned bars excluded.
                        RectangleF r = GetActivityBarBounds(activity);
                        Rectangle ri = Rectangle.Ceiling(r);
                        ri.Intersect(timeRect);

                        if (ri.Width != 0 && ri.Height != 0)
                        {
                            string toolTip = InnerControl.GetActivityToolTip(activity);
                            if (toolTip.Length != 0)
                            {
                                AddToolTipMapArea(writer, ri, toolTip, null);
                            }
                        }
                    }
                }
            } // for
        }
    }
}

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ILOG.Views;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms {
    /// <summary>
    /// Displays a TimeScale at the top and an ActivitySheet at 
    /// the bottom of a scroll sheet.
    /// This control provides a convenient way of creating user
    /// interfaces that let the user interactively edit the activities.
    /// It displays a TimeScale at the top and an ActivitySheet
    /// at the bottom of the ScrollSheet.
    /// You can interactively create, delete, move and resize
    /// activities or change the activities' properties (such as label
    /// text, colors, etc.)
    /// <image src="Images/ScrollActivitySheetImg1.jpg"></image>
    /// </summary>
    /// <example>
    /// This sample demonstrates how to access and control the standard activity sheet's features.
    /// <code>
    /// ScrollActivitySheet view = new ScrollActivitySheet();
    /// view.GanttSheet.CanResizeActivity = true;
    /// view.GanttSheet.CanMoveActivity = true;
    /// view.GanttSheet.CanInsertActivity = true;
    /// view.Text = "ScrollActivitySheet showing a Gantt chart";
    /// view.Run(true);
    /// </code>
    /// </example>
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    [Designer("ILOG.Views.Gantt.Windows.Forms.Design.ScrollActivitySheetDesigner")]
    [Description("Displays a TimeScale and a ActivitySheet synchronized in time.")]
    public class ScrollActivitySheet : ScrollGanttSheet {

        /// <summary>
        /// The public constructor always checks the licence; the internal one lets callers in this
        /// assembly skip the check.
        /// </summary>
        public ScrollActivitySheet()
            : this(true) {
        }

        internal ScrollActivitySheet(bool checkLicense)
            : base(checkLicense) {
        }

        /// <summary>
        /// Gets the <see cref="ActivitySheet"/> displayed in the 
        /// <see cref="ScrollActivitySheet"/>.
        /// </summary>
        [Browsable(false), ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivitySheet GanttSheet {
            // The cast relies on CreateGanttSheet always returning an ActivitySheet.
            get { return (ActivitySheet)base.GanttSheet; }
        }

        protected override GanttSheet CreateGanttSheet() {
            // false skips a second licence check on the inner sheet, which this control has
            // already done.
            return new ActivitySheet(false);
        }

        [Category("Behavior")]
        [Description("Event fired before a constraint is created using the mouse.")]
        public event BeforeCreateConstraintEventHandler BeforeCreateConstraint {
            // Handlers are attached straight to the inner sheet, so the sender seen by handlers is
            // whatever the sheet passes, not necessarily this control.
            add { GanttSheet.BeforeCreateConstraint += value; }
            remove { GanttSheet.BeforeCreateConstraint -= value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ConstraintLinkStyle"/> to use when drawing
        /// constraint links.
        /// </summary>
        [DefaultValue(ConstraintLinkStyle.Direct)]
        [Description("The style of constraint links between activities.")]
        [Category("Appearance")]
        public ConstraintLinkStyle ConstraintLinkStyle {
            get { return GanttSheet.ConstraintLinkStyle; }
            set { GanttSheet.ConstraintLinkStyle = value; }
        }

        [Category("Property Changed")]
        [Description("Occurs when the ConstraintLinkStyle property is changed on the control.")]
        public event EventHandler ConstraintLinkStyleChanged {
            add { GanttSheet.ConstraintLinkStyleChanged += value; }
            remove { GanttSheet.ConstraintLinkStyleChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="Color"/> used to color constraint links.
        /// </summary>
        [AmbientValue(typeof(Color), "")]
        [Description("The color of constraint links.")]
        [Category("Colors")]
        public Color ConstraintsColor {
            get { return GanttSheet.ConstraintsColor; }
            set { GanttSheet.ConstraintsColor = value; }
        }

        /// <summary>
        /// Found by name through reflection by the designer and serializer; it forwards to the
        /// sheet, so there is one source of truth for defaults.
        /// </summary>
        private bool ShouldSerializeConstraintsColor() {
            return GanttSheet.ShouldSerializeConstraintsColor();
        }

        [Category("Property Changed")]
        [Description("Occurs when the ConstraintsColor property is changed on the control.")]
        public event EventHandler ConstraintsColorChanged {
            add { GanttSheet.ConstraintsColorChanged += value; }
            remove { GanttSheet.ConstraintsColorChanged -= value; }
        }

        /// <summary>
        /// Specifies whether the user will paint the constraint links. 
        /// </summary>      
        [DefaultValue(false)]
        [Category("Behavior")]
        [Localizable(true)]
        [Description("Indicates if the user will handle the painting of constraint links.")]
        public bool ConstraintsOwnerDraw {
            get { return GanttSheet.ConstraintsOwnerDraw; }
            set { GanttSheet.ConstraintsOwnerDraw = value; }
        }

        [Category("Property Changed")]
        [Description("Occurs when the ConstraintsOwnerDraw property is changed on the control.")]
        public event EventHandler ConstraintsOwnerDrawChanged {
            add { GanttSheet.ConstraintsOwnerDrawChanged += value; }
            remove { GanttSheet.ConstraintsOwnerDrawChanged -= value; }
        }

        [Category("Behavior")]
        [Description("Occurs when the activity sheet draws constraint links in owner draw mode.")]
        public event DrawConstraintLinkEventHandler DrawConstraintLink {
            add { GanttSheet.DrawConstraintLink += value; }
            remove { GanttSheet.DrawConstraintLink -= value; }
        }

        [Category("Behavior")]
        [Description("Occurs when the activity sheet does hit testing on constraint links in owner draw mode.")]
        public event HitTestConstraintLinkEventHandler HitTestConstraintLink {
            add { GanttSheet.HitTestConstraintLink += value; }
            remove { GanttSheet.HitTestConstraintLink -= value; }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether constraints can be created using the mouse.")]
        public bool CanCreateConstraint {
            get { return GanttSheet.CanCreateConstraint; }
            set { GanttSheet.CanCreateConstraint = value; }
        }

        [Category("Property Changed")]
        [Description("Occurs when the CanCreateConstraint property is changed on the control.")]
        public event System.EventHandler CanCreateConstraintChanged {
            add { GanttSheet.CanCreateConstraintChanged += value; }
            remove { GanttSheet.CanCreateConstraintChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the Cursor the user sees when creating a dependency.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("The Cursor used when creating a constraint.")]
        public Cursor CreateConstraintCursor {
            get { return GanttSheet.CreateConstraintCursor; }
            set { GanttSheet.CreateConstraintCursor = value; }
        }

        /// <summary>
        /// Reset and ShouldSerialize pairs are found by naming convention, so they must keep the
        /// property's name.
        /// </summary>
        private void ResetCreateConstraintCursor() {
            GanttSheet.ResetCreateConstraintCursor();
        }

        private bool ShouldSerializeCreateConstraintCursor() {
            return GanttSheet.ShouldSerializeCreateConstraintCursor();
        }

        [Category("Property Changed")]
        [Description("Occurs when the CreateConstraintCursor property is changed on the control.")]
        public event System.EventHandler CreateConstraintCursorChanged {
            add { GanttSheet.CreateConstraintCursorChanged += value; }
            remove { GanttSheet.CreateConstraintCursorChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the format string used for tooltip
        /// (labels in original ProjectView) for constraints.
        /// </summary>
        [Category("Behavior")]
        [Description("The format of tooltip for constraints.")]
        public string ConstraintToolTip {
            // The value is stored only on the inner sheet; this control keeps no copy.
            get { return GanttSheet.ConstraintToolTip; }
            set { GanttSheet.ConstraintToolTip = value; }
        }

        private bool ShouldSerializeConstraintToolTip() {
            return GanttSheet.ShouldSerializeConstraintToolTip();
        }

        private void ResetConstraintToolTip() {
            GanttSheet.ResetConstraintToolTip();
        }

        [Category("Property Changed")]
        [Description("Occurs when the ConstraintToolTip property is changed on the control.")]
        public event EventHandler ConstraintToolTipChanged {
            add { GanttSheet.ConstraintToolTipChanged += value; }
            remove { GanttSheet.ConstraintToolTipChanged -= value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="IActivityRowController"/> used
        /// by this <see cref="ActivitySheet"/> to map activities to
        /// <see cref="IActivitySheet.Rows"/>.
        /// </summary>
        [Category("Data")]
        [DefaultValue(null)]
        [Description("The row controller for this activity sheet.")]
        public new IActivityRowController RowController {
            // Hides the base property with a narrower type. The cast throws if the base holds a
            // controller that is not an IActivityRowController.
            get { return (IActivityRowController)base.RowController; }
            set { base.RowController = value; }
        }

    }

}

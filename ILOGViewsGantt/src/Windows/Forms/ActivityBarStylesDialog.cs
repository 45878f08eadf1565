/*
 * Lets the user edit a list of Gantt activity bar styles: a DataGrid lists the styles, and three
 * tabs of editors show and change the selected one. The Styles setter clones the given styles into
 * a private list and binds the grid to it. Load then takes the grid's binding manager and
 * subscribes to PositionChanged, so each row change runs RefreshFromCurrentRow, which fills the
 * editors while _refreshingRow is set. Editor events call the Update methods, which write into
 * CurrentStyle and repaint the grid. The Styles getter hands back clones, and the cut, paste and
 * insert buttons change the bound list through its CurrencyManager.
 */
namespace ILOG.Views.Gantt.Windows.Forms
{
    using System;
    using System.Text;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Data;
    using ILOG.Views;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Windows.Forms;
    using ILOG.Views.Windows.Forms.Design;

    /// <summary>
    /// Displays a dialog box to edit the styles of bars in a Gantt Chart.
    /// </summary>
    [Description("Displays a dialog box to edit the styles of bars in a Gantt Chart.")]
    [Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
    [DesignTimeVisible(true)]
    [System.Security.Permissions.UIPermission(
         System.Security.Permissions.SecurityAction.Assert,
         Unrestricted = true)]
    public class
        ActivityBarStylesDialog : Form
    {
        /// <summary>
        /// The gradient choices offered by gradientEditor. Hatch is selected with the radio buttons
        /// and has no entry here.
        /// </summary>
        internal enum DialogBarFillStyle
        {
            /// <summary>
            /// Both conversion methods below fall back to this value for any fill they do not map.
            /// </summary>
            Horizontal,
            Vertical,
            VerticalRelief
        };

        /// <summary>
        /// Re-exposes the base ClientSize unchanged, so that ShouldSerializeClientSize below
        /// governs when the designer writes it.
        /// </summary>
        public new System.Drawing.Size ClientSize
        {
            get 
            { 
                return base.ClientSize; 
            }
            set 
            { 
                base.ClientSize = value;
            }
        }

        /// <summary>
        /// The designer writes ClientSize only when it differs from the value stored in the form's
        /// resources.
        /// </summary>
        private bool ShouldSerializeClientSize()
        {
            // A new ResourceManager is built on each call and reads the resources of this form
            // type. "$this.ClientSize" is the key that InitializeComponent's ApplyResources(this,
            // "$this") also reads.
            System.Resources.ResourceManager resources
                = new System.Resources.
                    ResourceManager(typeof(ActivityBarStylesDialog));

            // Size equality compares Width and Height, so a difference in either makes the
            // designer write the property.
            return ClientSize != (System.Drawing.Size)resources.
                       GetObject("$this.ClientSize");
        }

        /// <summary>
        /// Hidden from both the property grid and designer code, so the base scaling value is never
        /// persisted for this form.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override Size AutoScaleBaseSize
        {
            get 
            { 
                return base.AutoScaleBaseSize; 
            }
            set 
            { 
                base.AutoScaleBaseSize = value;
            }
        }

        /// <summary>
        /// Never serialized; the property is also hidden from the designer.
        /// </summary>
        private bool ShouldSerializeAutoScaleBaseSize()
        {
            return false;
        }

        /// <summary>
        /// Browsable(true) keeps Text in the property grid. ShouldSerializeText below decides
        /// whether it is written.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get 
            { 
                return base.Text; 
            }
            set 
            { 
                base.Text = value;
            }
        }

        /// <summary>
        /// The designer writes Text only when it differs from the resource string.
        /// </summary>
        private bool ShouldSerializeText()
        {
            System.Resources.ResourceManager resources
                = new System.Resources.
                    ResourceManager(typeof(ActivityBarStylesDialog));

            // The current title is compared by value with the "$this.Text" resource string, the
            // same entry ApplyResources gives the form.
            return Text != resources.GetString("$this.Text");
        }

        /// <summary>
        /// Initializes a new instance of the ActivityBarStylesDialog class.
        /// </summary>
        public ActivityBarStylesDialog()
        {
            // Must come first, because every control used below is created here.
            InitializeComponent();

            // Replaces the Name that InitializeComponent assigns to the form.
            Name = string.Empty;

            // DataGrid applies a table style only when its MappingName equals the bound list's
            // type name. This must therefore match the collection bound in the Styles setter.
            tableStyle.MappingName
                = typeof(ActivityBarStyleCollection).Name;

            // The field initializer has already set the default activity type, so the combo boxes
            // are filled before any ActivityType is assigned.
            UpdateComboBoxesWithBrowsableProperties();

            // EditedType tells each GenericValueEditor which type its Value holds. The Update
            // methods cast Value back to these same types, so the two sides must match: Color for
            // the colors, BarSymbolShape for the end symbols and BarSize for the bar.
            startBackgroundEditor.EditedType = typeof(Color);
            startForegroundEditor.EditedType = typeof(Color);
            startShapeEditor.EditedType = typeof(BarSymbolShape);

            endBackgroundEditor.EditedType = typeof(Color);
            endForegroundEditor.EditedType = typeof(Color);
            endShapeEditor.EditedType = typeof(BarSymbolShape);

            middleBackgroundEditor.EditedType = typeof(Color);
            middleForegroundEditor.EditedType = typeof(Color);
            middleShapeEditor.EditedType = typeof(BarSize);

            patternForeground.EditedType = typeof(Color);
            patternBackground.EditedType = typeof(Color);
            hatchEditor.EditedType = typeof(HatchStyle);
            // The hatch and gradient editors get a dedicated Editor object as well as their type.
            hatchEditor.Editor = new HatchStyleEditor();

            // Holds the dialog-only enum. GetActivityBarStyle converts its value before it is
            // stored in the bar.
            gradientEditor.EditedType = typeof(DialogBarFillStyle);
            gradientEditor.Editor = new GradientStyleEditor();

            leftColor.EditedType = typeof(Color);
            rightColor.EditedType = typeof(Color);

            // Set after InitializeComponent so it overrides the width applied from resources.
            dataGridAppearanceColumn.Width = 100;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when disposing is true. The base
            // class releases the form itself.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every combo box gets the same list of names. Clearing first keeps them from doubling
        /// when ActivityType is set again. The boxes are Sorted in InitializeComponent, so the
        /// names show alphabetically whatever order they arrive in.
        /// </summary>
        private void UpdateComboBoxesWithBrowsableProperties()
        {
            comboBoxInside.Items.Clear();
            comboBoxLeft.Items.Clear();
            comboBoxRight.Items.Clear();
            comboBoxAbove.Items.Clear();
            comboBoxBelow.Items.Clear();

            // GetBrowsableProperties is virtual, so an override changes the offered names. It also
            // runs from the constructor, before any subclass constructor body has run.
            string[] props = GetBrowsableProperties();

            foreach (string prop in props)
            {
                comboBoxInside.Items.Add(prop);
                comboBoxLeft.Items.Add(prop);
                comboBoxRight.Items.Add(prop);
                comboBoxAbove.Items.Add(prop);
                comboBoxBelow.Items.Add(prop);
            }
        }

        /// <summary>
        /// The tab header height is scaled along with the form. For example, a height of 18 with dy
        /// 1.25 gives 22.5, which the cast truncates to 22.
        /// </summary>
        protected override void ScaleCore(
            float dx, float dy)
        {
            // The base call scales the form and its controls. Afterwards only the tab header
            // height is scaled here; its width is kept.
            base.ScaleCore(dx, dy);

            // The float product is kept until the cast below truncates it.
            float height = this.tabControl1.ItemSize.Height * dy;
            this.tabControl1.ItemSize = new Size(
                this.tabControl1.ItemSize.Width, (int)height);
        }

        /// <summary>
        /// Subscribed to PositionChanged in Load, so the editors reload whenever the selected row
        /// moves.
        /// </summary>
        private void RowChanged(object sender, System.EventArgs e)
        {
            RefreshFromCurrentRow();
        }

        /// <summary>
        /// Any fill that is not a vertical gradient, including Hatch, is shown as Horizontal.
        /// </summary>
        private DialogBarFillStyle GetDialogBarFillStyle(ActivityBar bar)
        {
            // Example: VerticalReliefGradient shows as VerticalRelief, while Hatch and
            // HorizontalGradient both show as Horizontal.
            switch (bar.FillStyle)
            {
                case ActivityBarFillStyle.VerticalGradient:
                    return DialogBarFillStyle.Vertical;
                case ActivityBarFillStyle.VerticalReliefGradient:
                    return DialogBarFillStyle.VerticalRelief;
                case ActivityBarFillStyle.HorizontalGradient:
                default:
                    return DialogBarFillStyle.Horizontal;
            }
        }

        /// <summary>
        /// Never yields Hatch. The hatch fill is set only in the pattern branch of UpdateBarSymbol.
        /// </summary>
        private ActivityBarFillStyle GetActivityBarStyle(
            DialogBarFillStyle style)
        {
            // Example: Vertical becomes VerticalGradient, and Horizontal becomes
            // HorizontalGradient through the default branch.
            switch (style)
            {
                case DialogBarFillStyle.Vertical:
                    return ActivityBarFillStyle.VerticalGradient;
                case DialogBarFillStyle.VerticalRelief:
                    return ActivityBarFillStyle.VerticalReliefGradient;
                default:
                    return ActivityBarFillStyle.HorizontalGradient;
            }
        }

        /// <summary>
        /// Refreshes the editor.
        /// </summary>
        private void RefreshFromCurrentRow()
        {
            // Current is only read when the list has rows.
            if (bindingManager.Count > 0)
            {
                // The cast holds because only ActivityBarStyle objects are put in the bound list,
                // by the Styles setter, paste and insert.
                ActivityBarStyle style
                    = (ActivityBarStyle)bindingManager.Current;
                if (style != null)
                {
                    // Setting the editor values below raises their ValueChanged events. While the
                    // flag is set, the Update methods return early, so loading a row never writes
                    // back into the style.
                    _refreshingRow = true;
                    // Setting Text does not raise Validating, so UpdateText does not run during a
                    // reload. It runs only when a combo box loses focus and is validated.
                    comboBoxInside.Text = style.InsideText.Value;
                    comboBoxLeft.Text = style.LeftText.Value;
                    comboBoxRight.Text = style.RightText.Value;
                    comboBoxBelow.Text = style.BottomText.Value;
                    comboBoxAbove.Text = style.TopText.Value;

                    // Each start, end and middle editor shows one field of its symbol. The Update
                    // methods later write all fields of that symbol back together.
                    startBackgroundEditor.Value
                        = style.StartSymbol.Color;
                    startForegroundEditor.Value
                        = style.StartSymbol.BorderColor;
                    startShapeEditor.Value
                        = style.StartSymbol.Shape;

                    endBackgroundEditor.Value
                        = style.EndSymbol.Color;
                    endForegroundEditor.Value
                        = style.EndSymbol.BorderColor;
                    endShapeEditor.Value
                        = style.EndSymbol.Shape;

                    middleBackgroundEditor.Value
                        = style.Bar.Color;
                    middleForegroundEditor.Value
                        = style.Bar.BorderColor;
                    // The two stored margin fractions are collapsed into the single size choice
                    // that middleShapeEditor offers.
                    middleShapeEditor.Value
                        = BarSizeFromBar(style.Bar);

                    hatchEditor.Value = style.Bar.HatchStyle;
                    // leftColor and patternForeground both show Bar.Color, because both fill modes
                    // keep their main color there.
                    leftColor.Value = style.Bar.Color;
                    rightColor.Value = style.Bar.SecondColor;
                    gradientEditor.Value
                        = GetDialogBarFillStyle(style.Bar);

                    patternForeground.Value = style.Bar.Color;
                    patternBackground.Value = style.Bar.HatchBackColor;

                    // Setting Checked raises CheckedChanged. Its UpdateBarSymbol call is blocked
                    // by the flag, and UpdateControlStates reads the stored FillStyle rather than
                    // the buttons.
                    if (style.Bar.FillStyle == ActivityBarFillStyle.Hatch)
                    {
                        patternButton.Checked = true;
                    }
                    else
                    {
                        gradientButton.Checked = true;
                    }

                    // Called explicitly because CheckedChanged fires only when Checked actually
                    // changes. If the needed button was already checked, no event would run and
                    // the enabled states would stay those of the previous row.
                    UpdateControlStates();

                    // Cleared only after every editor has been loaded, so all the ValueChanged
                    // events raised above see it set.
                    _refreshingRow = false;
                }
            }
        }

        /// <summary>
        /// Gradient controls and hatch controls are mutually exclusive, chosen by whether the
        /// stored fill is Hatch.
        /// </summary>
        private void UpdateControlStates()
        {
            // Null before Load has run or when the list has no selected row. Then the enabled
            // states are left as they are.
            ActivityBarStyle style = CurrentStyle;
            if (style == null)
            {
                return;
            }

            // Read from the stored fill rather than the radio buttons. Callers therefore write the
            // fill with UpdateBarSymbol first.
            bool patternIsEnabled
                = (style.Bar.FillStyle == ActivityBarFillStyle.Hatch);

            leftColor.Enabled = !patternIsEnabled;
            rightColor.Enabled = !patternIsEnabled;
            gradientEditor.Enabled = !patternIsEnabled;
            gradientLeftColorLabel.Enabled = !patternIsEnabled;
            gradientRightColorLabel.Enabled = !patternIsEnabled;
            gradientStyleLabel.Enabled = !patternIsEnabled;

            patternBackground.Enabled = patternIsEnabled;
            patternBackgroundLabel.Enabled = patternIsEnabled;
            patternForeground.Enabled = patternIsEnabled;
            patternForegroundLabel.Enabled = patternIsEnabled;
            hatchEditor.Enabled = patternIsEnabled;
            patternStyleLabel.Enabled = patternIsEnabled;
        }

        /// <summary>
        /// Mirrors the advanced tab's main color into the appearance tab's middle color editor.
        /// Example: in gradient mode with leftColor set to red, middleBackgroundEditor shows red
        /// too.
        /// </summary>
        private void UpdateBarColor()
        {
            // The flag is saved and restored instead of cleared, so a call made during
            // RefreshFromCurrentRow leaves it set. Holding it set here stops
            // middleBackgroundEditor_ValueChanged from treating this mirrored value as a user
            // edit. That handler would clear SecondColor and turn a hatch fill into a gradient.
            bool refreshingRow = _refreshingRow;
            _refreshingRow = true;

            // The source is chosen by the radio button. Every caller runs UpdateBarSymbol first,
            // so the mirrored color matches what was just stored in Bar.Color.
            middleBackgroundEditor.Value = gradientButton.Checked
                ? (object)leftColor.Value : (object)patternForeground.Value;

            _refreshingRow = refreshingRow;
        }

        /// <summary>
        /// All five text fields are written on each validation, whichever combo box raised it.
        /// </summary>
        private void UpdateText()
        {
            // Nothing is written while a row is loading or when no row is selected.
            ActivityBarStyle style = CurrentStyle;
            if (_refreshingRow || style == null)
            {
                return;
            }
            // If one assignment throws, the text fields assigned before it in this list have
            // already been stored.
            style.LeftText.Value = ComboValue(comboBoxLeft);
            style.RightText.Value = ComboValue(comboBoxRight);
            style.InsideText.Value = ComboValue(comboBoxInside);
            style.TopText.Value = ComboValue(comboBoxAbove);
            style.BottomText.Value = ComboValue(comboBoxBelow);
        }

        /// <summary>
        /// Empty text becomes null, so a cleared combo box stores null rather than an empty string.
        /// </summary>
        private string ComboValue(ComboBox box)
        {
            // Text, not SelectedItem, is read, so a typed name that is not in the list is passed
            // on as well.
            string s = box.Text;
            if (s == null || s.Length == 0)
                return null;
            return s;
        }

        /// <summary>
        /// All three start fields are rewritten from the editors on each call. Changing one editor
        /// also stores the current values of the other two.
        /// </summary>
        private void UpdateStartSymbol()
        {
            ActivityBarStyle style = CurrentStyle;
            if (_refreshingRow || style == null)
            {
                return;
            }
            style.StartSymbol.Color
                = (Color)startBackgroundEditor.Value;
            style.StartSymbol.BorderColor
                = (Color)startForegroundEditor.Value;
            // Unboxes the editor's value. This relies on the BarSymbolShape EditedType set in the
            // constructor.
            BarSymbolShape shape = (BarSymbolShape)startShapeEditor.Value;
            style.StartSymbol.Shape = shape;
            // Repaints the grid so the appearance column shows the new symbol.
            dataGrid.Invalidate();
        }

        /// <summary>
        /// Same pattern as UpdateStartSymbol, but for the end symbol's three editors.
        /// </summary>
        private void UpdateEndSymbol()
        {
            ActivityBarStyle style = CurrentStyle;
            if (_refreshingRow || style == null)
            {
                return;
            }
            style.EndSymbol.Color
                = (Color)endBackgroundEditor.Value;
            style.EndSymbol.BorderColor
                = (Color)endForegroundEditor.Value;
            BarSymbolShape shape = (BarSymbolShape)endShapeEditor.Value;
            style.EndSymbol.Shape = shape;
            dataGrid.Invalidate();
        }

        /// <summary>
        /// Writes the bar's margins, border color and fill from the editors. The middle foreground,
        /// middle shape, hatch, pattern, gradient and radio button handlers all call it.
        /// </summary>
        private void UpdateBarSymbol()
        {
            ActivityBarStyle style = CurrentStyle;
            if (_refreshingRow || style == null)
            {
                return;
            }

            float marginTop;
            float marginBottom;

            // Example: HalfUp gives a top margin of 0 and a bottom margin of 0.5. BarSizeFromBar
            // reads that pair back as HalfUp.
            BarSize size = (BarSize)middleShapeEditor.Value;
            GetActivityBarMargins(size,
                out marginTop, out marginBottom);

            // The margins are rewritten on every call, even when only a color changed.
            style.Bar.TopMargin = marginTop;
            style.Bar.BottomMargin = marginBottom;
            style.Bar.BorderColor
                = (Color)middleForegroundEditor.Value;

            // The branch follows the radio button, so switching modes writes the values held in
            // that mode's editors into the bar. The gradient branch leaves HatchStyle as it was.
            if (gradientButton.Checked)
            {
                style.Bar.Color
                    = (Color)leftColor.Value;
                style.Bar.SecondColor
                    = (Color)rightColor.Value;
                style.Bar.FillStyle = GetActivityBarStyle(
                    (DialogBarFillStyle)gradientEditor.Value);
            }
            else
            {
                style.Bar.Color
                    = (Color)patternForeground.Value;
                style.Bar.HatchBackColor
                    = (Color)patternBackground.Value;
                style.Bar.HatchStyle
                    = (HatchStyle)hatchEditor.Value;
                style.Bar.FillStyle
                    = ActivityBarFillStyle.Hatch;
            }

            // Repaints the grid so the appearance column shows the new fill.
            dataGrid.Invalidate();
        }

        /// <summary>
        /// Inverse of GetActivityBarMargins, matched by exact float equality. This works because
        /// both sides build the fractions from the same float expressions, such as 1f/3f. Margins
        /// summing to 1 or more leave no bar height and map to None, which covers the 1 and 1 pair
        /// that GetActivityBarMargins gives for None. Margins that match no entry, such as 0.1 and
        /// 0.2, show as Normal, and the next UpdateBarSymbol call then rewrites them to 0 and 0.
        /// </summary>
        private BarSize BarSizeFromBar(ActivityBar bar)
        {
            // Example: ThirdCenter stores 1/3 and 1/3, which sum to about 0.667. That is below 1,
            // so the checks continue and the pair is matched further down.
            if (bar.TopMargin + bar.BottomMargin >= 1)
            {
                return BarSize.None;
            }
            if (bar.TopMargin == 0 && bar.BottomMargin == 0)
            {
                return BarSize.Normal;
            }
            if (bar.TopMargin == 0 && bar.BottomMargin == 0.5f)
            {
                return BarSize.HalfUp;
            }
            if (bar.TopMargin == 0.5f && bar.BottomMargin == 0)
            {
                return BarSize.HalfDown;
            }
            if (bar.TopMargin == 0.25f && bar.BottomMargin == 0.25f)
            {
                return BarSize.HalfCenter;
            }
            if (bar.TopMargin == 0 && bar.BottomMargin == 2f/3f)
            {
                return BarSize.ThirdUp;
            }
            if (bar.TopMargin == 2f/3f && bar.BottomMargin == 0)
            {
                return BarSize.ThirdDown;
            }
            if (bar.TopMargin == 1f/3f && bar.BottomMargin == 1f/3f)
            {
                return BarSize.ThirdCenter;
            }
            return BarSize.Normal;
        }

        /// <summary>
        /// Load runs once, when the form is first shown.
        /// </summary>
        private void ActivityBarStylesDialog_Load(
            object sender, System.EventArgs e)
        {
            // Bound in Load, after the Styles setter has called SetDataBinding. Until then
            // CurrentStyle returns null and the Update methods do nothing.
            bindingManager
                = this.BindingContext[dataGrid.DataSource];
            CurrencyManager cm = (CurrencyManager)bindingManager;
            // Row selection in the grid moves the binding manager's Position, which raises this
            // event.
            bindingManager.PositionChanged
                += new System.EventHandler(this.RowChanged);
            // Loads the editors for the row selected when the form opens.
            RefreshFromCurrentRow();
        }

        /// <summary>
        /// Only one cut style is kept, and a new cut replaces the previous one.
        /// </summary>
        private void buttonCut_Click(object sender, System.EventArgs e)
        {
            CurrencyManager cm = (CurrencyManager)bindingManager;
            // Position is -1 when the list is empty, so there is nothing to cut.
            if (bindingManager.Position >= 0)
            {
                // The removed instance itself is kept. Paste inserts clones, so pasting twice
                // gives two independent styles.
                cuttedStyle = (ActivityBarStyle)bindingManager.Current;
                // RemoveAt goes through the binding manager, so the row leaves the bound _styles
                // list itself.
                bindingManager.RemoveAt(bindingManager.Position);
                // Refresh makes the grid re-read the list after the direct change.
                cm.Refresh();
                buttonPaste.Enabled = true;
            }
        }

        /// <summary>
        /// Does nothing until a style has been cut. The Styles setter also clears cuttedStyle.
        /// </summary>
        private void buttonPaste_Click(object sender, System.EventArgs e)
        {
            CurrencyManager cm = (CurrencyManager)bindingManager;
            if (cuttedStyle != null)
            {
                // Inserts after the current row. For example, with row 2 selected the new style
                // goes to 3. On an empty list Position is -1, which gives 0.
                int pos = Math.Max(0, cm.Position + 1);
                ActivityBarStyle newstyle
                    = (ActivityBarStyle)cuttedStyle.Clone();
                // The insert goes straight to the underlying list, which is why Refresh is needed
                // before the new position is set.
                cm.List.Insert(pos, newstyle);
                cm.Refresh();
                // Selecting the new row raises PositionChanged, which reloads the editors for it.
                cm.Position = pos;
            }
        }

        /// <summary>
        /// Adds a style built with ActivityBarStyle's default values.
        /// </summary>
        private void buttonInsert_Click(object sender, System.EventArgs e)
        {
            CurrencyManager cm = (CurrencyManager)bindingManager;
            // Same placement rule as paste: after the current row, or at 0 on an empty list.
            int pos = Math.Max(0, cm.Position + 1);
            ActivityBarStyle style = new ActivityBarStyle();
            cm.List.Insert(pos, style);
            cm.Refresh();
            // As with paste, setting Position raises PositionChanged, which loads the new row into
            // the editors.
            cm.Position = pos;
        }

        /// <summary>
        /// Null before Load has bound the grid, or when no row is selected.
        /// </summary>
        private ActivityBarStyle CurrentStyle
        {
            get
            {
                if (bindingManager == null)
                {
                    return null;
                }
                CurrencyManager cm = (CurrencyManager)bindingManager;

                // Position is -1 on an empty list, so Current is not read then.
                if (bindingManager.Position >= 0)
                {
                    return (ActivityBarStyle)bindingManager.Current;
                }
                return null;
            }
        }

        /// <summary>
        /// Shared by all five combo boxes. InitializeComponent wires each one's Validating event
        /// here.
        /// </summary>
        private void comboBox_Validating(
            object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            // A FormatException raised while storing the text cancels validation, which keeps
            // focus in the combo box until the entry is corrected.
            try
            {
                UpdateText();
            }
            catch (FormatException exception)
            {
                e.Cancel = true;
                // The message shown is the exception's own text.
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Hidden from the designer so it is neither shown nor written into generated code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Type ActivityType
        {
            get
            {
                return _activityType;
            }
            set
            {
                // The combo box lists are rebuilt for the new type.
                _activityType = value;
                UpdateComboBoxesWithBrowsableProperties();
            }
        }

        /// <summary>
        /// Names of the browsable IActivity properties for ActivityType. These names fill the five
        /// text combo boxes.
        /// </summary>
        public virtual string[] GetBrowsableProperties()
        {
            // The property names are passed on in the order the descriptor collection yields them.
            PropertyDescriptorCollection properties =
                GanttDescriptor.GetBrowsableProperties(
                    typeof(IActivity), ActivityType, null);
            ArrayList list = new ArrayList(properties.Count);
            foreach (PropertyDescriptor property in properties)
            {
                list.Add(property.Name);
            }
            return (string[])list.ToArray(typeof(string));
        }

        /// <summary>
        /// The three start editors all call UpdateStartSymbol, which stores all three values
        /// together.
        /// </summary>
        private void startBackgroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateStartSymbol();
        }

        private void startForegroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateStartSymbol();
        }

        private void startShapeEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateStartSymbol();
        }

        /// <summary>
        /// The three end editors all call UpdateEndSymbol in the same way.
        /// </summary>
        private void endShapeEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateEndSymbol();
        }

        private void endBackgroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateEndSymbol();
        }

        private void endForegroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateEndSymbol();
        }

        private void middleBackgroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            // A direct edit of the main bar color replaces any two-color fill. SecondColor is
            // cleared and a hatch becomes a horizontal gradient. The row is then reloaded so the
            // advanced tab editors and radio buttons match the new fill.
            if (_refreshingRow == false)
            {
                ActivityBarStyle style = CurrentStyle;
                if (style == null)
                {
                    return;
                }
                // The value comes from the appearance tab's middle color editor, not from the
                // advanced tab.
                style.Bar.Color = (Color)middleBackgroundEditor.Value;
                style.Bar.SecondColor = Color.Empty;
                if (style.Bar.FillStyle == ActivityBarFillStyle.Hatch)
                {
                    style.Bar.FillStyle
                        = ActivityBarFillStyle.HorizontalGradient;
                }
                dataGrid.Invalidate();
                // RefreshFromCurrentRow sets _refreshingRow itself. The editor values it sets
                // therefore do not re-enter the write branch of this handler.
                RefreshFromCurrentRow();
            }
        }

        /// <summary>
        /// Border color and bar size changes both go through UpdateBarSymbol, which also rewrites
        /// the current fill.
        /// </summary>
        private void middleForegroundEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
        }

        private void middleShapeEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
        }

        /// <summary>
        /// Each pair must stay identical to the one BarSizeFromBar tests, or a size will not be
        /// recognised when the row is reloaded.
        /// </summary>
        private void GetActivityBarMargins(BarSize size,
            out float top, out float bottom)
        {
            // Each case gives the fraction of the bar to leave empty above (top) and below
            // (bottom). Example: HalfCenter leaves a quarter at each side.
            switch (size)
            {
                case BarSize.HalfCenter:
                    top = 0.25f;
                    bottom = 0.25f;
                    break;
                case BarSize.HalfDown:
                    top = 0.5f;
                    bottom = 0f;
                    break;
                case BarSize.HalfUp:
                    top = 0f;
                    bottom = 0.5f;
                    break;
                case BarSize.Normal:
                    top = 0f;
                    bottom = 0f;
                    break;
                case BarSize.ThirdCenter:
                    top = 1f / 3f;
                    bottom = 1f / 3f;
                    break;
                case BarSize.ThirdDown:
                    top = 2f / 3f;
                    bottom = 0f;
                    break;
                case BarSize.ThirdUp:
                    top = 0f;
                    // 2f / 3 promotes 3 to float, giving the same value as the 2f/3f tested in
                    // BarSizeFromBar.
                    bottom = 2f / 3;
                    break;
                // None and any unknown size get 1 and 1. Their sum of 2 makes BarSizeFromBar read
                // them back as None.
                default:
                    top = 1f;
                    bottom = 1f;
                    break;
            }
        }

        /// <summary>
        /// A hatch change is stored only in hatch mode. In gradient mode UpdateBarSymbol writes the
        /// gradient editors and keeps the existing HatchStyle.
        /// </summary>
        private void hatchEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
        }

        /// <summary>
        /// When the user switches mode, both radio buttons raise CheckedChanged. Only the newly
        /// checked one passes this test, so each switch writes the bar once.
        /// </summary>
        private void patternButton_CheckedChanged(
            object sender, System.EventArgs e)
        {
            if (patternButton.Checked)
            {
                // UpdateBarSymbol must run before UpdateControlStates, which enables controls from
                // the stored FillStyle and not from the radio button.
                UpdateBarSymbol();
                UpdateBarColor();
                UpdateControlStates();
            }
        }

        /// <summary>
        /// Mirror of patternButton_CheckedChanged for gradient mode. The gradient editors' current
        /// values become the bar's fill.
        /// </summary>
        private void gradientButton_CheckedChanged(
            object sender, System.EventArgs e)
        {
            if (gradientButton.Checked)
            {
                UpdateBarSymbol();
                UpdateBarColor();
                UpdateControlStates();
            }
        }

        /// <summary>
        /// Not gated by mode. In hatch mode this editor is disabled by UpdateControlStates, and
        /// UpdateBarSymbol writes the pattern values instead.
        /// </summary>
        private void rightColor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
        }

        private void leftColor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            // Only gradient mode takes the bar's main color from leftColor. In hatch mode a change
            // here is not written.
            if (gradientButton.Checked)
            {
                UpdateBarSymbol();
                UpdateBarColor();
            }
        }

        /// <summary>
        /// Not gated by mode. In gradient mode UpdateBarSymbol writes only the gradient editors, so
        /// this change is not stored until hatch mode is selected.
        /// </summary>
        private void patternBackground_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
        }

        /// <summary>
        /// UpdateBarColor also runs so the appearance tab's middle color follows the hatch
        /// foreground while hatch mode is selected.
        /// </summary>
        private void patternForeground_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
            UpdateBarColor();
        }

        /// <summary>
        /// A new gradient direction also goes through UpdateBarColor, which mirrors leftColor into
        /// the middle color editor.
        /// </summary>
        private void gradientEditor_ValueChanged(
            object sender,
            ILOG.Views.Windows.Forms.ValueChangedEventArgs e)
        {
            UpdateBarSymbol();
            UpdateBarColor();
        }

        /// <summary>
        /// Hidden from the designer, so the styles are set and read only in code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActivityBarStyleCollection Styles
        {
            get
            {
                // Returns deep copies, so changes the caller makes do not reach the list shown in
                // the dialog.
                ActivityBarStyleCollection ret 
                    = new ActivityBarStyleCollection();
                // Each call builds a new collection. Two reads give independent copies.
                foreach (ActivityBarStyle style in _styles)
                {
                    ret.Add((ActivityBarStyle)style.Clone());
                }
                return ret;
            }
            set
            {
                // The dialog edits its own clones of the given styles, and a null value gives an
                // empty list. The cut style belonged to the previous list, so paste is disabled.
                _styles = new ActivityBarStyleCollection();
                if (value != null)
                {
                    foreach (ActivityBarStyle style in value)
                    {
                        _styles.Add((ActivityBarStyle)style.Clone());
                    }
                }
                cuttedStyle = null;
                buttonPaste.Enabled = false;
                // A null data member binds the grid to the list itself. The table style applies
                // because its MappingName is this collection's type name, set in the constructor.
                dataGrid.SetDataBinding(_styles, null);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// True while editor values are being set from code rather than by the user.
        /// </summary>
        private bool _refreshingRow = false;

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage _appearanceTab;
        private System.Windows.Forms.TabPage _textTab;
        /// <summary>
        /// The default type used when the constructor fills the combo boxes. Setting ActivityType
        /// replaces it and refills them.
        /// </summary>
        private Type _activityType
            = typeof(ILOG.Views.Gantt.Data.SimpleActivity);
        /// <summary>
        /// The dialog's working copy. The grid binds to it, and every edit, cut, paste and insert
        /// changes it.
        /// </summary>
        private ActivityBarStyleCollection _styles;

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxLeft;
        private System.Windows.Forms.ComboBox comboBoxInside;
        private System.Windows.Forms.ComboBox comboBoxRight;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        /// <summary>
        /// The last cut style, used as the source for paste.
        /// </summary>
        private ActivityBarStyle cuttedStyle;
        /// <summary>
        /// Null until Load, so CurrentStyle returns null before the form is shown.
        /// </summary>
        private BindingManagerBase bindingManager;
        private DataGrid dataGrid;
        private DataGridTableStyle tableStyle;
        private DataGridTextBoxColumn dataGridNameColumn;
        private DataGridAppearanceColumn dataGridAppearanceColumn;
        private DataGridTextBoxColumn dataGridStyleForColumn;
        private DataGridTextBoxColumn dataGridStartColumn;
        private DataGridTextBoxColumn dataGridEndColumn;
        private Button buttonCut;
        private Button buttonPaste;
        private Button buttonInsert;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private GenericValueEditor startBackgroundEditor;
        private GenericValueEditor startShapeEditor;
        private GenericValueEditor startForegroundEditor;
        private GenericValueEditor endShapeEditor;
        private GenericValueEditor endForegroundEditor;
        private GenericValueEditor endBackgroundEditor;
        private GenericValueEditor middleForegroundEditor;
        private GenericValueEditor middleBackgroundEditor;
        private GenericValueEditor middleShapeEditor;
        private HelpProvider helpProvider1;
        private GenericValueEditor hatchEditor;
        private System.Windows.Forms.TabPage
            _advancedTab;
        private RadioButton gradientButton;
        private RadioButton patternButton;
        private GroupBox groupBox1;
        private GenericValueEditor patternForeground;
        private GenericValueEditor patternBackground;
        private GenericValueEditor leftColor;
        private GenericValueEditor rightColor;
        private Label patternForegroundLabel;
        private Label patternBackgroundLabel;
        private Label patternStyleLabel;
        private Label gradientLeftColorLabel;
        private Label gradientRightColorLabel;
        private Label label16;
        private Label label17;
        private Label label18;
        private Label gradientStyleLabel;
        private GenericValueEditor gradientEditor;
        private ComboBox comboBoxAbove;
        private ComboBox comboBoxBelow;
        private Label label19;
        private Label label20;
        /// <summary>
        /// InitializeComponent never assigns this field, so it stays null and Dispose skips it.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Creates the controls and applies their layout, text and help strings from the form's
        /// resources by name, with "$this" for the form. It also wires every event handler. The
        /// grid has CausesValidation off, so moving focus into it does not raise Validating on a
        /// combo box. The OK and Cancel buttons set the form's DialogResult and serve as its accept
        /// and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActivityBarStylesDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._appearanceTab = new System.Windows.Forms.TabPage();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.middleForegroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.middleBackgroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.middleShapeEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.endShapeEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.endForegroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.endBackgroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.startShapeEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.startForegroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.startBackgroundEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._textTab = new System.Windows.Forms.TabPage();
            this.label20 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.comboBoxBelow = new System.Windows.Forms.ComboBox();
            this.comboBoxAbove = new System.Windows.Forms.ComboBox();
            this.comboBoxRight = new System.Windows.Forms.ComboBox();
            this.comboBoxInside = new System.Windows.Forms.ComboBox();
            this.comboBoxLeft = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._advancedTab = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gradientButton = new System.Windows.Forms.RadioButton();
            this.patternButton = new System.Windows.Forms.RadioButton();
            this.patternForegroundLabel = new System.Windows.Forms.Label();
            this.hatchEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.patternBackgroundLabel = new System.Windows.Forms.Label();
            this.patternStyleLabel = new System.Windows.Forms.Label();
            this.patternForeground = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.patternBackground = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.gradientLeftColorLabel = new System.Windows.Forms.Label();
            this.gradientRightColorLabel = new System.Windows.Forms.Label();
            this.leftColor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.rightColor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.gradientStyleLabel = new System.Windows.Forms.Label();
            this.gradientEditor = new ILOG.Views.Windows.Forms.GenericValueEditor();
            this.dataGrid = new System.Windows.Forms.DataGrid();
            this.tableStyle = new System.Windows.Forms.DataGridTableStyle();
            this.dataGridNameColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridAppearanceColumn = new ILOG.Views.Gantt.Windows.Forms.DataGridAppearanceColumn();
            this.dataGridStyleForColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridStartColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.dataGridEndColumn = new System.Windows.Forms.DataGridTextBoxColumn();
            this.buttonCut = new System.Windows.Forms.Button();
            this.buttonPaste = new System.Windows.Forms.Button();
            this.buttonInsert = new System.Windows.Forms.Button();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.tabControl1.SuspendLayout();
            this._appearanceTab.SuspendLayout();
            this._textTab.SuspendLayout();
            this._advancedTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.helpProvider1.SetHelpString(this._okButton, resources.GetString("_okButton.HelpString"));
            this._okButton.Name = "_okButton";
            this.helpProvider1.SetShowHelp(this._okButton, ((bool)(resources.GetObject("_okButton.ShowHelp"))));
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.helpProvider1.SetHelpString(this._cancelButton, resources.GetString("_cancelButton.HelpString"));
            this._cancelButton.Name = "_cancelButton";
            this.helpProvider1.SetShowHelp(this._cancelButton, ((bool)(resources.GetObject("_cancelButton.ShowHelp"))));
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this._appearanceTab);
            this.tabControl1.Controls.Add(this._textTab);
            this.tabControl1.Controls.Add(this._advancedTab);
            this.helpProvider1.SetHelpString(this.tabControl1, resources.GetString("tabControl1.HelpString"));
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.tabControl1, ((bool)(resources.GetObject("tabControl1.ShowHelp"))));
            // 
            // _appearanceTab
            // 
            this._appearanceTab.Controls.Add(this.label18);
            this._appearanceTab.Controls.Add(this.label17);
            this._appearanceTab.Controls.Add(this.label16);
            this._appearanceTab.Controls.Add(this.middleForegroundEditor);
            this._appearanceTab.Controls.Add(this.middleBackgroundEditor);
            this._appearanceTab.Controls.Add(this.middleShapeEditor);
            this._appearanceTab.Controls.Add(this.endShapeEditor);
            this._appearanceTab.Controls.Add(this.endForegroundEditor);
            this._appearanceTab.Controls.Add(this.endBackgroundEditor);
            this._appearanceTab.Controls.Add(this.startShapeEditor);
            this._appearanceTab.Controls.Add(this.startForegroundEditor);
            this._appearanceTab.Controls.Add(this.startBackgroundEditor);
            this._appearanceTab.Controls.Add(this.label13);
            this._appearanceTab.Controls.Add(this.label14);
            this._appearanceTab.Controls.Add(this.label15);
            this._appearanceTab.Controls.Add(this.label10);
            this._appearanceTab.Controls.Add(this.label11);
            this._appearanceTab.Controls.Add(this.label12);
            this._appearanceTab.Controls.Add(this.label9);
            this._appearanceTab.Controls.Add(this.label8);
            this._appearanceTab.Controls.Add(this.label7);
            this._appearanceTab.Controls.Add(this.label6);
            this._appearanceTab.Controls.Add(this.label5);
            this._appearanceTab.Controls.Add(this.label4);
            this.helpProvider1.SetHelpString(this._appearanceTab, resources.GetString("_appearanceTab.HelpString"));
            resources.ApplyResources(this._appearanceTab, "_appearanceTab");
            this._appearanceTab.Name = "_appearanceTab";
            this.helpProvider1.SetShowHelp(this._appearanceTab, ((bool)(resources.GetObject("_appearanceTab.ShowHelp"))));
            this._appearanceTab.UseVisualStyleBackColor = true;
            // 
            // label18
            // 
            this.label18.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            this.helpProvider1.SetShowHelp(this.label18, ((bool)(resources.GetObject("label18.ShowHelp"))));
            // 
            // label17
            // 
            this.label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            this.helpProvider1.SetShowHelp(this.label17, ((bool)(resources.GetObject("label17.ShowHelp"))));
            // 
            // label16
            // 
            this.label16.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.label16, "label16");
            this.label16.Name = "label16";
            this.helpProvider1.SetShowHelp(this.label16, ((bool)(resources.GetObject("label16.ShowHelp"))));
            // 
            // middleForegroundEditor
            // 
            this.helpProvider1.SetHelpString(this.middleForegroundEditor, resources.GetString("middleForegroundEditor.HelpString"));
            resources.ApplyResources(this.middleForegroundEditor, "middleForegroundEditor");
            this.middleForegroundEditor.Name = "middleForegroundEditor";
            this.helpProvider1.SetShowHelp(this.middleForegroundEditor, ((bool)(resources.GetObject("middleForegroundEditor.ShowHelp"))));
            this.middleForegroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.middleForegroundEditor_ValueChanged);
            // 
            // middleBackgroundEditor
            // 
            this.helpProvider1.SetHelpString(this.middleBackgroundEditor, resources.GetString("middleBackgroundEditor.HelpString"));
            resources.ApplyResources(this.middleBackgroundEditor, "middleBackgroundEditor");
            this.middleBackgroundEditor.Name = "middleBackgroundEditor";
            this.helpProvider1.SetShowHelp(this.middleBackgroundEditor, ((bool)(resources.GetObject("middleBackgroundEditor.ShowHelp"))));
            this.middleBackgroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.middleBackgroundEditor_ValueChanged);
            // 
            // middleShapeEditor
            // 
            this.helpProvider1.SetHelpString(this.middleShapeEditor, resources.GetString("middleShapeEditor.HelpString"));
            resources.ApplyResources(this.middleShapeEditor, "middleShapeEditor");
            this.middleShapeEditor.Name = "middleShapeEditor";
            this.middleShapeEditor.PaintValueFrame = false;
            this.middleShapeEditor.PaintValueOnly = true;
            this.helpProvider1.SetShowHelp(this.middleShapeEditor, ((bool)(resources.GetObject("middleShapeEditor.ShowHelp"))));
            this.middleShapeEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.middleShapeEditor_ValueChanged);
            // 
            // endShapeEditor
            // 
            this.helpProvider1.SetHelpString(this.endShapeEditor, resources.GetString("endShapeEditor.HelpString"));
            resources.ApplyResources(this.endShapeEditor, "endShapeEditor");
            this.endShapeEditor.Name = "endShapeEditor";
            this.endShapeEditor.PaintValueFrame = false;
            this.endShapeEditor.PaintValueOnly = true;
            this.helpProvider1.SetShowHelp(this.endShapeEditor, ((bool)(resources.GetObject("endShapeEditor.ShowHelp"))));
            this.endShapeEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.endShapeEditor_ValueChanged);
            // 
            // endForegroundEditor
            // 
            this.helpProvider1.SetHelpString(this.endForegroundEditor, resources.GetString("endForegroundEditor.HelpString"));
            resources.ApplyResources(this.endForegroundEditor, "endForegroundEditor");
            this.endForegroundEditor.Name = "endForegroundEditor";
            this.helpProvider1.SetShowHelp(this.endForegroundEditor, ((bool)(resources.GetObject("endForegroundEditor.ShowHelp"))));
            this.endForegroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.endForegroundEditor_ValueChanged);
            // 
            // endBackgroundEditor
            // 
            this.helpProvider1.SetHelpString(this.endBackgroundEditor, resources.GetString("endBackgroundEditor.HelpString"));
            resources.ApplyResources(this.endBackgroundEditor, "endBackgroundEditor");
            this.endBackgroundEditor.Name = "endBackgroundEditor";
            this.helpProvider1.SetShowHelp(this.endBackgroundEditor, ((bool)(resources.GetObject("endBackgroundEditor.ShowHelp"))));
            this.endBackgroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.endBackgroundEditor_ValueChanged);
            // 
            // startShapeEditor
            // 
            this.helpProvider1.SetHelpString(this.startShapeEditor, resources.GetString("startShapeEditor.HelpString"));
            resources.ApplyResources(this.startShapeEditor, "startShapeEditor");
            this.startShapeEditor.Name = "startShapeEditor";
            this.startShapeEditor.PaintValueFrame = false;
            this.startShapeEditor.PaintValueOnly = true;
            this.helpProvider1.SetShowHelp(this.startShapeEditor, ((bool)(resources.GetObject("startShapeEditor.ShowHelp"))));
            this.startShapeEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.startShapeEditor_ValueChanged);
            // 
            // startForegroundEditor
            // 
            this.helpProvider1.SetHelpString(this.startForegroundEditor, resources.GetString("startForegroundEditor.HelpString"));
            resources.ApplyResources(this.startForegroundEditor, "startForegroundEditor");
            this.startForegroundEditor.Name = "startForegroundEditor";
            this.helpProvider1.SetShowHelp(this.startForegroundEditor, ((bool)(resources.GetObject("startForegroundEditor.ShowHelp"))));
            this.startForegroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.startForegroundEditor_ValueChanged);
            // 
            // startBackgroundEditor
            // 
            this.helpProvider1.SetHelpString(this.startBackgroundEditor, resources.GetString("startBackgroundEditor.HelpString"));
            resources.ApplyResources(this.startBackgroundEditor, "startBackgroundEditor");
            this.startBackgroundEditor.Name = "startBackgroundEditor";
            this.helpProvider1.SetShowHelp(this.startBackgroundEditor, ((bool)(resources.GetObject("startBackgroundEditor.ShowHelp"))));
            this.startBackgroundEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.startBackgroundEditor_ValueChanged);
            // 
            // label13
            // 
            this.label13.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            this.helpProvider1.SetShowHelp(this.label13, ((bool)(resources.GetObject("label13.ShowHelp"))));
            // 
            // label14
            // 
            this.label14.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            this.helpProvider1.SetShowHelp(this.label14, ((bool)(resources.GetObject("label14.ShowHelp"))));
            // 
            // label15
            // 
            this.label15.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            this.helpProvider1.SetShowHelp(this.label15, ((bool)(resources.GetObject("label15.ShowHelp"))));
            // 
            // label10
            // 
            this.label10.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            this.helpProvider1.SetShowHelp(this.label10, ((bool)(resources.GetObject("label10.ShowHelp"))));
            // 
            // label11
            // 
            this.label11.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            this.helpProvider1.SetShowHelp(this.label11, ((bool)(resources.GetObject("label11.ShowHelp"))));
            // 
            // label12
            // 
            this.label12.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            this.helpProvider1.SetShowHelp(this.label12, ((bool)(resources.GetObject("label12.ShowHelp"))));
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            this.helpProvider1.SetShowHelp(this.label9, ((bool)(resources.GetObject("label9.ShowHelp"))));
            // 
            // label8
            // 
            this.label8.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            this.helpProvider1.SetShowHelp(this.label8, ((bool)(resources.GetObject("label8.ShowHelp"))));
            // 
            // label7
            // 
            this.label7.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.helpProvider1.SetShowHelp(this.label7, ((bool)(resources.GetObject("label7.ShowHelp"))));
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            this.helpProvider1.SetShowHelp(this.label6, ((bool)(resources.GetObject("label6.ShowHelp"))));
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            this.helpProvider1.SetShowHelp(this.label5, ((bool)(resources.GetObject("label5.ShowHelp"))));
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            this.helpProvider1.SetShowHelp(this.label4, ((bool)(resources.GetObject("label4.ShowHelp"))));
            // 
            // _textTab
            // 
            this._textTab.Controls.Add(this.label20);
            this._textTab.Controls.Add(this.label19);
            this._textTab.Controls.Add(this.comboBoxBelow);
            this._textTab.Controls.Add(this.comboBoxAbove);
            this._textTab.Controls.Add(this.comboBoxRight);
            this._textTab.Controls.Add(this.comboBoxInside);
            this._textTab.Controls.Add(this.comboBoxLeft);
            this._textTab.Controls.Add(this.label3);
            this._textTab.Controls.Add(this.label2);
            this._textTab.Controls.Add(this.label1);
            this.helpProvider1.SetHelpString(this._textTab, resources.GetString("_textTab.HelpString"));
            resources.ApplyResources(this._textTab, "_textTab");
            this._textTab.Name = "_textTab";
            this.helpProvider1.SetShowHelp(this._textTab, ((bool)(resources.GetObject("_textTab.ShowHelp"))));
            this._textTab.UseVisualStyleBackColor = true;
            // 
            // label20
            // 
            this.label20.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            this.helpProvider1.SetShowHelp(this.label20, ((bool)(resources.GetObject("label20.ShowHelp"))));
            // 
            // label19
            // 
            this.label19.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            this.helpProvider1.SetShowHelp(this.label19, ((bool)(resources.GetObject("label19.ShowHelp"))));
            // 
            // comboBoxBelow
            // 
            this.helpProvider1.SetHelpString(this.comboBoxBelow, resources.GetString("comboBoxBelow.HelpString"));
            resources.ApplyResources(this.comboBoxBelow, "comboBoxBelow");
            this.comboBoxBelow.Name = "comboBoxBelow";
            this.helpProvider1.SetShowHelp(this.comboBoxBelow, ((bool)(resources.GetObject("comboBoxBelow.ShowHelp"))));
            this.comboBoxBelow.Sorted = true;
            this.comboBoxBelow.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Validating);
            // 
            // comboBoxAbove
            // 
            this.helpProvider1.SetHelpString(this.comboBoxAbove, resources.GetString("comboBoxAbove.HelpString"));
            resources.ApplyResources(this.comboBoxAbove, "comboBoxAbove");
            this.comboBoxAbove.Name = "comboBoxAbove";
            this.helpProvider1.SetShowHelp(this.comboBoxAbove, ((bool)(resources.GetObject("comboBoxAbove.ShowHelp"))));
            this.comboBoxAbove.Sorted = true;
            this.comboBoxAbove.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Validating);
            // 
            // comboBoxRight
            // 
            this.helpProvider1.SetHelpString(this.comboBoxRight, resources.GetString("comboBoxRight.HelpString"));
            resources.ApplyResources(this.comboBoxRight, "comboBoxRight");
            this.comboBoxRight.Name = "comboBoxRight";
            this.helpProvider1.SetShowHelp(this.comboBoxRight, ((bool)(resources.GetObject("comboBoxRight.ShowHelp"))));
            this.comboBoxRight.Sorted = true;
            this.comboBoxRight.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Validating);
            // 
            // comboBoxInside
            // 
            this.helpProvider1.SetHelpString(this.comboBoxInside, resources.GetString("comboBoxInside.HelpString"));
            resources.ApplyResources(this.comboBoxInside, "comboBoxInside");
            this.comboBoxInside.Name = "comboBoxInside";
            this.helpProvider1.SetShowHelp(this.comboBoxInside, ((bool)(resources.GetObject("comboBoxInside.ShowHelp"))));
            this.comboBoxInside.Sorted = true;
            this.comboBoxInside.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Validating);
            // 
            // comboBoxLeft
            // 
            this.helpProvider1.SetHelpString(this.comboBoxLeft, resources.GetString("comboBoxLeft.HelpString"));
            resources.ApplyResources(this.comboBoxLeft, "comboBoxLeft");
            this.comboBoxLeft.Name = "comboBoxLeft";
            this.helpProvider1.SetShowHelp(this.comboBoxLeft, ((bool)(resources.GetObject("comboBoxLeft.ShowHelp"))));
            this.comboBoxLeft.Sorted = true;
            this.comboBoxLeft.Validating += new System.ComponentModel.CancelEventHandler(this.comboBox_Validating);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            this.helpProvider1.SetShowHelp(this.label3, ((bool)(resources.GetObject("label3.ShowHelp"))));
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.helpProvider1.SetShowHelp(this.label2, ((bool)(resources.GetObject("label2.ShowHelp"))));
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.helpProvider1.SetShowHelp(this.label1, ((bool)(resources.GetObject("label1.ShowHelp"))));
            // 
            // _advancedTab
            // 
            this._advancedTab.Controls.Add(this.groupBox1);
            this._advancedTab.Controls.Add(this.gradientButton);
            this._advancedTab.Controls.Add(this.patternButton);
            this._advancedTab.Controls.Add(this.patternForegroundLabel);
            this._advancedTab.Controls.Add(this.hatchEditor);
            this._advancedTab.Controls.Add(this.patternBackgroundLabel);
            this._advancedTab.Controls.Add(this.patternStyleLabel);
            this._advancedTab.Controls.Add(this.patternForeground);
            this._advancedTab.Controls.Add(this.patternBackground);
            this._advancedTab.Controls.Add(this.gradientLeftColorLabel);
            this._advancedTab.Controls.Add(this.gradientRightColorLabel);
            this._advancedTab.Controls.Add(this.leftColor);
            this._advancedTab.Controls.Add(this.rightColor);
            this._advancedTab.Controls.Add(this.gradientStyleLabel);
            this._advancedTab.Controls.Add(this.gradientEditor);
            resources.ApplyResources(this._advancedTab, "_advancedTab");
            this._advancedTab.Name = "_advancedTab";
            this.helpProvider1.SetShowHelp(this._advancedTab, ((bool)(resources.GetObject("_advancedTab.ShowHelp"))));
            this._advancedTab.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.helpProvider1.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.TabStop = false;
            // 
            // gradientButton
            // 
            this.gradientButton.BackColor = System.Drawing.Color.Transparent;
            this.helpProvider1.SetHelpString(this.gradientButton, resources.GetString("gradientButton.HelpString"));
            resources.ApplyResources(this.gradientButton, "gradientButton");
            this.gradientButton.Name = "gradientButton";
            this.helpProvider1.SetShowHelp(this.gradientButton, ((bool)(resources.GetObject("gradientButton.ShowHelp"))));
            this.gradientButton.UseVisualStyleBackColor = false;
            this.gradientButton.CheckedChanged += new System.EventHandler(this.gradientButton_CheckedChanged);
            // 
            // patternButton
            // 
            this.patternButton.BackColor = System.Drawing.Color.Transparent;
            this.helpProvider1.SetHelpString(this.patternButton, resources.GetString("patternButton.HelpString"));
            resources.ApplyResources(this.patternButton, "patternButton");
            this.patternButton.Name = "patternButton";
            this.helpProvider1.SetShowHelp(this.patternButton, ((bool)(resources.GetObject("patternButton.ShowHelp"))));
            this.patternButton.UseVisualStyleBackColor = false;
            this.patternButton.CheckedChanged += new System.EventHandler(this.patternButton_CheckedChanged);
            // 
            // patternForegroundLabel
            // 
            this.patternForegroundLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.patternForegroundLabel, "patternForegroundLabel");
            this.patternForegroundLabel.Name = "patternForegroundLabel";
            this.helpProvider1.SetShowHelp(this.patternForegroundLabel, ((bool)(resources.GetObject("patternForegroundLabel.ShowHelp"))));
            // 
            // hatchEditor
            // 
            this.helpProvider1.SetHelpString(this.hatchEditor, resources.GetString("hatchEditor.HelpString"));
            resources.ApplyResources(this.hatchEditor, "hatchEditor");
            this.hatchEditor.Name = "hatchEditor";
            this.hatchEditor.PaintValueOnly = true;
            this.helpProvider1.SetShowHelp(this.hatchEditor, ((bool)(resources.GetObject("hatchEditor.ShowHelp"))));
            this.hatchEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.hatchEditor_ValueChanged);
            // 
            // patternBackgroundLabel
            // 
            this.patternBackgroundLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.patternBackgroundLabel, "patternBackgroundLabel");
            this.patternBackgroundLabel.Name = "patternBackgroundLabel";
            this.helpProvider1.SetShowHelp(this.patternBackgroundLabel, ((bool)(resources.GetObject("patternBackgroundLabel.ShowHelp"))));
            // 
            // patternStyleLabel
            // 
            this.patternStyleLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.patternStyleLabel, "patternStyleLabel");
            this.patternStyleLabel.Name = "patternStyleLabel";
            this.helpProvider1.SetShowHelp(this.patternStyleLabel, ((bool)(resources.GetObject("patternStyleLabel.ShowHelp"))));
            // 
            // patternForeground
            // 
            this.helpProvider1.SetHelpString(this.patternForeground, resources.GetString("patternForeground.HelpString"));
            resources.ApplyResources(this.patternForeground, "patternForeground");
            this.patternForeground.Name = "patternForeground";
            this.helpProvider1.SetShowHelp(this.patternForeground, ((bool)(resources.GetObject("patternForeground.ShowHelp"))));
            this.patternForeground.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.patternForeground_ValueChanged);
            // 
            // patternBackground
            // 
            this.helpProvider1.SetHelpString(this.patternBackground, resources.GetString("patternBackground.HelpString"));
            resources.ApplyResources(this.patternBackground, "patternBackground");
            this.patternBackground.Name = "patternBackground";
            this.helpProvider1.SetShowHelp(this.patternBackground, ((bool)(resources.GetObject("patternBackground.ShowHelp"))));
            this.patternBackground.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.patternBackground_ValueChanged);
            // 
            // gradientLeftColorLabel
            // 
            this.gradientLeftColorLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.gradientLeftColorLabel, "gradientLeftColorLabel");
            this.gradientLeftColorLabel.Name = "gradientLeftColorLabel";
            this.helpProvider1.SetShowHelp(this.gradientLeftColorLabel, ((bool)(resources.GetObject("gradientLeftColorLabel.ShowHelp"))));
            // 
            // gradientRightColorLabel
            // 
            this.gradientRightColorLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.gradientRightColorLabel, "gradientRightColorLabel");
            this.gradientRightColorLabel.Name = "gradientRightColorLabel";
            this.helpProvider1.SetShowHelp(this.gradientRightColorLabel, ((bool)(resources.GetObject("gradientRightColorLabel.ShowHelp"))));
            // 
            // leftColor
            // 
            this.helpProvider1.SetHelpString(this.leftColor, resources.GetString("leftColor.HelpString"));
            resources.ApplyResources(this.leftColor, "leftColor");
            this.leftColor.Name = "leftColor";
            this.helpProvider1.SetShowHelp(this.leftColor, ((bool)(resources.GetObject("leftColor.ShowHelp"))));
            this.leftColor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.leftColor_ValueChanged);
            // 
            // rightColor
            // 
            this.helpProvider1.SetHelpString(this.rightColor, resources.GetString("rightColor.HelpString"));
            resources.ApplyResources(this.rightColor, "rightColor");
            this.rightColor.Name = "rightColor";
            this.helpProvider1.SetShowHelp(this.rightColor, ((bool)(resources.GetObject("rightColor.ShowHelp"))));
            this.rightColor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.rightColor_ValueChanged);
            // 
            // gradientStyleLabel
            // 
            this.gradientStyleLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.gradientStyleLabel, "gradientStyleLabel");
            this.gradientStyleLabel.Name = "gradientStyleLabel";
            this.helpProvider1.SetShowHelp(this.gradientStyleLabel, ((bool)(resources.GetObject("gradientStyleLabel.ShowHelp"))));
            // 
            // gradientEditor
            // 
            this.helpProvider1.SetHelpString(this.gradientEditor, resources.GetString("gradientEditor.HelpString"));
            resources.ApplyResources(this.gradientEditor, "gradientEditor");
            this.gradientEditor.Name = "gradientEditor";
            this.gradientEditor.PaintValueOnly = true;
            this.helpProvider1.SetShowHelp(this.gradientEditor, ((bool)(resources.GetObject("gradientEditor.ShowHelp"))));
            this.gradientEditor.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.gradientEditor_ValueChanged);
            // 
            // dataGrid
            // 
            this.dataGrid.AllowSorting = false;
            resources.ApplyResources(this.dataGrid, "dataGrid");
            this.dataGrid.CaptionVisible = false;
            this.dataGrid.CausesValidation = false;
            this.dataGrid.DataMember = "";
            this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.helpProvider1.SetHelpString(this.dataGrid, resources.GetString("dataGrid.HelpString"));
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.ParentRowsVisible = false;
            this.dataGrid.PreferredColumnWidth = 100;
            this.helpProvider1.SetShowHelp(this.dataGrid, ((bool)(resources.GetObject("dataGrid.ShowHelp"))));
            this.dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
            this.tableStyle});
            // 
            // tableStyle
            // 
            this.tableStyle.DataGrid = this.dataGrid;
            this.tableStyle.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
            this.dataGridNameColumn,
            this.dataGridAppearanceColumn,
            this.dataGridStyleForColumn,
            this.dataGridStartColumn,
            this.dataGridEndColumn});
            resources.ApplyResources(this.tableStyle, "tableStyle");
            // 
            // dataGridNameColumn
            // 
            resources.ApplyResources(this.dataGridNameColumn, "dataGridNameColumn");
            this.dataGridNameColumn.FormatInfo = null;
            // 
            // dataGridAppearanceColumn
            // 
            resources.ApplyResources(this.dataGridAppearanceColumn, "dataGridAppearanceColumn");
            this.dataGridAppearanceColumn.FormatInfo = null;
            // 
            // dataGridStyleForColumn
            // 
            resources.ApplyResources(this.dataGridStyleForColumn, "dataGridStyleForColumn");
            this.dataGridStyleForColumn.FormatInfo = null;
            // 
            // dataGridStartColumn
            // 
            resources.ApplyResources(this.dataGridStartColumn, "dataGridStartColumn");
            this.dataGridStartColumn.FormatInfo = null;
            // 
            // dataGridEndColumn
            // 
            resources.ApplyResources(this.dataGridEndColumn, "dataGridEndColumn");
            this.dataGridEndColumn.FormatInfo = null;
            // 
            // buttonCut
            // 
            resources.ApplyResources(this.buttonCut, "buttonCut");
            this.helpProvider1.SetHelpString(this.buttonCut, resources.GetString("buttonCut.HelpString"));
            this.buttonCut.Name = "buttonCut";
            this.helpProvider1.SetShowHelp(this.buttonCut, ((bool)(resources.GetObject("buttonCut.ShowHelp"))));
            this.buttonCut.Click += new System.EventHandler(this.buttonCut_Click);
            // 
            // buttonPaste
            // 
            resources.ApplyResources(this.buttonPaste, "buttonPaste");
            this.helpProvider1.SetHelpString(this.buttonPaste, resources.GetString("buttonPaste.HelpString"));
            this.buttonPaste.Name = "buttonPaste";
            this.helpProvider1.SetShowHelp(this.buttonPaste, ((bool)(resources.GetObject("buttonPaste.ShowHelp"))));
            this.buttonPaste.Click += new System.EventHandler(this.buttonPaste_Click);
            // 
            // buttonInsert
            // 
            resources.ApplyResources(this.buttonInsert, "buttonInsert");
            this.helpProvider1.SetHelpString(this.buttonInsert, resources.GetString("buttonInsert.HelpString"));
            this.buttonInsert.Name = "buttonInsert";
            this.helpProvider1.SetShowHelp(this.buttonInsert, ((bool)(resources.GetObject("buttonInsert.ShowHelp"))));
            this.buttonInsert.Click += new System.EventHandler(this.buttonInsert_Click);
            // 
            // ActivityBarStylesDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.buttonInsert);
            this.Controls.Add(this.buttonPaste);
            this.Controls.Add(this.buttonCut);
            this.Controls.Add(this.dataGrid);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.helpProvider1.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivityBarStylesDialog";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ActivityBarStylesDialog_Load);
            this.tabControl1.ResumeLayout(false);
            this._appearanceTab.ResumeLayout(false);
            this._appearanceTab.PerformLayout();
            this._textTab.ResumeLayout(false);
            this._advancedTab.ResumeLayout(false);
            this._advancedTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

/*
 * Edits one Gantt activity in a tabbed modal form and writes the user's changes back to the
 * activity's model only when OK is pressed. Setting Activity fills the controls and two in-memory
 * lists of reservation rows and predecessor rows from the model, then clears every change flag.
 * The value-changed handlers set those flags as the user edits. The OK handler opens an undo macro
 * and runs ValidateDialog, which applies the activity fields, then the reservations, then the
 * constraints, and rolls the macro back if any step throws. The OK, Cancel, name and duration
 * controls are moved onto whichever tab is selected, and closing the form unbinds and clears
 * everything so a new Activity can be set before the next showing.
 */
using System;
using System.Resources;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Security.Permissions;
using ILOG.Views;
using ILOG.Views.Util;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms {

    /// <summary>
    /// Displays a dialog box that allows to edit the properties
    /// of an activity, including its start and end dates,
    /// and its percent completion.
    /// </summary>
    /// <remarks>
    /// This dialog also lets the user edit
    /// the resources reserved by the edited activity,
    /// and the constraints linking the edited activity
    /// to other activities.
    /// <para>
    /// This dialog offers many <see cref="CanEditReservations"/>,
    /// <see cref="CanEditConstraints"/> To create a new <see cref="ActivityDialog"/>
    /// you can link it to an activity and display it using
    /// the <see cref="Form.ShowDialog()"/> method.
    /// </para>
    /// To set a specific constraint on an activity or to add the
    /// reservation of some resources, you must use the advanced tab.
    /// <para>
    /// For the predecessors, you can use the activity list and the
    /// constraint list (double click in the cell to turn to the drop
    /// down) to select an existing activity, or you write the name
    /// of that activity. In this case this activity will be created (without
    /// duration) and added to the model. The same principle for
    /// resources.
    /// </para>
    /// <para>
    /// For the predecessors  the different constraints possible
    /// are:
    /// <list type="bullet">
    /// <item><term>"Start at the end of"</term> <description> to specify that the
    /// edited activity should start at the end
    /// of the other that you specified.</description></item>
    /// <item><term>"Start at the beginning of"</term> <description> To specify that the
    /// edited activity should start when the other
    /// that you specify starts.</description></item>
    /// <item><term>"Start at a fixed difference of"</term> <description> To specify that
    /// the edited activity start time must differ
    /// from a fixed amount of time from the start
    /// or end time of the other activity.</description></item>
    /// <item><term>"Finish at the end of"</term> <description> To specify that the
    /// edited activity should finish at the end
    /// of the other that you specify.</description></item>
    /// <item><term>"Finish at the beginning of"</term> <description> To specify that the
    /// edited activity should finish when the other
    /// that you specify starts.</description></item>
    /// <item><term>"Finish at a fixed difference of"</term> <description> To specify that
    /// the edited activity finish time must differ
    /// from a fixed amount of time from the start
    /// or end time of the other activity.</description></item>
    /// </list>
    /// </para>
    /// </remarks>
    /// <example>
    /// <para>In the following example we create a dialog for a new event
    /// and link it to an event model.
    /// </para>
    /// <code language="CS">
    /// Gantt.Data.IGanttModel ganttModel;
    /// ActivityDialog dialog = new ActivityDialog();
    /// dialog.Activity = ganttModel.NewActivity(Gantt.Data.ActivityType.Standalone);
    /// dialog.ShowDialog();
    /// </code>
    /// </example>
    // Has to derive from form, and not from Dialog to be able
    // to change the size of the dialog after it has been shown
    // once, which is necessary since the CanEdit* props are
    // determined after the first call to Constructor.
    [System.ComponentModel.Description("Displays a dialog box to edit the properties of an activity.")]
    [System.ComponentModel.DesignTimeVisible(true)]
    [System.ComponentModel.Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
    [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
    [SecurityPermission(SecurityAction.Assert, Unrestricted = true)]
    [UIPermission(SecurityAction.Assert, Unrestricted = true)]
    public class ActivityDialog : Form {



        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityDialog"/> class.
        /// </summary>
        public ActivityDialog() {
            // Builds the designer controls first, since every line below configures controls that
            // InitializeComponent creates. Name is then cleared on purpose after the designer has
            // set it.
            InitializeComponent();
            Name = String.Empty;


            // Sets the date custom formats for the date selectors in this dialog.
            // This is needed for the VS Designer to be able to properly layout
            // this dialog.
            string str = GanttResourceManager.GetString(System.Globalization.CultureInfo.CurrentCulture,
                    GanttResourceManager.ActivityDialogDateTimeFormat);
            // Both pickers get the same culture-specific custom format, so start and finish dates
            // always display in the same way.
            startDateTimePicker.CustomFormat = str;
            finishDateTimePicker.CustomFormat = str;
            // Both editing flags default to true, matching the DefaultValue attributes on
            // CanEditConstraints and CanEditReservations. The Load handler reads them to decide
            // which tabs to show.
            _canEditConstraints = true;
            _canEditReservations = true;
            tabControl.SizeMode = TabSizeMode.FillToRight;
            // The edit lists are created once and reused for every activity shown. FillDialog and
            // the Closed handler clear them rather than replacing them, so these ListChanged
            // subscriptions stay valid for the life of the form.
            _reservations = new EditedReservationList();
            _reservations.ListChanged += new ListChangedEventHandler(ReservationsChanged);
            _constraints = new EditedConstraintList();
            _constraints.ListChanged += new ListChangedEventHandler(ConstraintsChanged);
            // The table styles are mapped to the list type names, which lets each grid pick its
            // style when it is bound to _reservations or _constraints.
            resourceGridTableStyle.MappingName = typeof(EditedReservationList).Name;
            predecessorGridTableStyle.MappingName = typeof(EditedConstraintList).Name;

            // The name column takes the width the units column and the row header leave free,
            // minus 4 pixels of border. For example, a 300-pixel grid with an 80-pixel units
            // column and a 20-pixel header gives a name column of 196.
            nameColumn.Width = resourcesGrid.Width - 4 - unitsColumn.Width -
                                resourcesGrid.RowHeaderWidth;
            // Sorting the drop-down keeps the resource names in alphabetical order, whatever order
            // GetAllResources adds them in.
            nameColumn.Combo.Sorted = true;

            // This first width leaves no room for a lag column. FillDialog recomputes it for each
            // activity, depending on whether a lag column is shown.
            predecessorNameColumn.Width = predecessorsGrid.Width - 4 - predecessorTypeColumn.Width -
                                            resourcesGrid.RowHeaderWidth;
            predecessorNameColumn.Combo.Sorted = true;


            // DropDownList restricts the type cell to the listed constraint types, so the user
            // cannot type free text there.
            predecessorTypeColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            predecessorTypeColumn.Combo.Items.AddRange(PrettyConstraintType.PrettyConstraintTypes);
            predecessorTypeColumn.Combo.Sorted = true;

            // This handler is added after InitializeComponent, so it runs after any Validating
            // handlers the designer attached. It only reports a cancellation that has already
            // happened.
            durationTimeSpanUpDown.Validating +=
                new CancelEventHandler(durationTimeSpanUpDown_Validating);
        }

        /// <summary>
        /// Gets or sets the client size of the edition form.
        /// </summary>
        public new System.Drawing.Size ClientSize {
            // Redeclared so the property can be paired with ShouldSerializeClientSize below.
            // Getting and setting simply pass through to the base form.
            get { return base.ClientSize; }
            set { base.ClientSize = value; }
        }

        private bool ShouldSerializeClientSize() {
            // The designer calls this to decide whether to write ClientSize into code. It writes
            // it only when the size differs from the default stored in this form's resources under
            // "$this.ClientSize".
            ResourceManager resources = new ResourceManager(typeof(ActivityDialog));
            return ClientSize != ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
        }

        /// <summary>
        /// Gets or sets the dialog's title.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public override string Text {
            get { return base.Text; }
            set { base.Text = value; }
        }

        private bool ShouldSerializeText() {
            // The title is serialized only when it differs from the resource string "$this.Text",
            // so a dialog that keeps the localized default title stays localized.
            ResourceManager resources = new ResourceManager(typeof(ActivityDialog));
            return Text != resources.GetString("$this.Text");
        }

        private void ConstraintsChanged(object source,
                                        System.ComponentModel.ListChangedEventArgs e) {
            // Any add, remove or edit in the predecessor rows marks the constraints as dirty.
            // ValidateConstraints does nothing unless this flag is set.
            _constraintChanged = true;
        }

        private void ReservationsChanged(object source,
                                        System.ComponentModel.ListChangedEventArgs e) {
            // Same dirty marking for the reservation rows. ValidateReservations returns at once
            // while this flag is false.
            _reservationChanged = true;
        }

        /// <summary>
        /// Gets or sets the activity whose properties are displayed in this dialog.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DefaultValue(null)]
        public virtual IActivity Activity {
            get { return _activity; }
            set {
                // The value is always stored, but the controls are only refilled when the activity
                // belongs to a model. FillDialog dereferences GanttModel, so assigning null or a
                // detached activity leaves the controls showing the previous content.
                _activity = value;
                if (_activity != null && _activity.GanttModel != null) {
                    OnActivityChanged();
                }
            }
        }

        /// <summary>
        /// Whether the edited activity resources reservations can be edited.
        /// </summary>
        [System.ComponentModel.Description("Indicates whether the user can edit the reservations of the edited activity.")]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        public bool CanEditReservations {
            // This is only read in the Load handler. Changing it after the form has loaded does
            // not add or remove the Resources tab until the next Load.
            get { return _canEditReservations; }
            set {
                _canEditReservations = value;
            }
        }

        /// <summary>
        /// Whether the edited activity constraints can be edited.
        /// </summary>
        [System.ComponentModel.Description("Indicates whether the user can edit the predecessor constraints of the edited activity.")]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        public bool CanEditConstraints {
            // Like CanEditReservations, this only takes effect in the Load handler, where the
            // Predecessors tab is added or removed.
            get { return _canEditConstraints; }
            set {
                _canEditConstraints = value;
            }
        }

        #region Fill and validation methods

        /// <summary>
        /// Called when the edited activity changed.
        /// </summary>
        protected virtual void OnActivityChanged() {
            // Overrides must still fill the dialog, either by calling this base method or by
            // reproducing its work. Otherwise the edit lists and the change flags keep their old
            // state.
            FillDialog();
        }

        private void FillDialog() {

            // Precondition: _activity and its GanttModel are not null, which the Activity setter
            // checks before calling OnActivityChanged.
            IGanttModel model = _activity.GanttModel;

            nameTextBox.Text = _activity.Name;
            durationTimeSpanUpDown.Value = _activity.Duration;
            // WorkComplete is a fraction and the editor shows a percentage. For example, 0.45
            // becomes 45 here, and ValidateActivity divides 45 by 100 to get 0.45 back.
            percentCompleteUpDown.Value = (Decimal)(_activity.WorkComplete * 100.0f);
            milestoneCheckBox.Checked = _activity.Milestone;
            noteTextBox.Text = _activity.Info;
            startDateTimePicker.Value = _activity.StartTime;
            finishDateTimePicker.Value = _activity.EndTime;

            // An activity counts as a summary here only if it is flagged as one and also has at
            // least one child. An empty summary keeps its dates and duration editable.
            bool summary = _activity.IsSummary &&
                           _activity.ChildActivities.Count != 0;
            durationTimeSpanUpDown.Enabled = !summary;
            startDateTimePicker.Enabled = !summary;
            finishDateTimePicker.Enabled = !summary;


            // Fills resource grid

            _reservations.Clear();
            // Each model reservation is wrapped in an EditedReservation that remembers it as its
            // original. ValidateReservations uses that link to tell updated rows from new rows and
            // deleted rows.
            foreach (IReservation reservation in _activity.Reservations) {
                _reservations.Add(new EditedReservation(reservation));
            }
            // The flag is cleared after the refill so that only later user edits mark the
            // reservations as changed.
            _reservationChanged = false;

            nameColumn.Combo.Items.Clear();
            // DropDown style lets the user either pick an existing resource or type a new name. A
            // typed name is later turned into a resource by FindOrCreateResource.
            GetAllResources(model, nameColumn.Combo.Items);
            nameColumn.DropDownStyle = ComboBoxStyle.DropDown;

            // Fills constraint grid

            predecessorNameColumn.Combo.Items.Clear();
            // The edited activity is passed as the exclusion, so it does not appear as a candidate
            // predecessor of itself. DropDownList then allows only activities that already exist.
            GetAllActivities(model, predecessorNameColumn.Combo.Items, _activity);
            predecessorNameColumn.DropDownStyle = ComboBoxStyle.DropDownList;

            // Scheduling activities show a lag column, so the predecessor name column shrinks by
            // the lag column's width.
            if (_activity is SchedulingActivity) {
                lagColumn.MappingName = "Lag";
                predecessorNameColumn.Width = predecessorsGrid.Width - 4 - predecessorTypeColumn.Width
                                            - lagColumn.Width - resourcesGrid.RowHeaderWidth;
            }
            else {
                // For other activities the lag column is given a mapping name other than "Lag",
                // and the name column takes back the width the lag column would use.
                lagColumn.MappingName = "Foo";
                predecessorNameColumn.Width = predecessorsGrid.Width - 4 - predecessorTypeColumn.Width
                                             - resourcesGrid.RowHeaderWidth;
            }

            _constraints.Clear();
            foreach (IConstraint constraint in _activity.ToConstraints) {
                // Predecessor constraints are read from ToConstraints, the constraints that end at
                // this activity. Each is wrapped with a link to its original for
                // ValidateConstraints.
                _constraints.Add(new EditedConstraint(constraint));
            }
            // The flag is reset after the list is rebuilt, for the same reason as
            // _reservationChanged above.
            _constraintChanged = false;

            // Edition of reservation is always available
            resourcesGrid.SetDataBinding(_reservations, null);
                // Both grids are rebound after the lists are refilled, so they display the rows
                // for the current activity.
                predecessorsGrid.SetDataBinding(_constraints, null);

            if (_activity is SchedulingActivity) {
                // Scheduling activities edit duration as work time. One spin step equals the
                // model's MinutesPerDay; for example, a 480-minute day gives 8-hour steps.
                SchedulingActivity schedulingActivity =
                    _activity as SchedulingActivity;

                // Sets duration edit mode.
                durationTimeSpanUpDown.Converter = new WorkDurationConverter();
                durationTimeSpanUpDown.Increment = TimeSpan.FromMinutes(
                        schedulingActivity.GanttModel.MinutesPerDay);
                // The context hands the scheduling activity to the work-duration converter through
                // its Instance property.
                durationTimeSpanUpDown.Context =
                    new DurationFieldContext(schedulingActivity);

                // The combo index is computed with the enum-to-index mapping below, so the order
                // of the combo items must match that mapping.
                constraintTypeComboBox.SelectedIndex =
                    GetConstraintType(schedulingActivity.Constraint);

                // DateTime.MinValue means no constraint date is set. In that case the editor shows
                // the activity's start time so it still has a sensible value to start from.
                if (schedulingActivity.ConstraintDate != DateTime.MinValue) {
                    constraintDateEditor.Value = schedulingActivity.ConstraintDate;
                } else {
                    constraintDateEditor.Value = _activity.StartTime;
                }

                // Item 0 is the designer's "no calendar" entry. It is kept while the model's base
                // calendars are reloaded after it, so index 0 always means no calendar.
                object noCalendarItem = calendarComboBox.Items[0];
                calendarComboBox.Items.Clear();
                calendarComboBox.Items.Add(noCalendarItem);
                foreach (WorkCalendar cal in schedulingActivity.GanttModel.BaseCalendars) {
                    calendarComboBox.Items.Add(cal);
                }

                // A null calendar selects item 0. ValidateActivity turns index 0 back into null.
                if (schedulingActivity.Calendar == null) {
                    calendarComboBox.SelectedIndex = 0;
                } else {
                    calendarComboBox.SelectedItem = schedulingActivity.Calendar;
                }

                // Summary scheduling activities cannot change their constraint type.
                // ValidateActivity also skips the constraint type and date for them.
                constraintTypeComboBox.Enabled = !schedulingActivity.IsSummary;

                // The Advanced page is only present for scheduling activities. It is added back
                // here if an earlier non-scheduling activity removed it.
                if (!tabControl.TabPages.Contains(advancedPage)) {
                    tabControl.TabPages.Add(advancedPage);
                }
            } else {
                // The converter is replaced only when it is not already a PrettyTimeSpanConverter,
                // so a dialog reused for several plain activities keeps one instance.
                if (!(durationTimeSpanUpDown.Converter is PrettyTimeSpanConverter)) {
                    durationTimeSpanUpDown.Converter = new PrettyTimeSpanConverter();
                }
                // For plain activities the duration steps by whole days and no edit context is
                // set.
                durationTimeSpanUpDown.Increment = TimeSpan.FromDays(1.0);
                durationTimeSpanUpDown.Context = null;

                if (tabControl.TabPages.Contains(advancedPage)) {
                    tabControl.TabPages.Remove(advancedPage);
                }
            }

            // Setting the control values above fires their ValueChanged handlers, which raise
            // these flags. They are cleared last, so they only record changes the user makes
            // afterwards.
            _startDateModified = _durationModified = _endDateModified = false;

            _constraintTypeModified = _constraintDateModified = false;
        }

        private void ValidateReservations() {
            // A reservation list the user never touched is not written back, which also avoids
            // creating empty or duplicate reservations.
            if (_reservationChanged) {
                IGanttModel model = _activity.GanttModel;
                try {
                    ArrayList reservationsToRemove = new ArrayList();
                    // First pass: any model reservation of this activity that no edited row refers
                    // to as its original is collected for removal. The flag named exists is true
                    // exactly in that case.
                    foreach (IReservation reservation in _activity.Reservations) {
                        bool exists = true;
                        foreach (EditedReservation editedReservation in _reservations) {
                            if (editedReservation.OriginalReservation == reservation) {
                                exists = false;
                                break;
                            }
                        }
                        if (exists) {
                            reservationsToRemove.Add(reservation);
                        }
                    }
                    // Removal happens after the scan is complete, because removing from the model
                    // while enumerating _activity.Reservations could change that collection during
                    // the loop.
                    foreach (IReservation reservation in reservationsToRemove) {
                        model.Reservations.Remove(reservation);
                    }

                    // Second pass: a row with an original updates that reservation, and a row
                    // without one creates a new reservation.
                    foreach (EditedReservation editedReservation in _reservations) {
                        IReservation reservation =
                            editedReservation.OriginalReservation as IReservation;
                        if (reservation != null) {

                            bool reservationDeleted = false;
                            if (reservation.Resource != editedReservation.Resource) {
                                // A resource cell cleared to null or to blank text deletes the
                                // reservation. The units are then not applied to the deleted
                                // object.
                                if (editedReservation.Resource == null ||
                                    (editedReservation.Resource is String &&
                                    ((string)(editedReservation.Resource)).Trim().Length == 0)) {
                                    model.Reservations.Remove(reservation);
                                    reservationDeleted = true;
                                } else if (editedReservation.Resource is IResource) {
                                    reservation.Resource = (IResource)(editedReservation.Resource);
                                } else {
                                    // A typed name is trimmed and looked up or created. If
                                    // FindOrCreateResource returns null, the reservation keeps its
                                    // previous resource.
                                    string name = ((string)(editedReservation.Resource)).Trim();
                                    IResource resource = FindOrCreateResource(model, name);
                                    if (resource != null) {
                                        reservation.Resource = resource;
                                    }
                                }
                            }
                            if (!reservationDeleted && editedReservation.Units != reservation.Units) {
                                reservation.Units = editedReservation.Units;
                            }
                        }
                        else {
                            // A new row with no resource, or with a name that cannot be resolved,
                            // creates nothing. An empty row in the grid is therefore ignored.
                            IResource resource = null;
                            if (editedReservation.Resource is IResource) {
                                resource = (IResource)(editedReservation.Resource);
                            } else if (editedReservation.Resource != null) {
                                String name = ((string)(editedReservation.Resource)).Trim();
                                resource = FindOrCreateResource(model, name);
                            }

                            if (resource != null) {
                                // The model may return null from NewReservation, in which case the
                                // row is skipped rather than added.
                                IReservation newReservation =
                                    model.NewReservation(_activity, resource);
                                if (newReservation != null) {
                                    newReservation.Units =
                                        editedReservation.Units;
                                    model.Reservations.Add(newReservation);
                                }
                            }
                        }
                    }
                }
                catch (Exception) {
                    // Any failure is reported and then rethrown, so okButton_Click rolls back the
                    // undo macro that covers the whole validation.
                    MessageBox.Show(this,
                        "Error during validation of reservations.",
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    throw;
                }
            }
        }

        private void ValidateConstraints() {
            // Nothing is written back unless a predecessor row was added, removed or edited.
            if (_constraintChanged) {
                IGanttModel model = _activity.GanttModel;
                try {
                    ArrayList constraintsToRemove = new ArrayList();
                    // Constraints that end at this activity and are no longer referenced by any
                    // edited row are collected here. They are removed after the loop, outside the
                    // enumeration.
                    foreach (IConstraint constraint in _activity.ToConstraints) {
                        bool exists = true;
                        foreach (EditedConstraint editedConstraint in _constraints) {
                            if (editedConstraint.OriginalConstraint == constraint) {
                                exists = false;
                                break;
                            }
                        }
                        if (exists) {
                            constraintsToRemove.Add(constraint);
                        }
                    }
                    foreach (IConstraint constraint in constraintsToRemove) {
                        model.Constraints.Remove(constraint);
                    }

                    foreach (EditedConstraint editedConstraint in _constraints) {
                        // Each row supplies the source activity and the constraint type. For a row
                        // created in the grid, the original is null.
                        IActivity fromActivity = editedConstraint.Activity;
                        ConstraintType type = editedConstraint.Type.Type;
                        IConstraint originalConstraint = editedConstraint.OriginalConstraint as IConstraint;
                        if (originalConstraint != null) {
                            // A changed source activity cannot be edited in place. The old
                            // constraint is removed, and a new one is created from the new source
                            // with the row's type and lag.
                            if (originalConstraint.FromActivity != fromActivity) {
                                model.Constraints.Remove(originalConstraint);
                                if (fromActivity != null) {
                                    // A new constraint is only created if the removal took effect
                                    // and no constraint with the same source and type already ends
                                    // at this activity. This prevents duplicate rows from creating
                                    // duplicate links.
                                    if (model.Constraints.Contains(originalConstraint) == false &&
                                        ConstraintAlreadyExist(fromActivity, type) == false) {
                                        IConstraint newConstraint =
                                            model.NewConstraint(fromActivity, _activity, type);
                                        if (newConstraint != null) {
                                            // Only scheduling constraints carry a lag. The format
                                            // is set before the value because GetLag receives the
                                            // new constraint to compute the lag from.
                                            if (newConstraint is SchedulingConstraint) {
                                                ((SchedulingConstraint)newConstraint).LagFormat =
                                                    editedConstraint.LagFormat;
                                                ((SchedulingConstraint)newConstraint).Lag =
                                                    editedConstraint.GetLag(
                                                    (SchedulingConstraint)newConstraint);
                                            }
                                            model.Constraints.Add(newConstraint);
                                        }
                                    }
                                }
                            } else {
                                // Same source: the type is changed in place and the lag is
                                // refreshed, so the original constraint object stays in the model.
                                if (originalConstraint.Type != type) {
                                    originalConstraint.Type = type;
                                }
                                if (originalConstraint is SchedulingConstraint) {
                                    ((SchedulingConstraint)originalConstraint).LagFormat =
                                        editedConstraint.LagFormat;
                                    ((SchedulingConstraint)originalConstraint).Lag =
                                        editedConstraint.GetLag(
                                        (SchedulingConstraint)originalConstraint);
                                }
                            }
                        } else {
                            // A new row needs a source activity and must not duplicate an existing
                            // source-and-type pair, otherwise it is skipped without any message.
                            if (fromActivity != null && ConstraintAlreadyExist(fromActivity, type) == false) {
                                IConstraint newConstraint =
                                    model.NewConstraint(fromActivity, _activity, type);
                                if (newConstraint != null) {
                                    if (newConstraint is SchedulingConstraint) {
                                        ((SchedulingConstraint)newConstraint).LagFormat =
                                            editedConstraint.LagFormat;
                                        ((SchedulingConstraint)newConstraint).Lag =
                                            editedConstraint.GetLag(
                                            (SchedulingConstraint)newConstraint);
                                    }
                                    model.Constraints.Add(newConstraint);
                                }
                            }
                        }

                    }
                }
                catch (BadConstraintPathException) {
                    // A BadConstraintPathException is reported here and not rethrown, so
                    // okButton_Click still ends the undo macro. Any other exception propagates and
                    // causes a rollback.
                    MessageBox.Show(this,
                        GanttResourceManager.GetString("ActivityDialog.BadConstraintPathMessage"),
                        Text,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        private bool ConstraintAlreadyExist(IActivity from, ConstraintType type) {
            // This checks only the constraints that currently end at the edited activity, and it
            // sees the removals already made by ValidateConstraints.
            foreach (IConstraint constraint in _activity.ToConstraints) {
                if (constraint.FromActivity == from &&
                    constraint.Type == type) {
                    return true;
                }
            }
            return false;
        }

        private void ValidateActivity() {

            IGanttModel model = _activity.GanttModel;

            try {
                // The name is assigned only when the text differs from the current name.
                string name = nameTextBox.Text;
                if (!name.Equals(_activity.Name)) {
                    _activity.Name = name;
                }
                // The percentage is divided back into a fraction. For example, 100 gives 1.0 and 0
                // gives 0.0.
                _activity.WorkComplete =
                    ((float)percentCompleteUpDown.Value) / 100.0f;

                _activity.Milestone = milestoneCheckBox.Checked;

                // Start takes precedence over finish. When both were edited and the start differs,
                // only the start is applied, and the finish picker's value is ignored.
                if (_startDateModified &&
                     !_activity.StartTime.Equals(startDateTimePicker.Value)) {
                    _activity.StartTime = startDateTimePicker.Value;
                } else if (_endDateModified &&
                            !_activity.EndTime.Equals(finishDateTimePicker.Value)) {
                    _activity.EndTime = finishDateTimePicker.Value;
                }

                // Duration is applied after the dates, so an edited duration is set last.
                if (_durationModified &&
                    _activity.Duration != (TimeSpan)durationTimeSpanUpDown.Value) {
                    _activity.Duration = (TimeSpan)durationTimeSpanUpDown.Value;
                }

                // The note is compared before assigning, so an unchanged note is not written back.
                if (!_activity.Info.Equals(noteTextBox.Text)) {
                    _activity.Info = noteTextBox.Text;
                }
                if (_activity is SchedulingActivity) {
                    SchedulingActivity schedulingActivity = Activity as SchedulingActivity;
                    // For summary activities the constraint date and type are left as they are,
                    // matching the disabled type combo in FillDialog.
                    if (!schedulingActivity.IsSummary) {
                        if (_constraintDateModified) {
                            schedulingActivity.ConstraintDate =
                                constraintDateEditor.Value;
                        }
                        if (_constraintTypeModified) {
                            schedulingActivity.Constraint =
                                GetConstraintType(constraintTypeComboBox.SelectedIndex);
                        }
                    }
                    // The calendar is always written back, with index 0 standing for no calendar.
                    if (calendarComboBox.SelectedIndex == 0) {
                        schedulingActivity.Calendar = null;
                    }
                    else {
                        schedulingActivity.Calendar = (WorkCalendar)calendarComboBox.SelectedItem;
                    }
                }
            }
            catch (Exception) {
                // The failure is shown to the user and then rethrown, so the caller's undo macro
                // is rolled back.
                MessageBox.Show(this,
                    "Error during validation of activity properties.",
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                throw;
            }

        }

        /// <summary>
        /// Maps a combo index to a constraint type. The order must match the eight
        /// constraintTypeComboBox items, and any out-of-range index such as -1 falls back to
        /// AsSoonAsPossible.
        /// </summary>
        private ActivityConstraintType GetConstraintType(int index) {
            switch (index) {
                case 0:
                    return ActivityConstraintType.AsSoonAsPossible;
                case 1:
                    return ActivityConstraintType.AsLateAsPossible;
                case 2:
                    return ActivityConstraintType.StartNoEarlierThan;
                case 3:
                    return ActivityConstraintType.FinishNoEarlierThan;
                case 4:
                    return ActivityConstraintType.StartNoLaterThan;
                case 5:
                    return ActivityConstraintType.FinishNoLaterThan;
                case 6:
                    return ActivityConstraintType.StartOn;
                case 7:
                    return ActivityConstraintType.FinishOn;
                default:
                    return ActivityConstraintType.AsSoonAsPossible;
            }
        }

        /// <summary>
        /// The inverse mapping, used to select the combo item. Any type not listed selects index 0.
        /// </summary>
        private int GetConstraintType(ActivityConstraintType type) {
            switch (type) {
                case ActivityConstraintType.AsSoonAsPossible:
                    return 0;
                case ActivityConstraintType.AsLateAsPossible:
                    return 1;
                case ActivityConstraintType.StartNoEarlierThan:
                    return 2;
                case ActivityConstraintType.FinishNoEarlierThan:
                    return 3;
                case ActivityConstraintType.StartNoLaterThan:
                    return 4;
                case ActivityConstraintType.FinishNoLaterThan:
                    return 5;
                case ActivityConstraintType.StartOn:
                    return 6;
                case ActivityConstraintType.FinishOn:
                    return 7;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Called when the user accepts the changes.
        /// </summary>
        /// <remarks>
        /// The default implementation of this method does the following
        /// <list type="bullet">
        /// <item><description>
        /// If the edited activity belongs to a project model, begins a
        /// scheduling session
        /// </description></item>
        /// <item><description>
        /// Validates the activity part of this dialog via the ValidateActivity method.
        /// </description></item>
        /// <item><description>
        /// Validates the reservations via the ValidateReservations method.
        /// </description></item>
        /// <item><description>
        /// Validates the constraints via the ValidateConstraints method.
        /// </description></item>
        /// <item><description>
        /// If the edited activity belongs to a project model, ends a
        /// scheduling session
        /// </description></item>
        /// </list>
        /// You can override this method to extend the validation process.
        /// </remarks>
        protected virtual void ValidateDialog() {
            // All three validation steps run inside one scheduling session when the model is a
            // ProjectSchedulingModel. The finally block ends that session even when a step throws.
            try {

                if (_activity.GanttModel is ProjectSchedulingModel) {
                    ((ProjectSchedulingModel)(_activity.GanttModel)).BeginScheduleSession();
                }
                // Activity fields go first, then reservations, then constraints. A throw in an
                // earlier step skips the later ones.
                ValidateActivity();
                ValidateReservations();
                ValidateConstraints();
            }
            catch (Exception) {
                // The exception is rethrown unchanged. Only the finally block adds behavior on
                // failure.
                throw;
            }
            finally {
                if (_activity.GanttModel is ProjectSchedulingModel) {
                    ((ProjectSchedulingModel)(_activity.GanttModel)).EndScheduleSession();
                }
            }
        }

        /// <summary>
        /// Returns an existing resource with exactly this name, or a new resource added to the
        /// model. It returns null for a null or empty name, when NewResource returns null, or when
        /// the model does not keep the added resource.
        /// </summary>
        private IResource FindOrCreateResource(IGanttModel model, String name) {
            IResource resource = null;
            if (name == null || name.Length == 0) {
                return null;
            }
            // The search compares names with ==, so it is case-sensitive, and it covers only the
            // resources that model.Resources enumerates, without descending into child resources.
            // The first match wins.
            foreach (IResource res in model.Resources) {
                if (res.Name == name) {
                    resource = res;
                    break;
                }
            }

            if (resource == null) {
                resource = model.NewResource();
                if (resource != null) {
                    resource.Name = name;
                    model.Resources.Add(resource);

                    // If Add did not leave the resource in the collection, the method returns null
                    // and the caller keeps its previous resource.
                    if (!model.Resources.Contains(resource)) {
                        resource = null;
                    }
                }
            }

            return resource;
        }

        private void GetAllActivities(IActivity activity,
                                      IList res, IActivity exclude) {
            // The excluded activity is not listed, but its children still are. Activities with no
            // name are skipped because they would have nothing to show in the drop-down.
            if (activity != exclude) {
                if (activity.Name != null && activity.Name.Length != 0) {
                    res.Add(activity);
                }
            }
            // The walk is depth-first, so each activity is added before its descendants.
            foreach (IActivity activity2 in activity.ChildActivities) {
                GetAllActivities(activity2, res, exclude);
            }
        }

        private void GetAllActivities(IGanttModel model, IList res, IActivity exclude) {
            // This covers every activity reachable from model.Activities, including nested ones,
            // via the recursive overload.
            foreach (IActivity activity in model.Activities) {
                GetAllActivities(activity, res, exclude);
            }
        }

        private void GetAllResources(IResource resource, IList res) {
            // Unnamed resources are left out of the list, but their child resources are still
            // visited.
            if (resource.Name != null && resource.Name.Length != 0) {
                res.Add(resource);
            }
            foreach (IResource resource2 in resource.ChildResources) {
                GetAllResources(resource2, res);
            }
        }

        private void GetAllResources(IGanttModel model, IList res) {
            // Collects every named resource in the model's resource tree for the name column's
            // drop-down.
            foreach (IResource resource in model.Resources) {
                GetAllResources(resource, res);
            }
        }
        #endregion

        #region Disposing
        /// <summary>
        /// Releases the unmanaged resources allocated for this instance
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// A boolean indicating whether to release managed resources.
        /// </param>
        protected override void Dispose(bool disposing) {
            // Only the designer's component container is disposed here. The controls themselves
            // are disposed by the base Form.
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent() {
            ComponentResourceManager resources =
                new ComponentResourceManager(typeof(ActivityDialog));
            PrettyTimeSpanConverter prettyTimeSpanConverter1 =
                new PrettyTimeSpanConverter();
            this.tabControl = new TabControl();
            this.generalTab = new TabPage();
            this.milestoneCheckBox = new System.Windows.Forms.CheckBox();
            this.durationTimeSpanUpDown = new TimeSpanUpDown();
            this.durationLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.finishLabel = new System.Windows.Forms.Label();
            this.startLabel = new System.Windows.Forms.Label();
            this.finishDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.separator1 = new System.Windows.Forms.GroupBox();
            this.datesLabel = new System.Windows.Forms.Label();
            this.percentCompleteUpDown = new System.Windows.Forms.NumericUpDown();
            this.percentCompleteLabel = new System.Windows.Forms.Label();
            this.separator2 = new System.Windows.Forms.GroupBox();
            this.predecessorsTab = new TabPage();
            this.predecessorsGrid = new System.Windows.Forms.DataGrid();
            this.predecessorContextMenu = new System.Windows.Forms.ContextMenu();
            this.removePredecessorMenuItem = new System.Windows.Forms.MenuItem();
            this.predecessorGridTableStyle = new DataGridTableStyle();
            this.predecessorNameColumn = new DataGridComboBoxColumn();
            this.predecessorTypeColumn = new DataGridComboBoxColumn();
            this.lagColumn = new DataGridLagColumn();
            this.predecessorsLabel = new System.Windows.Forms.Label();
            this.resourcesTab = new TabPage();
            this.resourcesGrid = new System.Windows.Forms.DataGrid();
            this.resourceContextMenu = new System.Windows.Forms.ContextMenu();
            this.removeResourceMenuItem = new System.Windows.Forms.MenuItem();
            this.resourceGridTableStyle = new DataGridTableStyle();
            this.nameColumn = new DataGridComboBoxColumn();
            this.unitsColumn = new SafeDataGridColumn();
            this.resourcesLabel = new System.Windows.Forms.Label();
            this.advancedPage = new TabPage();
            this.notApplicableLabel = new System.Windows.Forms.Label();
            this.constraintTypeComboBox = new System.Windows.Forms.ComboBox();
            this.calendarComboBox = new System.Windows.Forms.ComboBox();
            this.calendarLabel = new System.Windows.Forms.Label();
            this.constraintDateLabel = new System.Windows.Forms.Label();
            this.constraintTypeLabel = new System.Windows.Forms.Label();
            this.constraintDateEditor = new System.Windows.Forms.DateTimePicker();
            this.constrainTaskLabel = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.notesTab = new TabPage();
            this.notesLabel = new System.Windows.Forms.Label();
            this.noteTextBox = new System.Windows.Forms.TextBox();
            this.helpProvider = new HelpProvider();
            this.tabControl.SuspendLayout();
            this.generalTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.percentCompleteUpDown)).BeginInit();
            this.predecessorsTab.SuspendLayout();
            ((ISupportInitialize)(this.predecessorsGrid)).BeginInit();
            this.resourcesTab.SuspendLayout();
            ((ISupportInitialize)(this.resourcesGrid)).BeginInit();
            this.advancedPage.SuspendLayout();
            this.notesTab.SuspendLayout();
            this.SuspendLayout();

            //
            // tabControl
            //
            this.tabControl.Controls.Add(this.generalTab);
            this.tabControl.Controls.Add(this.predecessorsTab);
            this.tabControl.Controls.Add(this.resourcesTab);
            this.tabControl.Controls.Add(this.advancedPage);
            this.tabControl.Controls.Add(this.notesTab);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.helpProvider.SetShowHelp(this.tabControl, ((bool)(resources.GetObject("tabControl.ShowHelp"))));
            this.tabControl.SizeMode = TabSizeMode.FillToRight;
            this.tabControl.SelectedIndexChanged += new EventHandler(
                this.tabControl_SelectedTabChanged);
            //
            // generalTab
            //
            this.generalTab.Controls.Add(this.milestoneCheckBox);
            this.generalTab.Controls.Add(this.durationTimeSpanUpDown);
            this.generalTab.Controls.Add(this.durationLabel);
            this.generalTab.Controls.Add(this.nameTextBox);
            this.generalTab.Controls.Add(this.nameLabel);
            this.generalTab.Controls.Add(this.buttonCancel);
            this.generalTab.Controls.Add(this.buttonOK);
            this.generalTab.Controls.Add(this.finishLabel);
            this.generalTab.Controls.Add(this.startLabel);
            this.generalTab.Controls.Add(this.finishDateTimePicker);
            this.generalTab.Controls.Add(this.startDateTimePicker);
            this.generalTab.Controls.Add(this.separator1);
            this.generalTab.Controls.Add(this.datesLabel);
            this.generalTab.Controls.Add(this.percentCompleteUpDown);
            this.generalTab.Controls.Add(this.percentCompleteLabel);
            this.generalTab.Controls.Add(this.separator2);
            resources.ApplyResources(this.generalTab, "generalTab");
            this.generalTab.Name = "generalTab";
            this.helpProvider.SetShowHelp(this.generalTab, ((bool)(resources.GetObject("generalTab.ShowHelp"))));
            this.generalTab.UseVisualStyleBackColor = true;
            //
            // milestoneCheckBox
            //
            resources.ApplyResources(this.milestoneCheckBox, "milestoneCheckBox");
            this.milestoneCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.milestoneCheckBox.Name = "milestoneCheckBox";
            this.helpProvider.SetShowHelp(this.milestoneCheckBox, ((bool)(resources.GetObject("milestoneCheckBox.ShowHelp"))));
            this.milestoneCheckBox.UseVisualStyleBackColor = false;
            //
            // durationTimeSpanUpDown
            //
            this.durationTimeSpanUpDown.Converter = prettyTimeSpanConverter1;
            this.durationTimeSpanUpDown.EditedType = typeof(TimeSpan);
            this.helpProvider.SetHelpString(this.durationTimeSpanUpDown, resources.GetString("durationTimeSpanUpDown.HelpString"));
            resources.ApplyResources(this.durationTimeSpanUpDown, "durationTimeSpanUpDown");
            this.durationTimeSpanUpDown.Name = "durationTimeSpanUpDown";
            this.helpProvider.SetShowHelp(this.durationTimeSpanUpDown, ((bool)(resources.GetObject("durationTimeSpanUpDown.ShowHelp"))));
            this.durationTimeSpanUpDown.ShowUpDownButton = true;
            this.durationTimeSpanUpDown.ValueChanged += new ILOG.Views.Windows.Forms.ValueChangedEventHandler(this.durationTimeSpanUpDown_ValueChanged);
            //
            // durationLabel
            //
            this.durationLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.durationLabel, "durationLabel");
            this.durationLabel.Name = "durationLabel";
            this.helpProvider.SetShowHelp(this.durationLabel, ((bool)(resources.GetObject("durationLabel.ShowHelp"))));
            //
            // nameTextBox
            //
            this.helpProvider.SetHelpString(this.nameTextBox, resources.GetString("nameTextBox.HelpString"));
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.helpProvider.SetShowHelp(this.nameTextBox, ((bool)(resources.GetObject("nameTextBox.ShowHelp"))));
            //
            // nameLabel
            //
            this.nameLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.nameLabel, "nameLabel");
            this.nameLabel.Name = "nameLabel";
            this.helpProvider.SetShowHelp(this.nameLabel, ((bool)(resources.GetObject("nameLabel.ShowHelp"))));
            //
            // Buttons
            //
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.helpProvider.SetHelpString(this.buttonCancel, resources.GetString("buttonCancel.HelpString"));
            this.buttonCancel.Name = "buttonCancel";
            this.helpProvider.SetShowHelp(this.buttonCancel, ((bool)(resources.GetObject("buttonCancel.ShowHelp"))));

            this.buttonOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.helpProvider.SetHelpString(this.buttonOK, resources.GetString("buttonOK.HelpString"));
            this.buttonOK.Name = "buttonOK";
            this.helpProvider.SetShowHelp(this.buttonOK, ((bool)(resources.GetObject("buttonOK.ShowHelp"))));
            this.buttonOK.Click += new EventHandler(this.okButton_Click);
            //
            // finishLabel
            //
            this.finishLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.finishLabel, "finishLabel");
            this.finishLabel.Name = "finishLabel";
            this.helpProvider.SetShowHelp(this.finishLabel, ((bool)(resources.GetObject("finishLabel.ShowHelp"))));
            //
            // startLabel
            //
            this.startLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";
            this.helpProvider.SetShowHelp(this.startLabel, ((bool)(resources.GetObject("startLabel.ShowHelp"))));
            //
            // finishDateTimePicker
            //
            resources.ApplyResources(this.finishDateTimePicker, "finishDateTimePicker");
            this.finishDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.helpProvider.SetHelpString(this.finishDateTimePicker, resources.GetString("finishDateTimePicker.HelpString"));
            this.finishDateTimePicker.Name = "finishDateTimePicker";
            this.helpProvider.SetShowHelp(this.finishDateTimePicker, ((bool)(resources.GetObject("finishDateTimePicker.ShowHelp"))));
            this.finishDateTimePicker.ValueChanged += new EventHandler(this.finishDateTimePicker_ValueChanged);
            //
            // startDateTimePicker
            //
            this.startDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.helpProvider.SetHelpString(this.startDateTimePicker, resources.GetString("startDateTimePicker.HelpString"));
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.helpProvider.SetShowHelp(this.startDateTimePicker, ((bool)(resources.GetObject("startDateTimePicker.ShowHelp"))));
            this.startDateTimePicker.ValueChanged += new EventHandler(this.startDateTimePicker_ValueChanged);
            //
            // separator1
            //
            resources.ApplyResources(this.separator1, "separator1");
            this.separator1.Name = "separator1";
            this.helpProvider.SetShowHelp(this.separator1, ((bool)(resources.GetObject("separator1.ShowHelp"))));
            this.separator1.TabStop = false;
            //
            // datesLabel
            //
            this.datesLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.datesLabel, "datesLabel");
            this.datesLabel.Name = "datesLabel";
            this.helpProvider.SetShowHelp(this.datesLabel, ((bool)(resources.GetObject("datesLabel.ShowHelp"))));
            //
            // percentCompleteUpDown
            //
            this.helpProvider.SetHelpString(this.percentCompleteUpDown, resources.GetString("percentCompleteUpDown.HelpString"));
            resources.ApplyResources(this.percentCompleteUpDown, "percentCompleteUpDown");
            this.percentCompleteUpDown.Name = "percentCompleteUpDown";
            this.helpProvider.SetShowHelp(this.percentCompleteUpDown, ((bool)(resources.GetObject("percentCompleteUpDown.ShowHelp"))));
            //
            // percentCompleteLabel
            //
            this.percentCompleteLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.percentCompleteLabel, "percentCompleteLabel");
            this.percentCompleteLabel.Name = "percentCompleteLabel";
            this.helpProvider.SetShowHelp(this.percentCompleteLabel, ((bool)(resources.GetObject("percentCompleteLabel.ShowHelp"))));
            //
            // separator2
            //
            resources.ApplyResources(this.separator2, "separator2");
            this.separator2.Name = "separator2";
            this.helpProvider.SetShowHelp(this.separator2, ((bool)(resources.GetObject("separator2.ShowHelp"))));
            this.separator2.TabStop = false;
            //
            // predecessorsTab
            //
            this.predecessorsTab.Controls.Add(this.predecessorsGrid);
            this.predecessorsTab.Controls.Add(this.predecessorsLabel);
            resources.ApplyResources(this.predecessorsTab, "predecessorsTab");
            this.predecessorsTab.Name = "predecessorsTab";
            this.helpProvider.SetShowHelp(this.predecessorsTab, ((bool)(resources.GetObject("predecessorsTab.ShowHelp"))));
            this.predecessorsTab.UseVisualStyleBackColor = true;
            //
            // predecessorsGrid
            //
            resources.ApplyResources(this.predecessorsGrid, "predecessorsGrid");
            this.predecessorsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.predecessorsGrid.CaptionVisible = false;
            this.predecessorsGrid.ContextMenu = this.predecessorContextMenu;
            this.predecessorsGrid.DataMember = "";
            this.predecessorsGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.helpProvider.SetHelpString(this.predecessorsGrid, resources.GetString("predecessorsGrid.HelpString"));
            this.predecessorsGrid.Name = "predecessorsGrid";
            this.helpProvider.SetShowHelp(this.predecessorsGrid, ((bool)(resources.GetObject("predecessorsGrid.ShowHelp"))));
            this.predecessorsGrid.TableStyles.AddRange(new DataGridTableStyle[] {
                                this.predecessorGridTableStyle});
            //
            // predecessorContextMenu
            //
            this.predecessorContextMenu.MenuItems.AddRange(new MenuItem[] {
                                this.removePredecessorMenuItem});
            this.predecessorContextMenu.Popup += new EventHandler(this.predecessorContextMenu_Popup);
            //
            // removePredecessorMenuItem
            //
            this.removePredecessorMenuItem.Index = 0;
            resources.ApplyResources(this.removePredecessorMenuItem, "removePredecessorMenuItem");
            this.removePredecessorMenuItem.Click += new EventHandler(this.removePredecessorMenuItem_Click);
            //
            // predecessorGridTableStyle
            //
            this.predecessorGridTableStyle.DataGrid = this.predecessorsGrid;
            this.predecessorGridTableStyle.GridColumnStyles.AddRange(new DataGridColumnStyle[] {
                                this.predecessorNameColumn,
                                this.predecessorTypeColumn,
                                this.lagColumn});
            resources.ApplyResources(this.predecessorGridTableStyle, "predecessorGridTableStyle");
            //
            // predecessorNameColumn
            //
            resources.ApplyResources(this.predecessorNameColumn, "predecessorNameColumn");
            //
            // predecessorTypeColumn
            //
            resources.ApplyResources(this.predecessorTypeColumn, "predecessorTypeColumn");
            //
            // lagColumn
            //
            resources.ApplyResources(this.lagColumn, "lagColumn");
            //
            // predecessorsLabel
            //
            this.predecessorsLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.predecessorsLabel, "predecessorsLabel");
            this.predecessorsLabel.Name = "predecessorsLabel";
            this.helpProvider.SetShowHelp(this.predecessorsLabel, ((bool)(resources.GetObject("predecessorsLabel.ShowHelp"))));

            //
            // resourcesTab
            //
            this.resourcesTab.Controls.Add(this.resourcesGrid);
            this.resourcesTab.Controls.Add(this.resourcesLabel);
            resources.ApplyResources(this.resourcesTab, "resourcesTab");
            this.resourcesTab.Name = "resourcesTab";
            this.helpProvider.SetShowHelp(this.resourcesTab, ((bool)(resources.GetObject("resourcesTab.ShowHelp"))));
            this.resourcesTab.UseVisualStyleBackColor = true;
            //
            // resourcesGrid
            //
            this.resourcesGrid.AllowSorting = false;
            resources.ApplyResources(this.resourcesGrid, "resourcesGrid");
            this.resourcesGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this.resourcesGrid.CaptionVisible = false;
            this.resourcesGrid.ContextMenu = this.resourceContextMenu;
            this.resourcesGrid.DataMember = "";
            this.resourcesGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.helpProvider.SetHelpString(this.resourcesGrid, resources.GetString("resourcesGrid.HelpString"));
            this.resourcesGrid.Name = "resourcesGrid";
            this.resourcesGrid.RowHeadersVisible = false;
            this.helpProvider.SetShowHelp(this.resourcesGrid, ((bool)(resources.GetObject("resourcesGrid.ShowHelp"))));
            this.resourcesGrid.TableStyles.AddRange(new DataGridTableStyle[] {
                                this.resourceGridTableStyle});
            //
            // resourceContextMenu
            //
            this.resourceContextMenu.MenuItems.AddRange(new MenuItem[] {
                                this.removeResourceMenuItem});
            this.resourceContextMenu.Popup += new EventHandler(this.removeResourceMenuItem_Popup);
            //
            // removeResourceMenuItem
            //
            this.removeResourceMenuItem.Index = 0;
            resources.ApplyResources(this.removeResourceMenuItem, "removeResourceMenuItem");
            this.removeResourceMenuItem.Click += new EventHandler(this.removeResourceMenuItem_Click);
            //
            // resourceGridTableStyle
            //
            this.resourceGridTableStyle.DataGrid = this.resourcesGrid;
            this.resourceGridTableStyle.GridColumnStyles.AddRange(new DataGridColumnStyle[] {
                                this.nameColumn,
                                this.unitsColumn});
            resources.ApplyResources(this.resourceGridTableStyle, "resourceGridTableStyle");
            //
            // nameColumn
            //
            resources.ApplyResources(this.nameColumn, "nameColumn");
            //
            // unitsColumn
            //
            resources.ApplyResources(this.unitsColumn, "unitsColumn");
            this.unitsColumn.FormatInfo = null;
            //
            // resourcesLabel
            //
            this.resourcesLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.resourcesLabel, "resourcesLabel");
            this.resourcesLabel.Name = "resourcesLabel";
            this.helpProvider.SetShowHelp(this.resourcesLabel, ((bool)(resources.GetObject("resourcesLabel.ShowHelp"))));
            //
            // advancedPage
            //
            this.advancedPage.Controls.Add(this.notApplicableLabel);
            this.advancedPage.Controls.Add(this.constraintTypeComboBox);
            this.advancedPage.Controls.Add(this.calendarComboBox);
            this.advancedPage.Controls.Add(this.calendarLabel);
            this.advancedPage.Controls.Add(this.constraintDateLabel);
            this.advancedPage.Controls.Add(this.constraintTypeLabel);
            this.advancedPage.Controls.Add(this.constraintDateEditor);
            this.advancedPage.Controls.Add(this.constrainTaskLabel);
            this.advancedPage.Controls.Add(this.groupBox3);
            resources.ApplyResources(this.advancedPage, "advancedPage");
            this.advancedPage.Name = "advancedPage";
            this.helpProvider.SetShowHelp(this.advancedPage, ((bool)(resources.GetObject("advancedPage.ShowHelp"))));
            this.advancedPage.UseVisualStyleBackColor = true;
            //
            // notApplicableLabel
            //
            resources.ApplyResources(this.notApplicableLabel, "notApplicableLabel");
            this.notApplicableLabel.BackColor = System.Drawing.Color.Transparent;
            this.notApplicableLabel.Name = "notApplicableLabel";
            this.helpProvider.SetShowHelp(this.notApplicableLabel, ((bool)(resources.GetObject("notApplicableLabel.ShowHelp"))));
            //
            // constraintTypeComboBox
            //
            this.constraintTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.helpProvider.SetHelpString(this.constraintTypeComboBox, resources.GetString("constraintTypeComboBox.HelpString"));
            resources.ApplyResources(this.constraintTypeComboBox, "constraintTypeComboBox");
            this.constraintTypeComboBox.Items.AddRange(new object[] {
                                resources.GetString("constraintTypeComboBox.Items"),
                                resources.GetString("constraintTypeComboBox.Items1"),
                                resources.GetString("constraintTypeComboBox.Items2"),
                                resources.GetString("constraintTypeComboBox.Items3"),
                                resources.GetString("constraintTypeComboBox.Items4"),
                                resources.GetString("constraintTypeComboBox.Items5"),
                                resources.GetString("constraintTypeComboBox.Items6"),
                                resources.GetString("constraintTypeComboBox.Items7")});
            this.constraintTypeComboBox.Name = "constraintTypeComboBox";
            this.helpProvider.SetShowHelp(this.constraintTypeComboBox, ((bool)(resources.GetObject("constraintTypeComboBox.ShowHelp"))));
            this.constraintTypeComboBox.SelectedIndexChanged += new EventHandler(this.constraintTypeComboBox_SelectedIndexChanged);
            //
            // calendarComboBox
            //
            this.calendarComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.helpProvider.SetHelpString(this.calendarComboBox, resources.GetString("calendarComboBox.HelpString"));
            resources.ApplyResources(this.calendarComboBox, "calendarComboBox");
            this.calendarComboBox.Items.AddRange(new object[] {
                                resources.GetString("calendarComboBox.Items")});
            this.calendarComboBox.Name = "calendarComboBox";
            this.helpProvider.SetShowHelp(this.calendarComboBox, ((bool)(resources.GetObject("calendarComboBox.ShowHelp"))));
            //
            // calendarLabel
            //
            this.calendarLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.calendarLabel, "calendarLabel");
            this.calendarLabel.Name = "calendarLabel";
            this.helpProvider.SetShowHelp(this.calendarLabel, ((bool)(resources.GetObject("calendarLabel.ShowHelp"))));
            //
            // constraintDateLabel
            //
            resources.ApplyResources(this.constraintDateLabel, "constraintDateLabel");
            this.constraintDateLabel.BackColor = System.Drawing.Color.Transparent;
            this.constraintDateLabel.Name = "constraintDateLabel";
            this.helpProvider.SetShowHelp(this.constraintDateLabel, ((bool)(resources.GetObject("constraintDateLabel.ShowHelp"))));
            //
            // constraintTypeLabel
            //
            this.constraintTypeLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.constraintTypeLabel, "constraintTypeLabel");
            this.constraintTypeLabel.Name = "constraintTypeLabel";
            this.helpProvider.SetShowHelp(this.constraintTypeLabel, ((bool)(resources.GetObject("constraintTypeLabel.ShowHelp"))));
            //
            // constraintDateEditor
            //
            resources.ApplyResources(this.constraintDateEditor, "constraintDateEditor");
            this.constraintDateEditor.Format = DateTimePickerFormat.Short;
            this.helpProvider.SetHelpString(this.constraintDateEditor, resources.GetString("constraintDateEditor.HelpString"));
            this.constraintDateEditor.Name = "constraintDateEditor";
            this.helpProvider.SetShowHelp(this.constraintDateEditor, ((bool)(resources.GetObject("constraintDateEditor.ShowHelp"))));
            this.constraintDateEditor.ValueChanged += new EventHandler(this.constraintDateEditor_ValueChanged);
            //
            // constrainTaskLabel
            //
            this.constrainTaskLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.constrainTaskLabel, "constrainTaskLabel");
            this.constrainTaskLabel.Name = "constrainTaskLabel";
            this.helpProvider.SetShowHelp(this.constrainTaskLabel, ((bool)(resources.GetObject("constrainTaskLabel.ShowHelp"))));
            //
            // groupBox3
            //
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.helpProvider.SetShowHelp(this.groupBox3, ((bool)(resources.GetObject("groupBox3.ShowHelp"))));
            this.groupBox3.TabStop = false;
            //
            // notesTab
            //
            this.notesTab.Controls.Add(this.notesLabel);
            this.notesTab.Controls.Add(this.noteTextBox);
            resources.ApplyResources(this.notesTab, "notesTab");
            this.notesTab.Name = "notesTab";
            this.helpProvider.SetShowHelp(this.notesTab, ((bool)(resources.GetObject("notesTab.ShowHelp"))));
            this.notesTab.UseVisualStyleBackColor = true;
            //
            // notesLabel
            //
            this.notesLabel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.notesLabel, "notesLabel");
            this.notesLabel.Name = "notesLabel";
            this.helpProvider.SetShowHelp(this.notesLabel, ((bool)(resources.GetObject("notesLabel.ShowHelp"))));
            //
            // noteTextBox
            //
            resources.ApplyResources(this.noteTextBox, "noteTextBox");
            this.helpProvider.SetHelpString(this.noteTextBox, resources.GetString("noteTextBox.HelpString"));
            this.noteTextBox.Name = "noteTextBox";
            this.helpProvider.SetShowHelp(this.noteTextBox, ((bool)(resources.GetObject("noteTextBox.ShowHelp"))));
            //
            // ActivityDialog
            //
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ActivityDialog";
            this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.Closed += new EventHandler(this.ActivityDialog_Closed);
            this.Load += new EventHandler(this.ActivityDialog_Load);
            this.tabControl.ResumeLayout(false);
            this.generalTab.ResumeLayout(false);
            this.generalTab.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.percentCompleteUpDown)).EndInit();
            this.predecessorsTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.predecessorsGrid)).EndInit();
            this.resourcesTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.resourcesGrid)).EndInit();
            this.advancedPage.ResumeLayout(false);
            this.notesTab.ResumeLayout(false);
            this.notesTab.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        #region Event and generic handlers

        /// <summary>
        /// Called when the visibility of the dialog changes in order to handle the changes
        /// in the dialog before the first paint of the dialog.
        /// </summary>
        /// <param name="e">
        /// extra event information.
        /// </param>
        protected override void OnVisibleChanged(EventArgs e) {
            // The selected-tab handler runs whenever visibility changes, so the shared controls
            // are already on the current page before the first paint.
            base.OnVisibleChanged(e);
            tabControl_SelectedTabChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Moves OK and Cancel buttons on the visible page.
        /// </summary>
        private void tabControl_SelectedTabChanged(object sender, EventArgs e) {
            // The OK, Cancel, name and duration controls exist only once and are re-parented onto
            // the selected page, so they appear on every tab.
            TabPage page = tabControl.SelectedTab;
            // The controls are only re-parented when they are not already on this page.
            if (buttonOK.Parent != page) {
                SuspendLayout();
                page.SuspendLayout();
                buttonOK.Parent = page;
                buttonCancel.Parent = page;
                nameLabel.Parent = page;
                nameTextBox.Parent = page;
                durationLabel.Parent = page;
                durationTimeSpanUpDown.Parent = page;
                // CancelButton and AcceptButton are set again after the buttons change parent, so
                // Enter and Escape keep working on the new page.
                CancelButton = buttonCancel;
                AcceptButton = buttonOK;
                page.ResumeLayout();
                ResumeLayout();
            }
        }

        private void removeResourceMenuItem_Click(System.Object sender,
                                                    System.EventArgs e) {
            // Selected rows are collected first and removed afterwards, because removing while
            // iterating by index would shift the later indices.
            ArrayList a = new ArrayList();
            int l = _reservations.Count;
            for (int i = 0; i < l; i++) {
                if (resourcesGrid.IsSelected(i)) {
                    a.Add(_reservations[i]);
                }
            }
            foreach (EditedReservation res in a) {
                _reservations.Remove(res);
            }
        }

        private void removeResourceMenuItem_Popup(object sender,
                                                    System.EventArgs e) {
            // The Remove item is enabled only if at least one reservation row is selected. The
            // loop stops at the first selected row it finds.
            removeResourceMenuItem.Enabled = false;
            int l = _reservations.Count;
            for (int i = 0; i < l; i++) {
                if (resourcesGrid.IsSelected(i)) {
                    removeResourceMenuItem.Enabled = true;
                    return;
                }
            }
        }

        private void predecessorContextMenu_Popup(object sender,
                                                    System.EventArgs e) {
            // The same check for the predecessor grid: Remove is enabled only when at least one
            // constraint row is selected.
            removePredecessorMenuItem.Enabled = false;
            int l = _constraints.Count;
            for (int i = 0; i < l; i++) {
                if (predecessorsGrid.IsSelected(i)) {
                    removePredecessorMenuItem.Enabled = true;
                    return;
                }
            }
        }

        private void removePredecessorMenuItem_Click(System.Object sender,
                                                    System.EventArgs e) {
            // Selected rows are collected first, then removed, for the same index-shift reason as
            // removeResourceMenuItem_Click. The removals raise ListChanged and mark the
            // constraints as dirty.
            ArrayList a = new ArrayList();
            int l = _constraints.Count;
            for (int i = 0; i < l; i++) {
                if (predecessorsGrid.IsSelected(i)) {
                    a.Add(_constraints[i]);
                }
            }
            foreach (EditedConstraint cst in a) {
                _constraints.Remove(cst);
            }
        }

        private void okButton_Click(object sender, System.EventArgs e) {
            // All model changes from one OK press are grouped into a single undo macro. Nothing is
            // validated when no activity, or no model, is set.
            if (_activity != null && _activity.GanttModel != null) {
                GanttModelUndoManager.BeginMacro(_activity.GanttModel);
                try {
                    ValidateDialog();
                }
                catch (Exception) {
                    // On any failure the whole macro is rolled back and the exception is rethrown
                    // to the caller.
                    GanttModelUndoManager.RollbackMacro(_activity.GanttModel);
                    throw;
                }
                GanttModelUndoManager.EndMacro(_activity.GanttModel);
            }
        }

        private void ActivityDialog_Load(object sender, EventArgs e) {
            // Tabs are added or removed according to the CanEdit flags each time the form loads.
            // Re-added pages are appended at the end of the tab list.
            if (_canEditConstraints) {
                if (!tabControl.TabPages.Contains(predecessorsTab)) {
                    tabControl.TabPages.Add(predecessorsTab);
                }
            } else if (tabControl.TabPages.Contains(predecessorsTab)) {
                tabControl.TabPages.Remove(predecessorsTab);
            }
            if (_canEditReservations) {
                if (!tabControl.TabPages.Contains(resourcesTab)) {
                    tabControl.TabPages.Add(resourcesTab);
                }
            } else if (tabControl.TabPages.Contains(resourcesTab)) {
                tabControl.TabPages.Remove(resourcesTab);
            }
        }

        private void ActivityDialog_Closed(object sender, EventArgs e) {
            // The grids are unbound before their lists are cleared, so the grids do not display
            // rows that are being removed.
            resourcesGrid.SetDataBinding(null, null);
            predecessorsGrid.SetDataBinding(null, null);
            _reservations.Clear();
            _constraints.Clear();
            // The activity reference is dropped, so Activity must be set again before the dialog
            // is shown another time.
            _activity = null;
            nameColumn.Combo.Items.Clear();
            predecessorNameColumn.Combo.Items.Clear();
        }

        private void constraintTypeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            ActivityConstraintType constraintType = GetConstraintType(
                constraintTypeComboBox.SelectedIndex);

            // As-soon-as-possible and as-late-as-possible need no date. The date editor is hidden,
            // and the N/A label takes its place at the same position.
            if (constraintType == ActivityConstraintType.AsLateAsPossible ||
                constraintType == ActivityConstraintType.AsSoonAsPossible) {
                constraintDateEditor.Visible = false;
                notApplicableLabel.Left = constraintDateEditor.Left;
                notApplicableLabel.Top = constraintDateEditor.Top;
                notApplicableLabel.Visible = true;
            } else {
                constraintDateEditor.Visible = true;
                notApplicableLabel.Visible = false;
            }

            // Programmatic selection in FillDialog also reaches this line, which is why FillDialog
            // clears the flag afterwards.
            _constraintTypeModified = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e) {
            // Each of these handlers only records that the user changed a value. ValidateActivity
            // uses the flags to decide which values to write back.
            _startDateModified = true;
        }

        private void finishDateTimePicker_ValueChanged(object sender, EventArgs e) {
            _endDateModified = true;
        }

        private void durationTimeSpanUpDown_ValueChanged(object sender, ValueChangedEventArgs e) {
            _durationModified = true;
        }

        private void constraintDateEditor_ValueChanged(object sender, EventArgs e) {
            _constraintDateModified = true;
        }




        private void durationTimeSpanUpDown_Validating(object sender, CancelEventArgs e) {
            // A warning is shown only when validation of the duration has already been canceled by
            // the time this handler runs.
            if (e.Cancel) {
                MessageBox.Show(this,
                    GanttResourceManager.GetString(GanttResourceManager.ActivityDialogInvalidDuration),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Processes keys for the dialog.
        /// </summary>
        /// <param name="keyData">
        /// a keyboard event.
        /// </param>
        protected override bool ProcessDialogKey(Keys keyData) {
            // Escape sets Cancel as the result and hides the form, then still passes the key on to
            // the base processing.
            if (keyData == Keys.Escape) {
                this.DialogResult = DialogResult.Cancel;
                Hide();
            }
            return base.ProcessDialogKey(keyData);
        }

        #endregion Event and generic handlers

        #region Fields

        /// <summary>
        /// The activity being edited, set through Activity and cleared when the dialog closes.
        /// </summary>
        private IActivity _activity;
        /// <summary>
        /// Working copies of the reservation rows and predecessor rows that the grids edit. They
        /// are written to the model only by ValidateReservations and ValidateConstraints.
        /// </summary>
        private EditedReservationList _reservations;
        private EditedConstraintList _constraints;
        /// <summary>
        /// Dirty flags set by the ListChanged handlers and cleared by FillDialog. They gate the
        /// reservation and constraint validation.
        /// </summary>
        private bool _constraintChanged;
        private bool _reservationChanged;
        /// <summary>
        /// Backing field for CanEditConstraints, read only when the form loads.
        /// </summary>
        private bool _canEditConstraints;
        private HelpProvider helpProvider;

        // Basic tab
        /// <summary>
        /// Group of controls for the general tab page.
        /// </summary>
        public TabPage generalTab;
        /// <summary>
        /// Check Box: "Milestone"
        /// </summary>
        protected System.Windows.Forms.CheckBox milestoneCheckBox;
        /// <summary>
        /// Label for the finish date editor.
        /// </summary>
        protected System.Windows.Forms.Label finishLabel;
        /// <summary>
        /// Label for the start date editor.
        /// </summary>
        protected System.Windows.Forms.Label startLabel;
        /// <summary>
        /// Date editor for the edited activity finish date.
        /// </summary>
        public System.Windows.Forms.DateTimePicker finishDateTimePicker;
        /// <summary>
        /// Date editor for the edited activity start date.
        /// </summary>
        public System.Windows.Forms.DateTimePicker startDateTimePicker;
        /// <summary>
        /// Label for the dates fieldset.
        /// </summary>
        protected System.Windows.Forms.Label datesLabel;
        /// <summary>
        /// Editor for the percent complete value.
        /// </summary>
        protected System.Windows.Forms.NumericUpDown percentCompleteUpDown;
        /// <summary>
        /// Label for the percent complete editor.
        /// </summary>
        protected System.Windows.Forms.Label percentCompleteLabel;
        /// <summary>
        /// Label for the predecessors tab.
        /// </summary>
        protected System.Windows.Forms.Label predecessorsLabel;
        /// <summary>
        /// Label for the resources tab.
        /// </summary>
        protected System.Windows.Forms.Label resourcesLabel;
        /// <summary>
        /// Label for the note editor.
        /// </summary>
        protected System.Windows.Forms.Label notesLabel;
        /// <summary>
        /// Edition field for the note.
        /// </summary>
        protected System.Windows.Forms.TextBox noteTextBox;
        /// <summary>
        /// Cancels modifications.
        /// </summary>
        protected System.Windows.Forms.Button buttonCancel;
        /// <summary>
        /// Accepts modifications.
        /// </summary>
        protected System.Windows.Forms.Button buttonOK;
        // Advanced tab
        /// <summary>
        /// Advanced options page.
        /// </summary>
        public TabPage advancedPage;
        /// <summary>
        /// Label for the "Task Constraint..." title.
        /// </summary>
        protected System.Windows.Forms.Label constrainTaskLabel;
        /// <summary>
        /// The frame drawn on the Advanced page.
        /// </summary>
        System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// Label for the calendar combo box.
        /// </summary>
        protected System.Windows.Forms.Label calendarLabel;
        /// <summary>
        /// Label for the constraint date.
        /// </summary>
        protected System.Windows.Forms.Label constraintDateLabel;
        /// <summary>
        /// Label for the constraint type label.
        /// </summary>
        protected System.Windows.Forms.Label constraintTypeLabel;
        /// <summary>
        /// Edition field for the constraint date.
        /// </summary>
        protected System.Windows.Forms.DateTimePicker constraintDateEditor;
        /// <summary>
        /// Edition field for the calendar.
        /// </summary>
        protected System.Windows.Forms.ComboBox calendarComboBox;
        /// <summary>
        /// Edition field for the constraint type.
        /// </summary>
        protected System.Windows.Forms.ComboBox constraintTypeComboBox;
        /// <summary>
        /// Label for "N/A".
        /// </summary>
        protected System.Windows.Forms.Label notApplicableLabel;
        /// <summary>
        /// Backing field for CanEditReservations, read only when the form loads.
        /// </summary>
        private bool _canEditReservations;
        // Notes tab
        /// <summary>
        /// Notes (info) page in this dialog.
        /// </summary>
        public TabPage notesTab;
        // Predecessors tab
        /// <summary>
        /// Predecessors page in this dialog.
        /// </summary>
        public TabPage predecessorsTab;
        // Resources tab
        /// <summary>
        /// Resources page in this dialog.
        /// </summary>
        public TabPage resourcesTab;
        /// <summary>
        /// Label for the "Duration" editor.
        /// </summary>
        protected System.Windows.Forms.Label durationLabel;
        /// <summary>
        /// The edition field for the "Duration" editor.
        /// </summary>
        protected TimeSpanUpDown durationTimeSpanUpDown;
        /// <summary>
        /// The edition field for the activity name.
        /// </summary>
        protected System.Windows.Forms.TextBox nameTextBox;
        /// <summary>
        /// The label for the activity name.
        /// </summary>
        protected System.Windows.Forms.Label nameLabel;
        /// <summary>
        /// Group of this dialog tabs.
        /// </summary>
        public TabControl tabControl;
        /// <summary>
        /// Stays null unless designer components are added to it. Dispose checks it for null.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Bar that emphasizes separation of information in the dialog box.
        /// </summary>
        protected System.Windows.Forms.GroupBox separator1;
        /// <summary>
        /// Bar that emphasizes separation of information in the dialog box.
        /// </summary>
        protected System.Windows.Forms.GroupBox separator2;
        /// <summary>
        /// Grid of all reservations to edit.
        /// </summary>
        protected DataGrid resourcesGrid;
        /// <summary>
        /// The style and columns of the reservations grid. The name column's combo is refilled by
        /// FillDialog and emptied when the dialog closes.
        /// </summary>
        DataGridTableStyle resourceGridTableStyle;
        DataGridComboBoxColumn nameColumn;
        ContextMenu resourceContextMenu;
        MenuItem removeResourceMenuItem;
        SafeDataGridColumn unitsColumn;
        /// <summary>
        /// Grid all constraints to edit.
        /// </summary>
        protected DataGrid predecessorsGrid;
        /// <summary>
        /// The style and columns of the predecessors grid. The type column lists the constraint
        /// types set up in the constructor.
        /// </summary>
        DataGridTableStyle predecessorGridTableStyle;
        DataGridComboBoxColumn predecessorNameColumn;
        DataGridComboBoxColumn predecessorTypeColumn;
        ContextMenu predecessorContextMenu;
        MenuItem removePredecessorMenuItem;

        /// <summary>
        /// Set by the control handlers and reset at the end of FillDialog. ValidateActivity writes
        /// back only the values whose flags are set.
        /// </summary>
        private bool _constraintTypeModified;
        private bool _constraintDateModified;
        private bool _startDateModified;
        private bool _endDateModified;
        private bool _durationModified;

        /// <summary>
        /// The lag column. FillDialog maps it to "Lag" only for scheduling activities.
        /// </summary>
        private DataGridLagColumn lagColumn;
        #endregion

        #region Edition context

        /// <summary>
        /// A minimal type-descriptor context whose only content is the instance it carries.
        /// FillDialog gives it the scheduling activity for the duration editor.
        /// </summary>
        internal class DurationFieldContext : ITypeDescriptorContext, IServiceProvider {
            private object _instance;

            public DurationFieldContext(object instance) {
                _instance = instance;
            }

            /// <summary>
            /// The change notifications do nothing, and OnComponentChanging returns false. The
            /// container, the property descriptor and every service request return null.
            /// </summary>
            public void OnComponentChanged() {
            }

            public IContainer Container {
                get { return null; }
            }

            public bool OnComponentChanging() {
                return false;
            }

            /// <summary>
            /// Returns the object given to the constructor, which here is the scheduling activity
            /// whose duration is being edited.
            /// </summary>
            public object Instance {
                get { return _instance;  }
            }

            public PropertyDescriptor PropertyDescriptor {
                get { return null; }
            }

            public object GetService(Type serviceType) {
                return null;
            }
        }
        #endregion
    }
}

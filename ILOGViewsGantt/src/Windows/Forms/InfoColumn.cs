using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using ILOG.Views.Gantt.Data;
using ILOG.Views.Internal.Collections;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{


	/// <summary>
	/// A column that shows when resources and activities have information text or when activities have constraints or are
	/// completed.
	/// </summary>
    public class InfoColumn : ILOG.Views.Windows.Forms.ImageTableColumn
    {
        /// <summary>
        /// Default icons are static and loaded once from embedded resources of this assembly; every
        /// InfoColumn shares the same Image instances, so they must never be disposed by a column.
        /// </summary>
        private static readonly Image DefaultColumnIcon = new Bitmap(typeof(InfoColumn), "Data.Images.info.gif");
        private static readonly Image DefaultInfoIcon = new Bitmap(typeof(InfoColumn), "Data.Images.note.gif");
        private static readonly Image DefaultViolatedConstraintIcon = new Bitmap(typeof(InfoColumn), "Data.Images.violated.gif");
        private static readonly Image DefaultNotAffectedIcon = new Bitmap(typeof(InfoColumn), "Data.Images.notaffected.gif");
        private static readonly Image DefaultConstraintIcon = new Bitmap(typeof(InfoColumn), "Data.Images.constraint.gif");
        private static readonly Image DefaultCompletedIcon = new Bitmap(typeof(InfoColumn), "Data.Images.completed.gif");
        private static readonly Image DefaultCalendarIcon = new Bitmap(typeof(InfoColumn), "Data.Images.calendar.gif");
        /// <summary>
        /// A null tooltip field means "use the localized resource string"; the matching Reset
        /// methods restore null and ShouldSerialize writes the field only when it is non-null.
        /// </summary>
        private string _resourceNotAffectedTooltip = null;
        private string _infoTooltip = null;
        private string _constraintViolatedTooltip = null;
        private string _activityNotAffectedTooltip = null;
        private string _activityCompletedTooltip = null;
        private string _activityCalendarTooltip = null;
        private string _activityConstraintTooltip = null;

        /// <summary>
        /// Each icon has three fields: the standalone image, an index into ImageList that overrides
        /// it when not -1, and a visibility flag. -1 is the only stored negative index.
        /// </summary>
        private Image _infoIcon = DefaultInfoIcon;
        private int _infoIconIndex = -1;
        private bool _showInfoIcon = true;


        private Image _violatedConstraintIcon = DefaultViolatedConstraintIcon;
        private int _violatedConstraintIconIndex = -1;
        private bool _showViolatedConstraintIcon = true;

        private Image _notAffectedIcon = DefaultNotAffectedIcon;
        private int _notAffectedIconIndex = -1;
        private bool _showNotAffectedIcon = true;

        private Image _constraintIcon = DefaultConstraintIcon;
        private int _constraintIconIndex = -1;
        private bool _showConstraintIcon = true;

        private Image _completedIcon = DefaultCompletedIcon;
        private int _completedIconIndex = -1;
        private bool _showCompletedIcon = true;

        private Image _calendarIcon = DefaultCalendarIcon;
        private int _calendarIconIndex = -1;
        private bool _showCalendarIcon = true;

        /// <summary>
        /// Creates a <code>InfoColumn</code>.
        /// </summary>
		public InfoColumn()
        {
            HeaderImage = DefaultColumnIcon;
            // Width leaves 8 pixels beyond the header icon; with a 16-pixel icon the column starts
            // 24 pixels wide.
            Width = DefaultColumnIcon.Width + 8;
            ShowToolTip = true;
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for info icons.
        /// </summary>

        [Category("Appearance")]
        [Description("The image displayed to indicate that an info has been set on an activity or resource.")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        public int InfoIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                // A stored index past the end of the list is clamped to the last image, e.g. index
                // 7 with 3 images reads back as 2. An empty list yields 0 rather than -1, so
                // callers must not assume the returned index is valid.
                return _infoIconIndex < ImageList.Images.Count ? _infoIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                // Any negative value collapses to -1 so that ShouldSerialize and the icon getter
                // only ever need to test for -1.
                if (value < 0)
                {
                    value = -1;
                }
                // Repaint only on a real change, and not while the table is initializing, so
                // designer-generated code does not trigger a repaint per property.
                if (_infoIconIndex != value)
                {
                    _infoIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeInfoIconIndex()
        {
            return _infoIconIndex != -1;
        }

        private void ResetInfoIconIndex()
        {
            InfoIconIndex = -1;
        }

        /// <summary>
        /// The image shown  to indicate that an info is set on an activity or resource.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="InfoIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        /// 
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image InfoIcon
        {
            get
            {
                // The clamped InfoIconIndex is used for the lookup, so an index beyond the list
                // length reads the last image, and an empty list falls back to the standalone icon.
                if (ImageList != null && _infoIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[InfoIconIndex];
                }
                return _infoIcon;
            }

            set
            {
                // Null restores the built-in image, so the icon getters never return null while no
                // ImageList index is in use.
                _infoIcon = value ?? DefaultInfoIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the info icons should be shown in the table cells.
        /// </summary>
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description("Indicates if an image showing that a resource or a reservation has information should be displayed.")]
        public bool ShowInfoIcon
        {
            get
            {
                return _showInfoIcon;
            }
            set
            {
                _showInfoIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for activity completed icons.
        /// </summary>
        [Description("The image displayed to indicate that an activity is completed")]
        [Category("Appearance")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        public int CompletedIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                return _completedIconIndex < ImageList.Images.Count ? _completedIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                if (value < 0)
                {
                    value = -1;
                }
                if (_completedIconIndex != value)
                {
                    _completedIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeCompletedIconIndex()
        {
            return _completedIconIndex != -1;
        }

        private void ResetCompletedIconIndex()
        {
            CompletedIconIndex = -1;
        }

        /// <summary>
        /// Gets or sets the image shown to indicate that an activity is completed.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="CompletedIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image CompletedIcon
        {
            get
            {
                // Same lookup as InfoIcon, using the clamped CompletedIconIndex.
                if (ImageList != null && _completedIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[CompletedIconIndex];
                }
                return _completedIcon;
            }

            set
            {
                _completedIcon = value ?? DefaultCompletedIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Indicates if the completed icon should be displayed on completed activity.
        /// </summary>
        [Description("Indicates if an image showing that an activity is completed should be displayed.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowCompletedIcon
        {
            get
            {
                return _showCompletedIcon;
            }

            set
            {
                _showCompletedIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for activity calendar icons.
        /// </summary>
        [Category("Appearance")]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        [Description("The image displayed to indicate that an activity has a calendar")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        public int ActivityCalendarIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                return _calendarIconIndex < ImageList.Images.Count ? _calendarIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                if (value < 0)
                {
                    value = -1;
                }
                if (_calendarIconIndex != value)
                {
                    _calendarIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeActivityCalendarIconIndex()
        {
            return _calendarIconIndex != -1;
        }

        private void ResetActivityCalendarIconIndex()
        {
            ActivityCalendarIconIndex = -1;
        }

        /// <summary>
        /// Gets or sets the image shown to indicate that an activity has a calendar.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="ActivityCalendarIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image ActivityCalendarIcon
        {
            get
            {
                // Same lookup as InfoIcon, using the clamped ActivityCalendarIconIndex.
                if (ImageList != null && _calendarIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[ActivityCalendarIconIndex];
                }
                return _calendarIcon;
            }

            set
            {
                _calendarIcon = value ?? DefaultCalendarIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Indicates if the calendar icon should be displayed on activities that have a calendar.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Indicates if an image showing that an activity has a calendar should be displayed.")]
        public bool ShowActivityCalendarIcon
        {
            get
            {
                return _showCalendarIcon;
            }

            set
            {
                _showCalendarIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for activity constraint icons.
        /// </summary>
        [Category("Appearance")]
        [Description("The image displayed to indicate that an activity has a constraint")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        public int ActivityConstraintIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                return _constraintIconIndex < ImageList.Images.Count ? _constraintIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                if (value < 0)
                {
                    value = -1;
                }
                if (_constraintIconIndex != value)
                {
                    _constraintIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeActivityConstraintIconIndex()
        {
            return _constraintIconIndex != -1;
        }

        private void ResetActivityConstraintIconIndex()
        {
            ActivityConstraintIconIndex = -1;
        }

        /// <summary>
        /// Gets or sets the image shown to indicate that an activity has a constraint.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="ActivityConstraintIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image ActivityConstraintIcon
        {
            get
            {
                // Same lookup as InfoIcon, using the clamped ActivityConstraintIconIndex.
                if (ImageList != null && _constraintIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[ActivityConstraintIconIndex];
                }
                return _constraintIcon;
            }

            set
            {
                _constraintIcon = value ?? DefaultConstraintIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Indicates if the constraint icon should be displayed on constrained activities.
        /// </summary>
        [Description("Indicates if an image showing that an activity has a constraint should be displayed.")]
        [Category("Appearance")]
        [DefaultValue(true)]

        public bool ShowActivityConstraintIcon
        {
            get
            {
                return _showConstraintIcon;
            }

            set
            {
                _showConstraintIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for violated constraint icons.
        /// </summary>
        [Category("Appearance")]
        [Description("The image displayed to indicate that a constraint is being violated on an activity.")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        public int ViolatedConstraintIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                return _violatedConstraintIconIndex < ImageList.Images.Count ? _violatedConstraintIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                if (value < 0)
                {
                    value = -1;
                }
                if (_violatedConstraintIconIndex != value)
                {
                    _violatedConstraintIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeViolatedConstraintIconIndex()
        {
            return _violatedConstraintIconIndex != -1;
        }

        private void ResetViolatedConstraintIconIndex()
        {
            ViolatedConstraintIconIndex = -1;
        }

        /// <summary>
        /// Gets or sets the image shown to indicate that a constraint is being violated on an activity.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="ViolatedConstraintIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image ViolatedConstraintIcon
        {
            get
            {
                // Same lookup as InfoIcon, using the clamped ViolatedConstraintIconIndex.
                if (ImageList != null && _violatedConstraintIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[ViolatedConstraintIconIndex];
                }
                return _violatedConstraintIcon;
            }

            set
            {
                _violatedConstraintIcon = value ?? DefaultViolatedConstraintIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Indicates if the violated constraint icons should be shown in the table cells.
        /// </summary>
        [Description("Indicates if an image showing violated constraints should be displayed.")]
        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowViolatedConstraintIcon
        {
            get
            {
                return _showViolatedConstraintIcon;
            }

            set
            {
                _showViolatedConstraintIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index in the associated image list for the image for not affected icons.
        /// </summary>

        [Category("Appearance")]
        [TypeConverter(typeof(System.Windows.Forms.ImageIndexConverter))]
        [Description("The image displayed to indicate that a resource has no reservation.")]
        [Editor("ILOG.Views.Windows.Forms.Design.ImageIndexEditor", typeof(UITypeEditor))]
        public int NotAffectedIconIndex
        {
            get
            {
                if (ImageList == null)
                {
                    return -1;
                }
                return _notAffectedIconIndex < ImageList.Images.Count ? _notAffectedIconIndex : System.Math.Max(0, ImageList.Images.Count - 1);
            }

            set
            {
                if (value < 0)
                {
                    value = -1;
                }
                if (_notAffectedIconIndex != value)
                {
                    _notAffectedIconIndex = value;
                    if (Table != null && !Table.IsInitializing())
                    {
                        Table.InvalidateColumn(this);
                    }
                }
            }
        }

        private bool ShouldSerializeNotAffectedIconIndex()
        {
            return _notAffectedIconIndex != -1;
        }

        private void ResetNotAffectedIconIndex()
        {
            NotAffectedIconIndex = -1;
        }

        /// <summary>
        /// Gets or sets the image shown to indicate that a resource is not affected to any task.
        /// </summary>
        /// <remarks>
        /// This icon is taken from the <see cref="ImageTableColumn.ImageList"/> if the
        /// <see cref="NotAffectedIconIndex"/> is not less than 0. Otherwise, the icon returned
        /// by this property is shown.
        /// </remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Image NotAffectedIcon
        {
            get
            {
                // Same lookup as InfoIcon, using the clamped NotAffectedIconIndex.
                if (ImageList != null && _notAffectedIconIndex != -1 && ImageList.Images.Count > 0)
                {
                    return ImageList.Images[NotAffectedIconIndex];
                }
                return _notAffectedIcon;
            }

            set
            {
                _notAffectedIcon = value ?? DefaultNotAffectedIcon;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }

        /// <summary>
        /// Indicates if the not affected icon should be displayed on an activity or resource.
        /// </summary>
        /// <remarks>
        /// A resource has no affected activity.
        /// </remarks>
        [DefaultValue(true)]
        [Description("Indicates if an image showing that a resource is not affected to any task should be displayed.")]
        [Category("Appearance")]

        public bool ShowNotAffectedIcon
        {
            get
            {
                return _showNotAffectedIcon;
            }
            set
            {
                _showNotAffectedIcon = value;
                if (Table != null && !Table.IsInitializing())
                {
                    Table.InvalidateColumn(this);
                }
            }
        }


        /// <summary>
        /// Gets the images shown by the info column when the specified value is an activity.
        /// </summary>
        /// <param name="activity">The activity bound to the "Activity" column.</param>
        /// <returns>The array of images that will be displayed in the info column.</returns>
        protected virtual Image[] GetActivityImages(IActivity activity)
        {
            // The order in which images are added is the order they are drawn in the cell:
            // constraint, calendar, completed, violated, not affected, info.
            ArrayList list = new ArrayList();
            if (activity is SchedulingActivity)
            {
                SchedulingActivity sAct = activity as SchedulingActivity;
                // AsLateAsPossible and None both count as "no constraint" and show no icon.
                if (ShowActivityConstraintIcon && sAct.Constraint != ActivityConstraintType.AsLateAsPossible && sAct.Constraint != ActivityConstraintType.None)
                {
                    list.Add(ActivityConstraintIcon);
                }
                if (ShowActivityCalendarIcon && sAct.Calendar != null)
                {
                    list.Add(ActivityCalendarIcon);
                }
            }
            // WorkComplete of 1.0 or more counts as completed; values just below 1.0 do not.
            if (ShowCompletedIcon && activity.WorkComplete >= 1.0f)
            {
                list.Add(CompletedIcon);
            }
            if (ShowViolatedConstraintIcon && GanttModelUtil.GetViolatedConstraints(activity).Length > 0)
            {
                list.Add(ViolatedConstraintIcon);
            }
            // Only leaf activities with a non-zero duration and no reservations get the
            // not-affected icon; zero-duration activities and activities with children are
            // skipped.
            if (ShowNotAffectedIcon && activity.Duration != TimeSpan.Zero && activity.ChildActivities.Count == 0 && activity.Reservations.Count == 0)
            {
                list.Add(NotAffectedIcon);
            }
            if (ShowInfoIcon)
            {
                String text = activity.Info;
                // A null or empty Info shows no icon, which keeps the tooltip code from being
                // reached with a null Info through this path.
                if (!string.IsNullOrEmpty(text))
                {
                    list.Add(InfoIcon);
                }
            }
            return (Image[])list.ToArray(typeof(Image));
        }

        /// <summary>
        /// Gets the images shown by the info column when the specified value is a resource.
        /// </summary>
        /// <param name="resource">The resource bound to the "Resource" column.</param>
        /// <returns>The array of images that will be displayed in the info column.</returns>
        protected virtual Image[] GetResourceImages(IResource resource)
        {
            ArrayList list = new ArrayList();
            if (ShowNotAffectedIcon && resource.Reservations.Count == 0)
            {
                list.Add(NotAffectedIcon);
            }
            if (ShowInfoIcon)
            {
                String text = resource.Info;
                if (!string.IsNullOrEmpty(text))
                {
                    list.Add(InfoIcon);
                }
            }
            return (Image[])list.ToArray(typeof(Image));
        }

        protected override Image[] GetImages(int rowIndex)
        {
            // Rows that are neither activities nor resources return null, meaning no images for
            // that cell.
            object value = Table.GetValueAt(rowIndex);

            if (value is IActivity)
            {
                return GetActivityImages(value as IActivity);
            }
            else if (value is IResource)
            {
                return GetResourceImages(value as IResource);
            }
            return null;
        }


        /// <summary>
        /// A change to an activity can alter the violated-constraint state of the activities it is
        /// linked to, so their cells in this column are repainted as well.
        /// </summary>
        protected internal override void RowsChanged(object[] nodes, int[] indexes, string property)
        {
            // For up to 10 changed nodes the linked cells are invalidated one by one; for more, or
            // when nodes is null, the whole column is repainted instead, which is cheaper than
            // walking many constraint lists.
            if (nodes != null && nodes.Length <= 10)
            {

                foreach (object obj in nodes)
                {
                    if (obj is IActivity)
                    {
                        IActivity activity = (IActivity)obj;
                        // The set removes duplicates when the same neighbour is reached through
                        // several constraints, so each cell is invalidated only once.
                        HashSet others = new HashSet();
                        // Update dependencies constraints icons (violation)
                        foreach (IConstraint c in activity.FromConstraints)
                        {
                            others.Add(c.ToActivity);
                        }
                        foreach (IConstraint c in activity.ToConstraints)
                        {
                            others.Add(c.FromActivity);
                        }
                        if (others.Count > 0)
                        {
                            int index = Table.Columns.IndexOf(this);
                            foreach (IActivity a in others)
                            {
                                int r = Table.IndexOfRow(a);
                                // A linked activity may not be shown in the table, for example
                                // when collapsed or filtered out, and IndexOfRow then gives -1.
                                if (r != -1)
                                {
                                    Table.InvalidateCell(r, index);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Table.InvalidateColumn(this);
            }

        }

        protected internal override bool ShouldInvalidateColumn(string property)
        {
            // Every property change repaints this column because any property may alter which
            // icons are shown.
            return true;
        }

        /// <summary>
        /// Returns true if there is a tooltip to show for the cell at the specified 
        /// location.
        /// </summary>
        /// <param name="rowIndex">the index of the row containing the cell</param>
        /// <param name="p">the location inside the cell</param>
		public override bool ShouldShowToolTip(int rowIndex, Point p)
        {
            // Always true; whether text actually appears is decided by GetToolTipValue, which
            // returns an empty string when the point is not over an icon.
            return true;
		}
		
		/// <summary>
		/// Gets the tooltip for the specified value and icon.
		/// </summary>
		/// <param name="value">The value associated the column cell.</param>
		/// <param name="image">The icon displayed in the cell for which we request the tooltip.</param>
		/// <returns>The tooltip text to be displayed.</returns>
        protected virtual String GetToolTipValue(object value, Image image)
        {
            if (value is IActivity)
            {
                return GetActivityToolTip(value as IActivity, image);
            }
            else if (value is IResource)
            {
                return GetResourceToolTip(value as IResource, image);
            }
            return string.Empty;
        }

        private String GetActivityToolTip(IActivity activity, Image image)
        {
            // Images are matched by reference against the current icon properties. If two kinds
            // share the same Image, for example the same ImageList index, the first matching
            // branch wins, so Info is checked first.
            if (image == InfoIcon)
            {
                String key = activity.Info;
                // Notes longer than 70 characters are cut to 70 and followed by "...", so a
                // 100-character note shows 73 characters after the prefix.
                if (key.Length > 70)
                {
                    key = key.Substring(0, 70);
                    key = key + "...";
                }
                return NoteToolTip + key;
            }
            else if (image == ViolatedConstraintIcon)
            {
                return ConstraintViolatedToolTip;
            }
            else if (image == NotAffectedIcon)
            {
                return ActivityNotAffectedToolTip;
            }
            else if (image == ActivityConstraintIcon)
            {
                // The cast to SchedulingActivity holds because the constraint icon is only added
                // for SchedulingActivity instances in GetActivityImages. The format string
                // receives the display name as {0} and the short date as {1}.
                return string.Format(ActivityConstraintToolTip, SchedulingActivity.GetActivityConstraintTypeDisplayName(((SchedulingActivity)activity).Constraint), ((SchedulingActivity)activity).ConstraintDate.ToShortDateString());
            }
            else if (image == ActivityCalendarIcon)
            {
                // Same reasoning as the constraint branch: the calendar icon is only added when
                // Calendar is non-null on a SchedulingActivity. The calendar name is passed as
                // {0}.
                return string.Format(ActivityCalendarToolTip, ((SchedulingActivity)activity).Calendar.CalendarName);
            }
            else if (image == CompletedIcon)
            {
                // The completed tooltip receives the activity end date as {0}.
                return string.Format(CompletedToolTip, activity.EndTime.ToShortDateString());
            }

            return string.Empty;
        }

        /// <summary>
		/// Gets or sets the string used for the not affected tool tip for resources.
		/// </summary>
		/// <remarks>
		/// This tooltip is shown when a resource has no reservation.
		/// </remarks>
		[Localizable(true)]
		[Description("The tooltip used when a resource is not affected to any activity.")]
		[Category("Behavior")]
		[Browsable(true)]
		public string ResourceNotAffectedToolTip
		{
			get
			{
				if (_resourceNotAffectedTooltip == null)
				{
					// With no custom text set, the string comes from the Gantt resources so that
					// it follows the UI culture.
					return GanttResourceManager.GetString(GanttResourceManager.ResourceNotAffectedIconToolTip);
				}
				return _resourceNotAffectedTooltip;
			}
			set
			{
				_resourceNotAffectedTooltip = value;
			}
		}

		private void ResetResourceNotAffectedToolTip()
		{
			_resourceNotAffectedTooltip = null;
		}

		private bool ShouldSerializeResourceNotAffectedToolTip()
		{
			return _resourceNotAffectedTooltip != null;
		}

		/// <summary>
		/// Gets or sets the string used for the note indicator tool tip.
		/// </summary>
		[Description("The tooltip used to display a note on activity or resource")]
		[Localizable(true)]
		[Category("Behavior")]
		[Browsable(true)]
		public string NoteToolTip
		{
			get
			{
				if (_infoTooltip == null)
				{
					return GanttResourceManager.GetString(GanttResourceManager.ResourceInfoIconToolTip);
				}
				return _infoTooltip;
			}
			set
			{
				_infoTooltip = value;
			}
		}

		private void ResetNoteToolTip()
		{
			_infoTooltip = null;
		}

		private bool ShouldSerializeNoteToolTip()
		{
			return _infoTooltip != null;
		}

        /// <summary>
        /// Gets or sets the string used for the violated constraint tool tip for activities.
        /// </summary>
        /// <remarks>
        /// This tooltip is shown when a constraint is not respected on an activity.
        /// </remarks>
        [Description("The tooltip used when a constraint is violated on an activity")]
        [Browsable(true)]
        [Localizable(true)]
        [Category("Behavior")]
        public string ConstraintViolatedToolTip
        {
            get
            {
                if (_constraintViolatedTooltip == null)
                {
                    return GanttResourceManager.GetString(GanttResourceManager.ActivityViolatedConstraintIconToolTip);
                }
                return _constraintViolatedTooltip;
            }
            set
            {
                _constraintViolatedTooltip = value;
            }
        }
        private void ResetConstraintViolatedToolTip()
        {
            _constraintViolatedTooltip = null;
        }
        private bool ShouldSerializeConstraintViolatedToolTip()
        {
            return _constraintViolatedTooltip != null;
        }

		/// <summary>
		/// Gets or sets the string used for the not affected tool tip for activities.
		/// </summary>
		/// <remarks>
		/// This tooltip is shown when there is no resource affected to an activity.
		/// </remarks>
		[Description("The tooltip used when no resource is affected to an activity")]
		[Browsable(true)]
		[Localizable(true)]
		[Category("Behavior")]
		public string ActivityNotAffectedToolTip
		{
			get
			{
				if (_activityNotAffectedTooltip == null)
				{
					return GanttResourceManager.GetString(GanttResourceManager.ActivityNotAffectedIconToolTip);
				}
				return _activityNotAffectedTooltip;
			}
			set
			{
				_activityNotAffectedTooltip = value;
			}
		}

		private void ResetActivityNotAffectedToolTip()
		{
			_activityNotAffectedTooltip = null;
		}

		private bool ShouldSerializeActivityNotAffectedToolTip()
		{
			return _activityNotAffectedTooltip != null;
		}

		/// <summary>
		/// Gets or sets the string used for the completed icon tool tip for activities.
		/// </summary>
		[Category("Behavior")]
		[Description("The tooltip used when an activity is completed")]
		[Browsable(true)]
		[Localizable(true)]
		public string CompletedToolTip
		{
			get
			{
				if (_activityCompletedTooltip == null)
				{
					return GanttResourceManager.GetString(GanttResourceManager.ActivityCompletedToolTip);
				}
				return _activityCompletedTooltip;
			}
			set
			{
				_activityCompletedTooltip = value;
			}
		}

		private void ResetCompletedToolTip()
		{
			_activityCompletedTooltip = null;
		}

		private bool ShouldSerializeCompletedToolTip()
		{
			return _activityCompletedTooltip != null;
		}

		/// <summary>
		/// Gets or sets the string used for the activity calendar tool tip for activities.
		/// </summary>
		[Localizable(true)]
		[Category("Behavior")]
		[Browsable(true)]
		[Description("The tooltip used when an activity has a calendar")]
		public string ActivityCalendarToolTip
		{
			get
			{
				if (_activityCalendarTooltip == null)
				{
					return GanttResourceManager.GetString(GanttResourceManager.ActivityCalendarToolTip);
				}
				return _activityCalendarTooltip;
			}
			set
			{
				_activityCalendarTooltip = value;
			}
		}

		private void ResetActivityCalendarToolTip()
		{
			_activityCalendarTooltip = null;
		}

		private bool ShouldSerializeActivityCalendarToolTip()
		{
			return _activityCalendarTooltip != null;
		}

		/// <summary>
		/// Gets or sets the string used for the Activity constraint tool tip for activities.
		/// </summary>
		[Browsable(true)]
		[Description("The tooltip used when an activity has a constraint")]
		[Localizable(true)]
		[Category("Behavior")]
		public string ActivityConstraintToolTip
		{
			get
			{
				if (_activityConstraintTooltip == null)
				{
					return GanttResourceManager.GetString(GanttResourceManager.ActivityConstraintToolTip);
				}
				return _activityConstraintTooltip;
			}
			set
			{
				_activityConstraintTooltip = value;
			}
		}

		private void ResetActivityConstraintToolTip()
		{
			_activityConstraintTooltip = null;
		}

		private bool ShouldSerializeActivityConstraintToolTip()
		{
			return _activityConstraintTooltip != null;
		}

		private String GetResourceToolTip(IResource resource, Image image)
		{
            if (image == InfoIcon)
            {
                String key = resource.Info;
                // Same 70-character truncation as for activity notes.
                if (key.Length > 70)
                {
                    key = key.Substring(0, 70);
                    key = key + "...";
                }
                return NoteToolTip + key;
            }
			// Resources only ever get the info and not-affected icons, so any other image produces
			// an empty tooltip.
			if (image == NotAffectedIcon)
			{
				return ResourceNotAffectedToolTip;
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the tooltip that should be displayed for the specified cell indicated by
		/// <see cref="ShouldShowToolTip"/>.
		/// </summary>
		/// <param name="rowIndex">The index of the row containing the cell.</param>
		/// <param name="p">The location inside the cell.</param>
		/// <returns>The text or <code>null</code> if the tooltip should not be shown.</returns>
		public override string GetToolTipValue(int rowIndex, Point p)
		{
			// PointToImage maps the mouse position to the icon under it; null means the point is
			// between or outside the icons, and no tooltip text is returned.
			Image image = PointToImage(rowIndex, p);
			if (image != null)
			{
				object value = Table.GetValueAt(rowIndex);
				return GetToolTipValue(value, image);
			}
			return string.Empty;
		}


    }
}

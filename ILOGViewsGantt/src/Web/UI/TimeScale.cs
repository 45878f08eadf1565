using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using ILOG.Views.Web.UI;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Windows.Forms;
using WF = ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI
{

	/// <summary>
	/// A Web control that displays a time scale with several rows.
	/// </summary>
	/// <remarks>
	/// By default, the time scale has two rows and displays some predefined formats.
	/// You can modify the properties of the predefined rows or change completely the
	/// rows.
	/// <para/>
	/// To change the formatting of Date values, use the FormatInfo property.
	/// </remarks>
	[ToolboxData("<{0}:TimeScale runat=server></{0}:TimeScale>"),
	Description("Displays a time scale with several rows."),
	DefaultProperty("RowPolicy"),
	Designer("ILOG.Views.Gantt.Web.UI.Design.TimeScaleDesigner")]
	[LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
	public class TimeScale : TimeControl
	{
		/// <summary>
		/// Creates a time scale.
		/// </summary>
		public TimeScale()
			: base(new WF.TimeScale(false))
		{
			// The inner control draws with GDI+ text rendering so the page image matches the
			// desktop chart.
			InnerControl.UseCompatibleTextRendering = true;
			// The inner control's events are forwarded so that handlers see this Web control as
			// the sender, not the wrapped desktop control.
			InnerControl.RowsChanged += new System.EventHandler(RowsHasChanged);
			InnerControl.AdjustRows += new System.EventHandler(RowsAdjusted);
		}

		/// <summary>
		/// This control need not be disposed explicitly, but calling Dispose explicitly enables to
		/// dispose inner objects early.
		/// </summary>
		public override void Dispose()
		{
			// Handlers are detached before the base disposes the inner control; removing a new
			// delegate works because delegate equality compares target and method.
			InnerControl.RowsChanged -= new System.EventHandler(RowsHasChanged);
			InnerControl.AdjustRows -= new System.EventHandler(RowsAdjusted);
			base.Dispose();
		}

		internal new WF.TimeScale InnerControl
		{
			get
			{
				return (WF.TimeScale)base.InnerControl;
			}
		}

		void RowsHasChanged(object sender, System.EventArgs e)
		{
			// At design time each row can be sited in the designer container as well as held in
			// Rows; removing it from the container keeps it from being written out twice.
			if (this.Site != null && this.Site.DesignMode)
			{
				// avoid dual serialization
				foreach (TimeScaleRow row in this.Rows)
				{
					if (row.Site != null)
						row.Site.Container.Remove(row);
				}
			}

			// The handler is copied by the event field read, so a null check is enough; with no
			// subscribers nothing is raised.
			if (rowS != null)
				rowS(this, e);
		}

		void RowsAdjusted(object sender, System.EventArgs e)
		{
			if (rowsAdjustedS != null)
				rowsAdjustedS(this, e);
		}

		#region EVENTS

		/// <summary>
		/// Backing field for RowsChanged; the accessors are synchronized so add and remove from
		/// several threads do not lose handlers.
		/// </summary>
		event System.EventHandler rowS;

		/// <summary>
		/// Occurs when the rows of the time scale have changed.
		/// </summary>
		[
		Category("Property Changed"),
		Description("Occurs when the rows of the time scale have changed.")
		]
		public event EventHandler RowsChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				rowS += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				rowS -= value;
			}
		}

		/// <summary>
		/// Occurs when the rows of the time scale must be recomputed.
		/// </summary>
		[
		Category("Behavior"),
		Description("Occurs when the rows of the time scale must be recomputed.")
		]
		public event EventHandler AdjustRows
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				rowsAdjustedS += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				rowsAdjustedS -= value;
			}
		}
		event System.EventHandler rowsAdjustedS;

		#endregion

		/// <summary>
		/// Gets / Sets whether the rows are automatically saved and restored across clicks
		/// </summary>
		/// <value>
		/// When this option is enabled, the list of rows is saved for the next time the page
		/// is opened.
		/// </value>
		[
		Category("Behavior"),
		DefaultValue(true),
		Description("Whether the control automatically saves its rows for use in round-trips.")
		]
		public bool EnableRowViewState
		{
			get
			{
				return _enableTimeScaleRowViewState;
			}
			set
			{
				_enableTimeScaleRowViewState = value;
			}
		}
		/// <summary>
		/// Rows are kept in view state by default; turning this off makes FilterViewStateProperties
		/// drop the "Rows" entry.
		/// </summary>
		private bool _enableTimeScaleRowViewState = true;

		/// <summary>
		/// Gets/Sets whether the control adjusts its height automatically according to
		/// the font of the rows.
		/// </summary>
		[
		Category("Behavior"),
		DefaultValue(true),
		Description("Indicates whether the control automatically adjusts its height to the font height."),
		ViewStateProperty
		]
		public bool AutoSize
		{
			get
			{
				return InnerControl.AutoSize;
			}
			set
			{
				InnerControl.AutoSize = value;
			}
		}

		/// <summary>
		/// Gets/Sets the flat style of the separators.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(FlatStyle.Flat),
		Description("The drawing mode for separators."),
		ViewStateProperty
		]
		public FlatStyle FlatStyle
		{
			get
			{
				return (FlatStyle)InnerControl.FlatStyle;
			}
			set
			{
				InnerControl.FlatStyle = (System.Windows.Forms.FlatStyle)value;
			}
		}

		/// <summary>
		/// Gets/Sets whether the ticks should be drawn.
		/// </summary>
		/// <value>
		/// By default, the ticks are drawn.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(true),
		Description("Indicates whether the separators should be drawn."),
		ViewStateProperty
		]
		public bool PaintTicks
		{
			get
			{
				return InnerControl.PaintTicks;
			}
			set
			{
				InnerControl.PaintTicks = value;
			}
		}

		/// <summary>
		/// Gets/Sets the color of ticks.
		/// </summary>
		[
		Category("Colors"),
		AmbientValue(typeof(Color), ""),
		Description("The color of the ticks."),
		ViewStateProperty
		]
		public Color TickColor
		{
			get
			{
				return InnerControl.TickColor;
			}
			set
			{
				InnerControl.TickColor = value;
			}
		}
		/// <summary>
		/// Serialization of TickColor defers to the inner control's own descriptor, so the value is
		/// persisted only when the inner control considers it non-default.
		/// </summary>
		private bool ShouldSerializeTickColor()
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(InnerControl)["TickColor"];
			return descriptor.ShouldSerializeValue(InnerControl);
		}

		/// <summary>
		/// Gets/Sets how the rows are handled.
		/// </summary>
		/// <value>
		/// By default, the control uses 2 automatically computed rows.
		/// </value>
		/// <remarks>
		/// <seealso cref="TimeScaleRowPolicy.TwoRows"/>,
		/// <seealso cref="TimeScaleRowPolicy.OneRow"/> and
		/// <seealso cref="TimeScaleRowPolicy.Manual"/>
		/// </remarks>
		[
		Category("Appearance"),
		DefaultValue(TimeScaleRowPolicy.TwoRows),
		Description("The policy used to handle the time scale rows."),
		ViewStateProperty,
		RefreshProperties(RefreshProperties.All)
		]
		public TimeScaleRowPolicy RowPolicy
		{
			get
			{
				return InnerControl.RowPolicy;
			}
			set
			{
				InnerControl.RowPolicy = value;
			}
		}

		/// <summary>
		/// Gets the collection of rows in the control.
		/// </summary>
		/// <remarks>
		/// Use this collection to add, remove or change rows. The rows of the collection
		/// are serialized only when the row policy is Manual.
		/// </remarks>
		[
		Category("Appearance"),
		ReadOnly(true),
		Description("The collection of rows of the time scale."),
		Editor(typeof(TimeScaleRowCollectionEditor), typeof(UITypeEditor)),
		MergableProperty(false),
		PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))
		]
		public TimeScaleRowCollection Rows
		{
			get
			{
				return InnerControl.Rows;
			}
		}

		internal bool ShouldSerializeRows()
		{
			// With TwoRows or OneRow the rows are computed by the inner control, so only a Manual
			// collection is worth persisting.
			return (RowPolicy == TimeScaleRowPolicy.Manual);
		}

		/// <summary>
		/// Gets/Sets the date format information, in order to modify the format of the 
		/// date, time and number values in the time scale, 
		/// use the <see cref="System.Globalization.DateTimeFormatInfo"/> and
		/// <see cref="System.Globalization.NumberFormatInfo"/> classes.
		/// </summary>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public IFormatProvider FormatInfo
		{
			get
			{
				return InnerControl.FormatInfo;
			}
			set
			{
				InnerControl.FormatInfo = value;
			}
		}

		/// <summary>
		/// View State properties control
		/// </summary>
		/// <param name="properties">State properties.</param>
		protected override void FilterViewStateProperties(IDictionary properties)
		{
			base.FilterViewStateProperties(properties);
			// The base builds the property list first; "Rows" must match the Rows property name
			// for this removal to take effect.
			if (!EnableRowViewState)
				properties.Remove("Rows");
		}

		/// <summary>
		/// Event on Added sub object
		/// </summary>
		/// <param name="obj">Object.</param>
		protected override void AddParsedSubObject(object obj)
		{
			// Row tags parsed from the page markup become rows of the collection; any other child
			// goes through the default Web control parsing.
			if (obj is ILOG.Views.Gantt.Windows.Forms.TimeScaleRow)
			{
				Rows.Add(obj as ILOG.Views.Gantt.Windows.Forms.TimeScaleRow);
			}
			else
			{
				base.AddParsedSubObject(obj);
			}
		}

		/// <summary>
		/// Gets whether the control is interactive
		/// </summary>
		protected override bool IsInteractive
		{
			get
			{
				// A disabled control ignores clicks on its rendered image.
				return this.Enabled;
			}
		}

		/// <summary>
		/// Event on Click 
		/// </summary>
		/// <param name="e">Event argument.</param>
		protected override void OnClick(ImageClickEventArgs e)
		{
			// Image click coordinates are relative to the rendered image, which is assumed to
			// match the inner control's client coordinates.
			Point clickPoint = new Point(e.X, e.Y);
			InnerControl.OnImageClick(clickPoint);
			// The inner control handles the click first so that handlers of the base Click event
			// see the updated state.
			base.OnClick (e);
		}
	}
}

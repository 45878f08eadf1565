using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// The tooltip shown while a bar is moved or resized, or an activity created: the start, the
	/// end and the duration being set. One tooltip is kept for each control.
	/// </summary>
	internal sealed class EditingToolTip
	{
		private static Hashtable _toolTips = new Hashtable();
		private static Hashtable _points = new Hashtable();

		private EditingToolTip() {}

		/// <summary>Shows the tooltip of an edit of an object's bar, at a point of the control.</summary>
		public static void ShowToolTip(Control control, object obj, Point point, ActivityBarStyle style,
			ActivityBarStyle.EditAction action, DateTimeInterval interval)
		{
			ShowToolTip(control, point, GetText(action, interval, true, false));
		}

		/// <summary>Shows the tooltip of an edit of an activity, at a point of the control.</summary>
		public static void ShowToolTip(Control control, object obj, Point point,
			ActivityBarStyle.EditAction action, DateTimeInterval interval)
		{
			ShowToolTip(control, point, GetText(action, interval, true, false));
		}

		/// <summary>
		/// Shows the tooltip of the creation of an activity; valid tells whether the interval can
		/// be created.
		/// </summary>
		public static void ShowToolTip(Control control, object obj, Point point,
			ActivityBarStyle.EditAction action, DateTimeInterval interval, bool valid)
		{
			ShowToolTip(control, point, GetText(action, interval, valid, true));
		}

		/// <summary>Shows the new interval of the edit in progress.</summary>
		public static void Update(Control control, ActivityBarStyle.EditAction action, DateTimeInterval interval)
		{
			Update(control, GetText(action, interval, true, false));
		}

		/// <summary>Shows the new interval of the creation in progress.</summary>
		public static void Update(Control control, ActivityBarStyle.EditAction action, DateTimeInterval interval, bool valid)
		{
			Update(control, GetText(action, interval, valid, true));
		}

		/// <summary>Hides the tooltip of the control.</summary>
		public static void HideToolTip(Control control)
		{
			ToolTip tip = (ToolTip)_toolTips[control];
			if (tip != null)
			{
				_toolTips.Remove(control);
				_points.Remove(control);
				tip.Hide(control);
				tip.Dispose();
			}
		}

		private static void ShowToolTip(Control control, Point point, string text)
		{
			HideToolTip(control);
			ToolTip tip = new ToolTip();
			tip.ShowAlways = true;
			_toolTips[control] = tip;
			// The tooltip is shown above the point, so it does not hide the edited bar.
			Point p = new Point(point.X, Math.Max(0, point.Y - 2 * control.Font.Height - 8));
			_points[control] = p;
			tip.Show(text, control, p);
		}

		private static void Update(Control control, string text)
		{
			ToolTip tip = (ToolTip)_toolTips[control];
			if (tip != null)
				tip.Show(text, control, (Point)_points[control]);
		}

		private static string Format(DateTime time)
		{
			string format = GanttResourceManager.GetString(GanttResourceManager.EditingToolTipDateFormat);
			return time.ToString(format != null ? format : "g");
		}

		private static string GetText(ActivityBarStyle.EditAction action, DateTimeInterval interval, bool valid, bool creation)
		{
			StringBuilder text = new StringBuilder();
			if (creation)
				text.Append(GanttResourceManager.GetString(GanttResourceManager.EditingToolTipCreateTask)).Append('\n');
			bool start = action != ActivityBarStyle.EditAction.ToProperty;
			bool end = action != ActivityBarStyle.EditAction.FromProperty && action != ActivityBarStyle.EditAction.FromEditHandle;
			if (start)
				text.Append(GanttResourceManager.GetString(GanttResourceManager.StartTime)).Append(" : ").Append(Format(interval.Start)).Append('\n');
			if (end)
				text.Append(GanttResourceManager.GetString(GanttResourceManager.EndTime)).Append(" : ").Append(Format(interval.End)).Append('\n');
			if (start != end || creation)
				text.Append(GanttResourceManager.GetString(GanttResourceManager.Duration)).Append(" : ").Append(interval.Duration.ToString());
			string s = text.ToString().TrimEnd('\n');
			// An interval that cannot be created is shown between brackets.
			return valid ? s : "(" + s + ")";
		}
	}
}

using System;
using ILOG.Views;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Data
{
	/// <summary>
	/// A dependency constraint between two activities.
	/// </summary>
	public class SchedulingConstraint : SimpleConstraint
	{
		/// <summary>
		/// Stored in tenths of a minute for duration formats and as a whole percent for percentage
		/// formats; 600 is one hour, 50 is half the source activity's duration.
		/// </summary>
		int _lag;
		LagFormat _lagFormat;
		static string shortDays = ViewsResourceManager.GetString(ViewsResourceManager.ShortDays);
		static string shortEllapsedDays = ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedDays);
		static string shortEllapsedPercent = ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedPercent);
		static string percent = System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.PercentSymbol;

		/// <summary>
		/// Creates a constrain between two activities.
		/// </summary>
		/// <param name="model">The scheduling project model the constraint belongs to.</param>
		/// <param name="from">The source end of the constraint.</param>
		/// <param name="to">The target end of the constraint.</param>
		/// <param name="type">The type of the dependency constraint.</param>
		protected internal SchedulingConstraint(ProjectSchedulingModel model, SchedulingActivity from, SchedulingActivity to, ConstraintType type)
			: base(model, from, to, type)
		{
		}

		/// <summary>
		/// The scheduling project model this constraint belongs to.
		/// </summary>
		[GanttProperty(false /* not streamable */, false /* Not observables */)]
		public new ProjectSchedulingModel GanttModel
		{
			get { return (ProjectSchedulingModel)base.GanttModel; }
		}

		/// <summary>
		/// The duration of the lag of the constraint.
		/// </summary>
		/// <returns>The lag.</returns>
		public TimeSpan GetLag()
		{
			if (_lag == 0)
			{
				return TimeSpan.Zero;
			}

			switch (LagFormat)
			{
				case LagFormat.Duration:
				case LagFormat.EllapsedDuration:
					// Integer division truncates toward zero, so a lag of 15 gives 1 minute and
					// any value from -9 to 9 gives zero.
					return TimeSpan.FromMinutes(_lag / 10);
				case LagFormat.Percentage:
				case LagFormat.EllapsedPercentage:
					SchedulingActivity activity = (SchedulingActivity)FromActivity;
					TimeSpan duration = activity.Duration;

					// Hac for recursion in summary duration computation
					if (activity.IsSummary && GanttModel._computingSchedule)
					{
						duration = GanttModel.Calendar.WorkBetween(activity.EarlyStart, activity.EarlyFinish);
					}

					double tickDuration = duration.Ticks;
					// Computed in double so large tick counts times the percent do not overflow a
					// long before the division; 8 hours of ticks at 25 gives 2 hours.
					long lag = (long)(tickDuration * _lag / 100.0);

					return TimeSpan.FromTicks(lag);
				default:
					return TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Adds the lag of this constraint to a date.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>The date upated with the lag.</returns>
		public DateTime AddLag(DateTime date)
		{
			TimeSpan span = GetLag();

			if (span == TimeSpan.Zero)
			{
				return date;
			}

			switch (LagFormat)
			{
				case LagFormat.Duration:
				case LagFormat.Percentage:
					// The calendar only adds or removes positive work spans, so a negative lag is
					// applied as a removal of its magnitude.
					if (span.Ticks < 0)
					{
						return GanttModel.Calendar.Remove(date, span.Negate());
					}

					return GanttModel.Calendar.Add(date, span);
				// Elapsed formats ignore the calendar and shift the date by raw clock time,
				// including nights and weekends.
				case LagFormat.EllapsedDuration:
				case LagFormat.EllapsedPercentage:
					return date + span;
				default:
					return date;
			}
		}

		/// <summary>
		/// Removes the lag of this constraint from a date.
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>The date upated by removing the lag.</returns>
		public DateTime RemoveLag(DateTime date)
		{
			TimeSpan span = GetLag();

			if (span == TimeSpan.Zero)
			{
				return date;
			}

			switch (LagFormat)
			{
				case LagFormat.Duration:
				case LagFormat.Percentage:
					// Mirror of AddLag: a negative lag is undone by adding its magnitude in
					// working time.
					if (span.Ticks < 0)
					{
						return GanttModel.Calendar.Add(date, span.Negate());
					}

					return GanttModel.Calendar.Remove(date, span);
				case LagFormat.EllapsedDuration:
				case LagFormat.EllapsedPercentage:
					return date - span;
				default:
					return date;
			}
		}

		internal string LagToString()
		{
			double dlag = Lag;

			switch (LagFormat)
			{
				case LagFormat.EllapsedDuration:
					// Elapsed days count 24-hour days, so 14400 tenths of a minute shows as 1 day.
					dlag = TimeSpan.FromMinutes(dlag / 10.0).TotalDays;
					return dlag.ToString("0.##") + shortEllapsedDays;
				case LagFormat.Duration:
					// Working days divide by the model's minutes per day, so with 480 minutes per
					// day 4800 shows as 1 day.
					dlag = (dlag / 10.0) / GanttModel.MinutesPerDay;
					return dlag.ToString("0.##") + shortDays;
				case LagFormat.EllapsedPercentage:
					// Percent lags are whole numbers, so the cast only drops the fractional part
					// of the double.
					return ((int)dlag) + shortEllapsedPercent;
				case LagFormat.Percentage:
					return ((int)dlag) + percent;
				default:
					return "0" + shortDays;
			}
		}

		/// <summary>
		/// The value of the lag of the constraint.
		/// </summary>
		/// <seealso cref="LagFormat"/>
		[GanttProperty(true /* streamable */, false /* Not observables */)]
		public int Lag
		{
			get { return _lag; }
			set
			{
				// Equal values raise no notifications; a cancelled changing notification leaves
				// the lag unchanged and raises no changed notification.
				if (value != _lag)
				{
					ConstraintsChangeEventArgs arg = new ConstraintsChangeEventArgs(this, "Lag", value, _lag);
					OnConstraintChanging(arg);
					if (!arg.Cancel)
					{
						_lag = value;
						OnConstraintChanged(arg);
					}
				}
			}
		}
		/// <summary>
		/// The format used to interpret the lag of the constraint.
		/// </summary>
		[GanttProperty(true /* streamable */, false /* Not observables */)]
		public LagFormat LagFormat
		{
			get { return _lagFormat; }
			set
			{
				if (value != _lagFormat)
				{
					ConstraintsChangeEventArgs arg = new ConstraintsChangeEventArgs(this, "LagFormat", value, _lagFormat);
					OnConstraintChanging(arg);
					if (!arg.Cancel)
					{
						_lagFormat = value;
						OnConstraintChanged(arg);
					}
				}
			}
		}
	}
}

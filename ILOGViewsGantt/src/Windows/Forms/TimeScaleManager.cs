using System;
using System.Drawing;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// Chooses the rows of a time scale whose <see cref="TimeScale.RowPolicy"/> is OneRow or
	/// TwoRows from its zoom: the lower row has the shortest unit whose labels fit, the upper row
	/// the unit that groups it.
	/// </summary>
	internal sealed class TimeScaleManager
	{
		/// <summary>The candidate units of the lower row, from the shortest.</summary>
		private static readonly TimeUnit[] Units = new TimeUnit[] {
			TimeUnit.Minute, TimeUnit.Hour, TimeUnit.HalfDay, TimeUnit.Day, TimeUnit.Week,
			TimeUnit.Month, TimeUnit.Quarter, TimeUnit.Year, TimeUnit.Decade, TimeUnit.Century };

		private TimeScaleManager() {}

		/// <summary>Sets the rows of the time scale for its current zoom.</summary>
		public static void AdjustRows(TimeScale timeScale)
		{
			if (timeScale.RowPolicy == TimeScaleRowPolicy.Manual)
				return;
			TimeUnit lower = GetLowerUnit(timeScale);
			TimeUnit[] units = timeScale.RowPolicy == TimeScaleRowPolicy.OneRow
				? new TimeUnit[] { lower }
				: new TimeUnit[] { GetUpperUnit(lower), lower };
			if (SameRows(timeScale, units))
				return;
			timeScale.Rows.Clear();
			foreach (TimeUnit unit in units)
				timeScale.Rows.Add(new TimeScaleRow(unit));
		}

		private static TimeUnit GetLowerUnit(TimeScale timeScale)
		{
			// A label needs about three characters and some space around them.
			double minWidth = 3 * timeScale.Font.Height;
			ITimeLine line = timeScale;
			DateTime reference = timeScale.FirstVisibleTime;
			foreach (TimeUnit unit in Units)
			{
				DateTime next = TimeUtil.AddTimeUnit(reference, unit, 1);
				if (line.GetUnits(reference, next) >= minWidth)
					return unit;
			}
			return TimeUnit.Century;
		}

		private static TimeUnit GetUpperUnit(TimeUnit lower)
		{
			switch (lower)
			{
				case TimeUnit.Minute: return TimeUnit.Hour;
				case TimeUnit.Hour:
				case TimeUnit.HalfDay: return TimeUnit.Day;
				case TimeUnit.Day: return TimeUnit.Week;
				case TimeUnit.Week: return TimeUnit.Month;
				case TimeUnit.Month:
				case TimeUnit.Quarter: return TimeUnit.Year;
				case TimeUnit.Year: return TimeUnit.Decade;
				default: return TimeUnit.Century;
			}
		}

		private static bool SameRows(TimeScale timeScale, TimeUnit[] units)
		{
			if (timeScale.Rows.Count != units.Length)
				return false;
			for (int i = 0; i < units.Length; i++)
			{
				TimeScaleRow row = timeScale.Rows[i];
				if (row.TimeUnit != units[i] || row.Steps != 1)
					return false;
			}
			return true;
		}
	}
}

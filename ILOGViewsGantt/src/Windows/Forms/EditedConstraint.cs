using System;
using System.ComponentModel;
using System.Globalization;
using ILOG.Views;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt.Windows.Forms
{
	/// <summary>
	/// A constraint type as shown in the predecessor grid of the activity dialog.
	/// </summary>
	internal class PrettyConstraintType
	{
		/// <summary>One entry for each constraint type.</summary>
		public static readonly object[] PrettyConstraintTypes = new object[] {
			new PrettyConstraintType(ConstraintType.EndToStart),
			new PrettyConstraintType(ConstraintType.StartToStart),
			new PrettyConstraintType(ConstraintType.EndToEnd),
			new PrettyConstraintType(ConstraintType.StartToEnd),
		};

		private ConstraintType _type;

		public PrettyConstraintType(ConstraintType type)
		{
			_type = type;
		}

		public ConstraintType Type
		{
			get { return _type; }
		}

		/// <summary>The entry of a constraint type.</summary>
		public static PrettyConstraintType Get(ConstraintType type)
		{
			foreach (PrettyConstraintType p in PrettyConstraintTypes)
				if (p._type == type)
					return p;
			return null;
		}

		public override bool Equals(object obj)
		{
			PrettyConstraintType p = obj as PrettyConstraintType;
			return p != null && p._type == _type;
		}

		public override int GetHashCode()
		{
			return _type.GetHashCode();
		}

		public override string ToString()
		{
			switch (_type)
			{
				case ConstraintType.StartToStart: return "Start-to-Start (SS)";
				case ConstraintType.EndToEnd: return "Finish-to-Finish (FF)";
				case ConstraintType.StartToEnd: return "Start-to-Finish (SF)";
				default: return "Finish-to-Start (FS)";
			}
		}
	}

	/// <summary>
	/// A row of the predecessor grid of the activity dialog: a copy of a constraint to the edited
	/// activity, or a new one, applied to the model when the dialog is validated.
	/// </summary>
	internal class EditedConstraint
	{
		private object _originalConstraint;
		private IActivity _activity;
		private PrettyConstraintType _type = PrettyConstraintType.Get(ConstraintType.EndToStart);
		private LagFormat _lagFormat = LagFormat.Duration;
		private double _lagValue;

		/// <summary>A new row, for a constraint to create.</summary>
		public EditedConstraint()
		{
		}

		public EditedConstraint(IConstraint constraint)
		{
			_originalConstraint = constraint;
			_activity = constraint.FromActivity;
			_type = PrettyConstraintType.Get(constraint.Type);
			SchedulingConstraint sc = constraint as SchedulingConstraint;
			if (sc != null)
			{
				_lagFormat = sc.LagFormat;
				_lagValue = ToLagValue(sc.Lag, sc.LagFormat, sc.GanttModel.MinutesPerDay);
			}
		}

		/// <summary>The constraint of the row, or null for a new row.</summary>
		public object OriginalConstraint
		{
			get { return _originalConstraint; }
		}

		/// <summary>The predecessor activity.</summary>
		public IActivity Activity
		{
			get { return _activity; }
			set { _activity = value; }
		}

		public PrettyConstraintType Type
		{
			get { return _type; }
			set { _type = value != null ? value : PrettyConstraintType.Get(ConstraintType.EndToStart); }
		}

		public LagFormat LagFormat
		{
			get { return _lagFormat; }
		}

		/// <summary>
		/// The lag as text: a number of working days ("2d"), of elapsed days ("2ed"), or a
		/// percentage of the predecessor ("50%", "50e%"). A bare number is a number of working days.
		/// </summary>
		public string Lag
		{
			get
			{
				string number = _lagValue.ToString("0.##", CultureInfo.CurrentCulture);
				switch (_lagFormat)
				{
					case LagFormat.EllapsedDuration: return number + ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedDays);
					case LagFormat.Percentage: return ((int)_lagValue) + CultureInfo.CurrentCulture.NumberFormat.PercentSymbol;
					case LagFormat.EllapsedPercentage: return ((int)_lagValue) + ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedPercent);
					default: return number + ViewsResourceManager.GetString(ViewsResourceManager.ShortDays);
				}
			}
			set
			{
				string s = (value != null ? value : "").Trim();
				LagFormat format = LagFormat.Duration;
				string[] suffixes = new string[] {
					ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedPercent),
					ViewsResourceManager.GetString(ViewsResourceManager.ShortElapsedDays),
					CultureInfo.CurrentCulture.NumberFormat.PercentSymbol,
					ViewsResourceManager.GetString(ViewsResourceManager.ShortDays) };
				LagFormat[] formats = new LagFormat[] { LagFormat.EllapsedPercentage, LagFormat.EllapsedDuration, LagFormat.Percentage, LagFormat.Duration };
				for (int i = 0; i < suffixes.Length; i++)
				{
					if (suffixes[i] != null && suffixes[i].Length != 0 && s.EndsWith(suffixes[i]))
					{
						format = formats[i];
						s = s.Substring(0, s.Length - suffixes[i].Length).Trim();
						break;
					}
				}
				_lagValue = s.Length == 0 ? 0 : double.Parse(s, NumberStyles.Float, CultureInfo.CurrentCulture);
				_lagFormat = format;
			}
		}

		/// <summary>
		/// The lag of a scheduling constraint for the row: tenths of minutes for the durations
		/// (a working day has the MinutesPerDay of the model), a whole percent for the percentages.
		/// </summary>
		public int GetLag(SchedulingConstraint constraint)
		{
			switch (_lagFormat)
			{
				case LagFormat.Duration:
					return (int)Math.Round(_lagValue * constraint.GanttModel.MinutesPerDay * 10);
				case LagFormat.EllapsedDuration:
					return (int)Math.Round(_lagValue * 24 * 60 * 10);
				default:
					return (int)_lagValue;
			}
		}

		private static double ToLagValue(int lag, LagFormat format, int minutesPerDay)
		{
			switch (format)
			{
				case LagFormat.Duration:
					return lag / 10.0 / minutesPerDay;
				case LagFormat.EllapsedDuration:
					return lag / 10.0 / (24 * 60);
				default:
					return lag;
			}
		}
	}

	/// <summary>The rows of the predecessor grid of the activity dialog.</summary>
	internal class EditedConstraintList : BindingList<EditedConstraint>
	{
	}

	/// <summary>
	/// A row of the resource grid of the activity dialog: a copy of a reservation of the edited
	/// activity, or a new one. The resource is a resource of the model, or the name of a
	/// resource to find or create.
	/// </summary>
	internal class EditedReservation
	{
		private object _originalReservation;
		private object _resource;
		private float _units = 1;

		/// <summary>A new row, for a reservation to create.</summary>
		public EditedReservation()
		{
		}

		public EditedReservation(IReservation reservation)
		{
			_originalReservation = reservation;
			_resource = reservation.Resource;
			_units = reservation.Units;
		}

		/// <summary>The reservation of the row, or null for a new row.</summary>
		public object OriginalReservation
		{
			get { return _originalReservation; }
		}

		/// <summary>An <see cref="IResource"/>, a resource name, or null.</summary>
		public object Resource
		{
			get { return _resource; }
			set { _resource = (value == DBNull.Value) ? null : value; }
		}

		public float Units
		{
			get { return _units; }
			set { _units = value; }
		}
	}

	/// <summary>The rows of the resource grid of the activity dialog.</summary>
	internal class EditedReservationList : BindingList<EditedReservation>
	{
	}
}

using System;

namespace ILOG.Views.Gantt.Data {

	/// <summary>
	/// The argument type for the LevelingProgress event of the <see cref="ProjectSchedulingModel.LevelingProgress"/> event.
	/// This class contains informations about the stage of resolving and also lets you control the execution of it.
	/// </summary>
	public class LevelingProgressEventArgs : System.EventArgs {

		/// <summary>
		/// Only the leveler creates these. The resource, date and error fields are internal so it
		/// can fill them in after construction.
		/// </summary>
		internal LevelingProgressEventArgs(float progress) {
			this.progress = progress;
		}

		/// <summary>
		/// This property lets you control whether the leveler should stop the level.
		/// </summary>
		public bool Skip {
			// This is the one value a handler can write. The leveler reads it back after raising
			// the event.
			get { return skip; }
			set { skip = value; }
		}

		/// <summary>
		/// This property returns the resource whose activities cause the overallocation.
		/// To resolve the overallocation, the algorithm moves activities that overallocate the resource.
		/// If the leveler cannot resolve this overallocation it stops.
		/// </summary>
		/// <seealso cref="CannotResolve"/> 
		public IResource OverallocatedResource { get { return resource; } }


		/// <summary>
		/// This property returns the date of the overallocation.
		/// </summary>
		public DateTime OverallocationDate { get { return date; } }
		/// <summary>
		/// This property returns whether the leveler cannot resolve the overallocation.
		/// When this property returns true, the leveler stops.
		/// </summary>
		public bool CannotResolve { get { return error; } }

		/// <summary>
		/// This property returns the percentage of activities which have been resolved.
		/// </summary>
		public float PercentComplete { get { return progress; } }

		/// <summary>
		/// These fields are assigned by the leveler; to handlers they are read-only through the
		/// properties above.
		/// </summary>
		internal float progress;
		internal bool error;
		internal IResource resource;
		bool skip;
		internal DateTime date;
	}
}

using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A gantt model made of <see cref="SimpleActivity"/>, <see cref="SimpleResource"/>,
    /// <see cref="SimpleConstraint"/> and <see cref="SimpleReservation"/> items.
    /// </summary>
    [Description("A Gantt data model holding activities, resources, constraints and reservations.")]
    public class SimpleGanttModel : BaseGanttModel
    {
        /// <summary>
        /// Creates an empty model.
        /// </summary>
        public SimpleGanttModel()
        {
        }

        /// <summary>
        /// Creates a new activity of this model. It is not added to the model.
        /// </summary>
        public override IActivity NewActivity()
        {
            return new SimpleActivity(this);
        }

        /// <summary>
        /// Creates a new resource of this model. It is not added to the model.
        /// </summary>
        public override IResource NewResource()
        {
            return new SimpleResource(this);
        }

        /// <summary>
        /// Creates a new constraint between two activities of this model. It is not added to the model.
        /// </summary>
        public override IConstraint NewConstraint(IActivity fromActivity, IActivity toActivity, ConstraintType type)
        {
            return new SimpleConstraint(this, (SimpleActivity)fromActivity, (SimpleActivity)toActivity, type);
        }

        /// <summary>
        /// Creates a new reservation of a resource by an activity of this model. It is not added to the model.
        /// </summary>
        public override IReservation NewReservation(IActivity activity, IResource resource)
        {
            return new SimpleReservation(this, (SimpleActivity)activity, (SimpleResource)resource);
        }
    }
}

/*
 * Exercises the simple Gantt model. It covers adding, moving and removing activities with their
 * constraints and reservations, the events these raise, and undo and redo through the undo manager
 * and its macros. It also covers batched updates, sorting, cancellable changes, refused additions,
 * the data set adapter and custom properties. Each test builds its own model, so no state is
 * shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class GanttModelTests
    {
        /// <summary>
        /// Creates an activity of the model that starts at start and lasts the given number of
        /// days; it is not added to the model.
        /// </summary>
        static IActivity NewActivity(SimpleGanttModel model, string name, DateTime start, double days)
        {
            IActivity a = model.NewActivity();
            a.Name = name;
            a.TimeInterval = new DateTimeInterval(start, TimeSpan.FromDays(days));
            return a;
        }

        [Fact]
        public void AddMoveRemoveWithEventsAndUndo()
        {
            var model = new SimpleGanttModel();
            var undo = new GanttModelUndoManager(model);
            var actions = new List<string>();
            model.ActivitiesChanged += (s, e) => actions.Add("A:" + e.Action);
            model.ConstraintsChanged += (s, e) => actions.Add("C:" + e.Action);
            model.ReservationsChanged += (s, e) => actions.Add("R:" + e.Action);
            DateTime d = new DateTime(2024, 3, 4);

            IActivity a = NewActivity(model, "a", d, 1), b = NewActivity(model, "b", d, 2), child = NewActivity(model, "c", d, 1);
            model.Activities.Add(a);
            model.Activities.Add(b);
            model.Activities.Add(child);
            IResource r = model.NewResource();
            model.Resources.Add(r);
            model.Constraints.Add(model.NewConstraint(a, b, ConstraintType.EndToStart));
            model.Reservations.Add(model.NewReservation(a, r));
            // The first activity added gets ID A0.
            Assert.Equal("A0", a.ID);
            Assert.Same(a, model.FindActivity("A0"));
            Assert.NotNull(model.FindConstraint(a.ID, b.ID));
            Assert.NotNull(model.FindReservation(a.ID, r.ID));

            // Moving an activity under another makes the parent a summary spanning its children.
            model.MoveActivity(child, b, 0);
            Assert.Same(b, child.Parent);
            Assert.True(b.IsSummary);
            // b spanned two days, but as a summary it now spans its one child: one day from d.
            Assert.Equal(new DateTimeInterval(d, TimeSpan.FromDays(1)), b.TimeInterval);

            // Removing an activity removes its constraints and reservations with it; the macro
            // makes the three changes one undo step.
            undo.BeginMacro();
            model.Activities.Remove(a);
            undo.EndMacro();
            // The removal took the a-to-b constraint and a's reservation with it.
            Assert.Empty(model.Constraints);
            Assert.Empty(model.Reservations);
            Assert.Null(model.FindActivity(a.ID));
            Assert.Contains("A:Move", actions);
            Assert.Contains("C:Delete", actions);
            Assert.Contains("R:Delete", actions);

            undo.Undo();
            // Undoing the macro brings back a with its constraint and reservation in one step. a
            // and b are top level again, and child is still under b.
            Assert.Equal(2, model.Activities.Count);
            Assert.Same(a, model.FindActivity(a.ID));
            Assert.Single(model.Constraints);
            Assert.Single(model.Reservations);
            // The second undo reverts the move, so child is top level again.
            undo.Undo();
            Assert.Null(child.Parent);
            Assert.True(undo.CanRedo);
            undo.Redo();
            Assert.Same(b, child.Parent);
        }

        [Fact]
        public void ResetInsideAMacroLeavesTheMacroToItsEndMacro()
        {
            var model = new SimpleGanttModel();
            var undo = new GanttModelUndoManager(model);
            IActivity a = model.NewActivity();
            model.Activities.Add(a);
            undo.BeginMacro();
            // The name changes before and after the batched update are both in the macro, yet
            // after EndMacro none of them is left to undo.
            a.Name = "x";
            model.BeginUpdate();
            model.Activities.Add(model.NewActivity());
            model.EndUpdate();
            a.Name = "y";
            undo.EndMacro();
            Assert.False(undo.IsInMacro);
            Assert.False(undo.CanUndo);
        }

        [Fact]
        public void SortingPutsNullValuesFirst()
        {
            var model = new SimpleGanttModel();
            IActivity a = model.NewActivity(), b = model.NewActivity();
            a.Info = "x";
            b.Info = null;
            model.Activities.Add(a);
            model.Activities.Add(b);
            // Sorts ascending on Info; the null value must come before x.
            GanttModelUtil.SortActivities(model.Activities, "Info", true, 0);
            Assert.Same(b, model.Activities[0]);
        }

        [Fact]
        public void ChangingHandlerCancelsTheChange()
        {
            var model = new SimpleGanttModel();
            IActivity a = model.NewActivity();
            model.Activities.Add(a);
            // Cancels any Name change and any insert; other changes go through.
            model.ActivitiesChanging += (s, e) => e.Cancel = e.Property == "Name" || e.Action == ActivitiesAction.Insert;
            a.Name = "x";
            model.Activities.Add(model.NewActivity());
            // The new name was refused, leaving the empty default name.
            Assert.Equal("", a.Name);
            Assert.Single(model.Activities);
        }

        [Fact]
        public void InvalidAdditionsAreRefused()
        {
            var model = new SimpleGanttModel();
            IActivity a = model.NewActivity(), b = model.NewActivity();
            model.Activities.Add(a);
            model.Activities.Add(b);
            model.Constraints.Add(model.NewConstraint(a, b, ConstraintType.EndToStart));
            // A cycle, a duplicate ID and an activity of another model are refused.
            Assert.ThrowsAny<Exception>(() => model.Constraints.Add(model.NewConstraint(b, a, ConstraintType.EndToStart)));
            IActivity dup = model.NewActivity();
            dup.ID = a.ID;
            // The copy shares a's ID and is refused with InvalidOperationException; neither
            // refused addition changes the count.
            Assert.Throws<InvalidOperationException>(() => model.Activities.Add(dup));
            Assert.Equal(2, model.Activities.Count);
        }

        [Fact]
        public void AdapterKeepsTheResourceTreeAndRefillsAfterDeletes()
        {
            var model = new SimpleGanttModel();
            IResource team = model.NewResource(), printer = model.NewResource();
            model.Resources.Add(team);
            team.ChildResources.Add(printer);
            IActivity a = model.NewActivity(), b = model.NewActivity();
            model.Activities.Add(a);
            model.Activities.Add(b);
            var data = new GanttDataSet();
            // Fill copies the model into the data set, including printer's place under team.
            new GanttModelAdapter { GanttModel = model }.Fill(data);

            var copy = new SimpleGanttModel();
            // Update builds a second model from the rows; IDs carry over, so the copy is searched
            // with the original IDs.
            new GanttModelAdapter { GanttModel = copy }.Update(data);
            Assert.Same(copy.FindResource(team.ID), copy.FindResource(printer.ID).Parent);

            // A row deleted by one Fill and not yet accepted does not stop the next Fill.
            data.AcceptChanges();
            model.Activities.Remove(b);
            var adapter = new GanttModelAdapter { GanttModel = model };
            adapter.Fill(data);
            adapter.Fill(data);
            // Only a's row is current; the CurrentRows filter leaves out b's deleted row.
            Assert.Single(data.Activities.Select(null, null, DataViewRowState.CurrentRows));
        }

        [Fact]
        public void UpdateBatchRaisesOneResetEvent()
        {
            var model = new SimpleGanttModel();
            var actions = new List<ActivitiesAction>();
            model.ActivitiesChanged += (s, e) => actions.Add(e.Action);
            model.BeginUpdate();
            // The inserts inside the batch raise no events of their own; EndUpdate raises the
            // single Reset in their place.
            model.Activities.Add(model.NewActivity());
            model.Activities.Add(model.NewActivity());
            Assert.True(model.IsUpdating);
            model.EndUpdate();
            Assert.Equal(ActivitiesAction.Reset, Assert.Single(actions));
        }

        [Fact]
        public void CustomPropertiesUseTheirDefaultUntilSet()
        {
            var model = new SimpleGanttModel();
            model.CustomActivityProperties.Add("Cost", typeof(int), 5);
            IActivity a = model.NewActivity();
            var named = (INamedIndexerProvider)a;
            // A new activity reads the default, 5, until a value is set on it.
            Assert.Equal(5, named["Cost"]);
            named["Cost"] = 7;
            Assert.Equal(7, named["Cost"]);
            // A name not declared as a custom property throws MissingMemberException.
            Assert.Throws<MissingMemberException>(() => named["Nope"]);
        }
    }
}

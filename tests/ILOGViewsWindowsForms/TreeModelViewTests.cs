using System.Collections.Generic;
using System.ComponentModel;
using ILOG.Views.Windows.Forms;
using Xunit;

namespace Tests.ILOGViewsWindowsForms
{
    public class TreeModelViewTests
    {
        readonly TestTreeModel _model = new TestTreeModel();
        readonly TreeModelView _view = new TreeModelView();
        readonly List<TreeModelChangeEventArgs> _events = new List<TreeModelChangeEventArgs>();
        Node _a, _a1, _a2, _b, _c;

        public TreeModelViewTests()
        {
            _a = _model.Add(null, "alpha", "A");
            _a1 = _model.Add(_a, "a1", "B");
            _a2 = _model.Add(_a, "a2", "A");
            _b = _model.Add(null, "beta", "B");
            _c = _model.Add(null, "gamma", "A");
            _view.TreeModel = _model;
            _view.TreeModelChanged += (s, e) => _events.Add(e);
        }

        List<string> Rows(object node = null, string indent = "")
        {
            var rows = new List<string>();
            for (int i = 0; i < _view.GetChildCount(node); i++)
            {
                object child = _view.GetChild(node, i);
                rows.Add(indent + child);
                rows.AddRange(Rows(child, indent + "  "));
            }
            return rows;
        }

        // The job: the table reads its rows through the view; without a filter, grouping or sort
        // the view is the model and passes its changes on as they are.
        [Fact]
        public void ShowsTheModelAndPassesItsChangesOn()
        {
            Assert.False(_view.NeedsMapping);
            Assert.Equal(new[] { "alpha", "  a1", "  a2", "beta", "gamma" }, Rows());
            _model.Add(_b, "b1");
            Assert.Equal(TreeModelAction.Add, _events[0].Action);
            Assert.Same(_b, _events[0].Node);
            Assert.Same(_b, _view.GetParent(_view.GetChild(_b, 0)));
        }

        // The job: sorting by a column; rows added later take their sorted place and the table is
        // told to read the parent again.
        [Fact]
        public void SortsAtEveryLevelAndPlacesNewRows()
        {
            _view.SortRows(null, "Name", false, -1);
            Assert.True(_view.NeedsMapping);
            Assert.Equal(new[] { "gamma", "beta", "alpha", "  a2", "  a1" }, Rows());
            _events.Clear();
            _model.Add(null, "delta");
            Assert.Equal(new[] { "gamma", "delta", "beta", "alpha", "  a2", "  a1" }, Rows());
            Assert.Equal(TreeModelAction.Reset, _events[0].Action);
            Assert.Null(_events[0].Node);
        }

        // A refused node stays when one of its descendants passes, so that the descendant keeps
        // its place; a node the expression cannot be evaluated on is refused.
        [Fact]
        public void FilterKeepsAncestorsOfAcceptedRows()
        {
            var filter = new DefaultRowFilter("Type == 'B'");
            _view.RowFilter = filter;
            Assert.Equal(new[] { "alpha", "  a1", "beta" }, Rows());
            Assert.False(_view.Contains(_c));
            Assert.False(filter.Accept(new object()));
            _events.Clear();
            filter.Filter = "Name == 'gamma'";
            Assert.Equal(new[] { "gamma" }, Rows());
            Assert.Equal(TreeModelAction.Reset, _events[0].Action);
        }

        // A property change that moves a row out of the filter is passed on as a reset; one that
        // does not is passed on as it is.
        [Fact]
        public void PropertyChangeCrossingTheFilterResetsTheView()
        {
            _view.RowFilter = new DefaultRowFilter("Type == 'A'");
            _events.Clear();
            _model.Raise(new TreeModelChangeEventArgs(_a2, "Name", "a2"));
            Assert.Equal(TreeModelAction.PropertyChange, _events[0].Action);
            _c.Type = "B";
            _model.Raise(new TreeModelChangeEventArgs(_c, "Type", "B"));
            Assert.Equal(TreeModelAction.Reset, _events[1].Action);
            Assert.Equal(new[] { "alpha", "  a2" }, Rows());
        }

        // Grouping gathers the top-level rows under one row per key, found again by its key.
        [Fact]
        public void GroupsTopLevelRowsByKey()
        {
            _view.RowGroup = new DefaultRowGroup("Type");
            Assert.Equal(new[] { "A", "  alpha", "    a1", "    a2", "  gamma", "B", "  beta" }, Rows());
            object groupB = _view.FindGroup("B");
            Assert.Same(groupB, _view.GetParent(_b));
            Assert.Null(_view.GetParent(groupB));
            Assert.True(_view.Contains(groupB));
            Assert.False(_model.Contains(groupB));
            _view.ResetView();
            Assert.False(_view.NeedsMapping);
            Assert.Null(_view.GetParent(_b));
        }

        // A row placed by hand before it is in the model takes that place when it is added.
        [Fact]
        public void MovedRowsKeepTheirPlace()
        {
            var late = new Node { Name = "late", Type = "A" };
            _view.MoveNode(late, 1);
            Assert.True(_view.NeedsMapping);
            late.Parent = _model.Root;
            _model.Root.Children.Add(late);
            _model.Raise(new TreeModelChangeEventArgs(TreeModelAction.Add, null, 3, new object[] { late }));
            Assert.Equal(new[] { "alpha", "late", "beta", "gamma" }, Rows().FindAll(r => !r.StartsWith(" ")));
            _events.Clear();
            _view.MoveNode(_c, 0);
            Assert.Equal("gamma", Rows()[0]);
            Assert.Equal(TreeModelAction.Move, _events[0].Action);
            Assert.Equal(3, _events[0].OldIndex);
        }
    }
}

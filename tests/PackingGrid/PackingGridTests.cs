/*
 * Exercises PackingGridControl through its private GoView: parts are drawn as square outlines,
 * then mouse events are sent to the view's protected handlers to click and drag them. The control
 * reports through static events, GridSelectionChangedEvent and SelectedPartsMovedEvent, which the
 * constructor captures into _selected and _moved. Because those events are static, Dispose clears
 * every static delegate field, so a finished test's handlers don't receive the next test's events.
 * The tray is 10 x 10 inches at 10 pixels an inch, 100 pixels a side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Northwoods.Go;
using PackingGrid;
using Xunit;

namespace Tests.PackingGrid
{
    /// <summary>
    /// The tray drawn by the grid control on the GoDiagram stand-in, used with the mouse. A 10 x 10
    /// inch tray at 10 pixels an inch. Creates WinForms controls: run under xvfb-run.
    /// </summary>
    public class PackingGridTests : IDisposable
    {
        readonly PackingGridControl _grid = new PackingGridControl();
        readonly GoView _view;
        /// <summary>
        /// The last ids reported by GridSelectionChangedEvent; null until the control raises it.
        /// </summary>
        ArrayList _selected;
        /// <summary>
        /// The pixel offset of the last reported move; null means no move was reported.
        /// </summary>
        PointF? _moved;

        public PackingGridTests()
        {
            // goView1 is private, so reflection fetches it, both to send it mouse events and to
            // read its Selection.
            _view = (GoView)typeof(PackingGridControl).GetField("goView1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_grid);
            _grid.initializePackWindow();
            // At 10 pixels per inch a 2-inch part is 20 pixels wide, and the envelope of 100
            // pixels is the 10-inch tray.
            _grid.SizingFactor = 10;
            _grid.setEnvelopePixel(100);
            PackingGridControl.GridSelectionChangedEvent += ids => _selected = ids;
            PackingGridControl.SelectedPartsMovedEvent += d => _moved = d;
        }

        public void Dispose()
        {
            // This also removes the PurgeTowerIDEvent handler that one test adds.
            foreach (FieldInfo f in typeof(PackingGridControl).GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, null);
            _grid.Dispose();
        }

        /// <summary>A square part of side inches, its centre at the pixel point.</summary>
        void Part(int number, float x, float y, float side) =>
            _grid.drawPackModel(number, new PointF(x, y), side,
                new List<PointF[]> { new[] { new PointF(0, 0), new PointF(side, 0), new PointF(side, side), new PointF(0, side) } }, false);

        /// <summary>
        /// GoView's mouse handlers are protected, so they are invoked by name with a single
        /// left-button click; coordinates are truncated to whole pixels.
        /// </summary>
        void Mouse(string what, float x, float y) =>
            typeof(GoView).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0) });

        void Drag(float x0, float y0, float x1, float y1)
        {
            Mouse("OnMouseDown", x0, y0);
            // The midpoint move gives the view some movement before the end point, as a real drag
            // would.
            Mouse("OnMouseMove", (x0 + x1) / 2, (y0 + y1) / 2);
            Mouse("OnMouseMove", x1, y1);
            Mouse("OnMouseUp", x1, y1);
        }

        [Fact]
        public void ClickSelectsAPartAndADragPastTheEdgeStopsAtTheTray()
        {
            _grid.printerDimensions(10, 10, 0, 0, 0);
            Part(1, 50, 50, 2);

            // The part's centre is at 50 px, so its left edge is at 40. An 80 px drag to the left
            // would take that edge to -40, but the expected move of 1 - 40 = -39 px leaves the
            // edge at 1 px inside the tray.
            Drag(50, 50, -30, 50);

            Assert.Equal(new object[] { "1" }, _selected.ToArray());
            Assert.Equal(new PointF(1 - 40, 0), _moved);
        }

        [Fact]
        public void PurgeTowerDraggedIntoTheTabSnapsAboveItsGutter()
        {
            _grid.printerDimensions(10, 10, 1, 2, 0.25);
            // Reports the part numbered 1 as the purge tower.
            PackingGridControl.PurgeTowerIDEvent += () => "1";
            Part(1, 50, 60, 1);

            // The drag is 40 px right and 55 px up. The expected y move of -57.5 goes 2.5 px
            // further, which is the 0.25 passed to printerDimensions at 10 px an inch.
            Drag(50, 60, 90, 5);

            Assert.Equal(new PointF(40, -57.5f), _moved);
        }

        [Fact]
        public void TouchPointsStayUnselectableAndRemovedPartsLeaveTheTray()
        {
            _grid.printerDimensions(10, 10, 0, 0, 0);
            _grid.drawSensorLocation(new[] { new PointF(1, 1), new PointF(9, 9) });
            Part(1, 30, 30, 2);
            Part(2, 70, 70, 2);

            // The sensor points drawn before the parts must not count in selectAll: two parts give
            // two selected.
            _grid.selectAll();
            Assert.Equal(2, _view.Selection.Count);
            Assert.Equal(new PointF(70, 70), _grid.findCurrentLocation(2));

            // After removal, part 2 has a width of 0 and only part 1 stays selected.
            _grid.removeModelFromGrid(2);
            Assert.Equal(0f, _grid.findWidth("2"));
            Assert.Equal(1, _view.Selection.Count);
        }

        [Fact]
        public void TouchPointsDrawnOverPartsKeepThemAndAClickAfterARemovalIsReported()
        {
            _grid.printerDimensions(10, 10, 0, 0, 0);
            Part(1, 30, 30, 2);
            Part(2, 70, 70, 2);

            // The sensor points are drawn after the parts here and must leave both parts where
            // they were.
            _grid.drawSensorLocation(new[] { new PointF(1, 1), new PointF(9, 9) });
            Assert.Equal(new PointF(30, 30), _grid.findCurrentLocation(1));
            Assert.Equal(new PointF(70, 70), _grid.findCurrentLocation(2));

            _grid.removeModelFromGrid(2);
            // A click at part 1's centre, with part 2 already removed, must still raise the
            // selection event carrying only "1".
            Mouse("OnMouseDown", 30, 30);
            Mouse("OnMouseUp", 30, 30);
            Assert.Equal(new object[] { "1" }, _selected.ToArray());
        }
    }
}

/*
 * Moves or copies a Gantt reservation between schedule sheets by mouse drag. Pressing on an
 * editable reservation in a source sheet records the sheet, reservation, time and row. Once the
 * pointer leaves a small drag box, the reservation is serialized to XML text, removed from its
 * model and passed to DoDragDrop. Target sheets deserialize that text into their own model on
 * every DragOver, pick copy or move from the key state, and compute the drop row and snapped
 * interval, which PaintTarget then outlines. Source and target handlers share the private fields,
 * so only one drag can be tracked at a time.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ILOG.Views.Gantt;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Controls
{
    /// <summary>
    /// Manages drag and drop of activities between <see cref="ScheduleSheet"/>s.
    /// </summary>
    internal partial class ScheduleSheetDragDropManager
    {
        /// <summary>
        /// Shared by every instance; it writes a reservation as XML text for the drag payload and
        /// reads it back into a target model.
        /// </summary>
        private static GanttModelXmlSerializer _serializer = new GanttModelXmlSerializer();
        #region Private Members

        private ScheduleSheet _source;
        private ScheduleSheet _target;
        private IReservation _sourceReservation;
        private IReservation _targetReservation;
        /// <summary>
        /// Registered source sheets; DragOverTarget refuses drops unless the sheet that started the
        /// drag is listed here.
        /// </summary>
        private ArrayList _sources = new ArrayList();
        private ArrayList _targets = new ArrayList();
        /// <summary>
        /// Drag-size rectangle centred on the mouse-down point; the drag starts only once the
        /// pointer leaves it, and it is Empty when no press is pending.
        /// </summary>
        private Rectangle _dragBoxFromMouseDown;
        private Point _screenOffset;
        private DateTime _sourceTimeLocation;
        private DateTime _targetTimeLocation;
        /// <summary>
        /// Row indexes use -1 for "no row"; PaintTarget and DragLeaveTarget test _targetRowLocation
        /// against it.
        /// </summary>
        private int _sourceRowLocation = -1;
        private int _targetRowLocation = -1;
        /// <summary>
        /// Drop interval after snapping and resource validation; PaintTarget hatches it only when
        /// its Start is later than DateTime.MinValue.
        /// </summary>
        private DateTimeInterval _targetTimeInterval;
        /// <summary>
        /// Fractions of ActivityBarHeight trimmed from the top and bottom of the drop outline in
        /// PaintTarget.
        /// </summary>
        private float topMargin;
        private float bottomMargin;
        /// <summary>
        /// One tooltip serves the whole drag; its title is set when the drag starts, and it is
        /// cleared on incompatible targets and on paints that show no drop row.
        /// </summary>
        ToolTip tooltip = new System.Windows.Forms.ToolTip();

        #endregion
        #region Public Methods

        public ScheduleSheetDragDropManager()
        {
            tooltip.UseFading = false;
        }

        public ICollection Sources => _sources;

        public ICollection Targets => _targets;

        public ScheduleSheet Source => _source;

        public float TopMargin
        {
            set { topMargin = value; }
        }

        public float BottomMargin
        {
            set { bottomMargin = value; }
        }

        /// <summary>
        /// Adding the same sheet twice stores it twice and subscribes its handlers twice, so each
        /// RemoveTarget call undoes only one of them.
        /// </summary>
        public void AddTarget(ScheduleSheet sheet)
        {
            _targets.Add(sheet);
            ConnectTarget(sheet);
        }

        public void RemoveTarget(ScheduleSheet sheet)
        {
            _targets.Remove(sheet);
            DisconnectTarget(sheet);
        }

        public void AddSource(ScheduleSheet sheet)
        {
            _sources.Add(sheet);
            ConnectSource(sheet);
        }

        public void RemoveSource(ScheduleSheet sheet)
        {
            _sources.Remove(sheet);
            DisconnectSource(sheet);
        }

        #endregion
        #region Drag and Drop Helper Functions

        /// <summary>
        /// Wraps the single reservation in an array for the serializer and returns the XML as a
        /// string; the writer is closed even if serialization throws.
        /// </summary>
        protected object GetReservationData(IReservation reservation)
        {
            StringWriter _writer = new StringWriter();
            try
            {
                _serializer.SerializeReservations(_writer, new IReservation[] { reservation });
                return _writer.ToString ();
            }
            finally
            {
                _writer.Close();
            }
        }

        /// <summary>
        /// Returns null when the drag data has no string format, such as a file dragged from
        /// Explorer, or when the XML is malformed, after publishing the XmlException. Otherwise it
        /// returns the first deserialized reservation, created against the given model.
        /// </summary>
        protected IReservation GetReservation(IDataObject data, IGanttModel model)
        {
            Object reservationData = data.GetData(DataFormats.StringFormat);
            TextReader reader = reservationData == null ? null : new StringReader(reservationData.ToString());
            IReservation[] reservations = null;
            if (reader != null)
            {
                try
                {
                    reservations = _serializer.DeserializeReservations(reader, model);
                }
                catch (XmlException e)
                {
                    ExceptionManager.Publish(e);
                }
                finally
                {
                    reader.Close();
                }
            }
            if (reservations != null)
                return reservations[0];

            return null;
        }

        /// <summary>
        /// Rounds to the nearer of the snap controller's previous and next times, and a tie goes to
        /// the next one. With hourly snaps, 10:20 gives 10:00 and 10:30 gives 11:00. Without a snap
        /// controller the time is returned unchanged.
        /// </summary>
        public DateTime SnapTime(GanttSheet sheet, DateTime time)
        {
            ITimeIterator timeIterator = sheet.SnapController;
            if (timeIterator != null)
            {
                DateTime prevTime = timeIterator.GetPreviousTime(time);
                DateTime nextTime = timeIterator.GetNextTime(time);
                TimeSpan elapsed1 = time - prevTime;
                TimeSpan elapsed2 = nextTime - time;
                time = (elapsed1 < elapsed2) ? prevTime : nextTime;
            }
            return time;
        }

        #endregion
        #region Drag Source Functions

        private void ConnectSource(ScheduleSheet sheet)
        {
            sheet.MouseDown += new MouseEventHandler(MouseDownSource);
            sheet.QueryContinueDrag += new QueryContinueDragEventHandler(QueryContinueDragSource);
            sheet.MouseUp += new MouseEventHandler(MouseUpSource);
            sheet.MouseMove += new MouseEventHandler(MouseMoveSource);
            sheet.GiveFeedback += new GiveFeedbackEventHandler(GiveFeedbackSource);
            sheet.Paint += new PaintEventHandler(PaintSource);
        }

        /// <summary>
        /// Removal works with new delegate instances because delegates with the same target and
        /// method compare equal.
        /// </summary>
        private void DisconnectSource(ScheduleSheet sheet)
        {
            sheet.MouseDown -= new MouseEventHandler(MouseDownSource);
            sheet.QueryContinueDrag -= new QueryContinueDragEventHandler(QueryContinueDragSource);
            sheet.MouseUp -= new MouseEventHandler(MouseUpSource);
            sheet.MouseMove -= new MouseEventHandler(MouseMoveSource);
            sheet.GiveFeedback -= new GiveFeedbackEventHandler(GiveFeedbackSource);
            sheet.Paint -= new PaintEventHandler(PaintSource);
        }

        private void PaintSource(object sender, PaintEventArgs args)
        {
        }

        /// <summary>
        /// Clearing _source makes MouseMoveSource ignore further moves until the next valid press.
        /// </summary>
        private void CancelSourceDragDrop()
        {
            _source = null;
            _sourceReservation = null;
            _sourceRowLocation = -1;
            _dragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// Both left and right buttons can start a drag. A press on anything other than a
        /// reservation that GanttModelMgr allows editing clears any pending drag state.
        /// </summary>
        private void MouseDownSource(object sender, MouseEventArgs e)
        {
            if ((e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right))
                return;

            ScheduleSheet sheet = (ScheduleSheet)sender;

            // Do not deal with the activity if it is not an editable activity bar
            GanttSheet.HitTestInfo info = sheet.HitTest(new Point(e.X, e.Y));
            if (info.Type != GanttSheet.HitTestType.Reservation
                || !GanttModelMgr.Instance.CanEditReservation(info.Reservation))
            {
                CancelSourceDragDrop();
                return;
            }

            // If DragSize is 4x4, a press at (100,50) gives a box from (98,48) to (102,52).
            Size dragSize = SystemInformation.DragSize;
            _dragBoxFromMouseDown = new Rectangle(
                new Point(e.X - dragSize.Width / 2,
                e.Y - dragSize.Height / 2), dragSize);

            // Remember source and position information
            _source = sheet;
            _sourceReservation = info.Reservation;
            Point mouseLocation = new Point(e.X, e.Y);
            // The pressed time is kept so that DragOverTarget can preserve where inside the bar
            // the user grabbed it.
            _sourceTimeLocation = sheet.GetTime(mouseLocation.X);
            _sourceRowLocation = sheet.RowFromPosition(mouseLocation.Y);
        }

        private void MouseUpSource(object sender, MouseEventArgs e)
            {
            CancelSourceDragDrop();
        }

        /// <summary>
        /// Runs on every move, but only starts a drag when a press was recorded and the pointer has
        /// left the drag box with a button still held.
        /// </summary>
        private void MouseMoveSource(object sender, MouseEventArgs e)
        {
            if (_source == null)
                return;

            if (((e.Button & MouseButtons.Left) == MouseButtons.Left) ||
                ((e.Button & MouseButtons.Right) == MouseButtons.Right))
            {
                // If the mouse cursor moves outside the rectangle, start the drag.
                if (!_dragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    _screenOffset = SystemInformation.WorkingArea.Location;

                    // Get the source's reservation.
                    IReservation reservation = _sourceReservation;

                    // Serialize the reservation.
                    object reservationData = GetReservationData(reservation);
                    if (reservationData == null)
                    {
                        CancelSourceDragDrop();
                        return;
                    }

                    // Starts as None so that if DoDragDrop throws, the finally block puts the
                    // reservation back into its model.
                    DragDropEffects dropEffect = DragDropEffects.None;
                    ScheduleSheet sourceSheet = _source;
                    IGanttModel sourceModel = reservation.GanttModel;
                    try
                    {
                        // Job refresh is stopped for the whole drag and restarted in the finally
                        // block whether the drag succeeds, is cancelled or throws.
                        JobMgr.Instance.StopJobRefresh();

                        tooltip.ToolTipTitle = OBDAVIA.Controls.Properties.Resources.MoveJob;
 
                        // The activity name is appended to the tooltip title only when it is
                        // non-empty.
                        string httle = _sourceReservation.Activity.Name;
                        if(httle.Length > 0)
                        tooltip.ToolTipTitle += ": " + httle;

                        // Removing the reservation first makes it disappear from the source sheet
                        // while it is being dragged.
                        _sourceReservation.GanttModel.Reservations.Remove(reservation);

                        // Blocks until the drop or cancel and returns the effect the target chose;
                        // the payload is the XML string, not the reservation object.
                        dropEffect = _source.DoDragDrop(reservationData, DragDropEffects.All);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                    finally
                    {
                        // The reservation is restored unless the target reported Move. The
                        // IsInModel check keeps it from being added twice.
                        if ((dropEffect & DragDropEffects.Move) != DragDropEffects.Move &&
                            !reservation.IsInModel)
                            sourceModel.Reservations.Add(reservation);

                        // GiveFeedbackSource may have set the sheet cursor to MoveCursor, so it is
                        // reset here.
                        sourceSheet.Cursor = Cursors.Default;
                        JobMgr.Instance.StartJobRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// On cancel, such as Escape, the source state is cleared; DoDragDrop then reports no move,
        /// so the reservation is restored.
        /// </summary>
        private void QueryContinueDragSource(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel)
            {
                CancelSourceDragDrop();
                return;
            }
        }

        /// <summary>
        /// A Move effect swaps in the sheet's own MoveCursor; any other effect reverts to the
        /// system drag cursors.
        /// </summary>
        private void GiveFeedbackSource(object sender, GiveFeedbackEventArgs e)
        {
            ScheduleSheet sheet = (ScheduleSheet)sender;
            if (e.Effect == DragDropEffects.Move)
            {
                e.UseDefaultCursors = false;
                sheet.Cursor = sheet.MoveCursor;
            }
            else
            {
                e.UseDefaultCursors = true;
            }
        }
        #endregion
        #region Drag Target Functions

        private void ConnectTarget(ScheduleSheet sheet)
        {
            // Without AllowDrop the sheet raises none of the drag events wired below.
            sheet.AllowDrop = true;
            sheet.DragOver += new DragEventHandler(DragOverTarget);
            sheet.DragDrop += new DragEventHandler(DragDropTarget);
            sheet.DragEnter += new DragEventHandler(DragEnterTarget);
            sheet.DragLeave += new EventHandler(DragLeaveTarget);
            sheet.Paint += new PaintEventHandler(PaintTarget);
        }

        private void DisconnectTarget(ScheduleSheet sheet)
        {
            sheet.AllowDrop = false;
            sheet.DragOver -= new DragEventHandler(DragOverTarget);
            sheet.DragDrop -= new DragEventHandler(DragDropTarget);
            sheet.DragEnter -= new DragEventHandler(DragEnterTarget);
            sheet.DragLeave -= new EventHandler(DragLeaveTarget);
            sheet.Paint -= new PaintEventHandler(PaintTarget);
        }

        /// <summary>
        /// Draws only on the sheet that DragEnterTarget recorded and only while a drop row is set.
        /// The outline starts at _targetTimeLocation and is as wide as the dragged activity. With
        /// ActivityBarHeight 20 and both margins 0.1, it is inset 4 pixels from the row top and is
        /// 20-2-2-1 = 15 high.
        /// </summary>
        private void PaintTarget(object sender, PaintEventArgs args)
        {
            ScheduleSheet sheet = (ScheduleSheet)sender;
            if (sheet == _target && _targetRowLocation != -1)
            {
                // Paint the position where the activity may be dropped
                Rectangle rect = sheet.GetRowBounds(_targetRowLocation);
                rect.X = (int)sheet.GetLocation(_targetTimeLocation);
                rect.Y += 2 + (int)(sheet.ActivityBarHeight * topMargin);
                rect.Width = (int)sheet.GetSizeOf(
                    _targetReservation.Activity.TimeInterval);
                rect.Height = sheet.ActivityBarHeight
                    - (int)(sheet.ActivityBarHeight * topMargin)
                    - (int)(sheet.ActivityBarHeight * bottomMargin)
                    - 1;
                using (Pen pen = new Pen(Color.Black, 2))
                {
                    args.Graphics.DrawRectangle(pen, rect);
                }
                // Paint the time interval where the activity may be dropped
                if (_targetTimeInterval.Start > DateTime.MinValue)
                {
                    // The inflate, move and deflate sequence leaves width and height unchanged and
                    // places the hatched box one pixel right of the validated start.
                    rect.Inflate(1, 1);
                    rect.X = (int)sheet.GetLocation(_targetTimeInterval.Start);
                    rect.Inflate(-1, -1);
                    using (Pen pen = new Pen(new HatchBrush(HatchStyle.Percent50,
                        SystemColors.WindowText, Color.Transparent), 2))
                    {
                        args.Graphics.DrawRectangle(pen, rect);
                    }
                    using (HatchBrush brush = new HatchBrush(HatchStyle.Percent50,
                        SystemColors.WindowText, Color.Transparent))
                    {
                        args.Graphics.FillRectangle(brush, rect);
                    }
                }
            }
            else
            {
                // Any paint of a sheet that is not showing a drop row clears the tooltip, which is
                // how DragLeaveTarget hides it.
                tooltip.RemoveAll();
            }
        }

        /// <summary>
        /// Called repeatedly while the pointer moves over a target. Each call deserializes the
        /// payload again, picks the effect, tracks the row, computes the drop interval, scrolls,
        /// and shows or clears the tooltip.
        /// </summary>
        private void DragOverTarget(object sender, DragEventArgs e)
        {
            ScheduleSheet sheet = (ScheduleSheet)sender;

            // The check uses the recorded _source, so a drag that did not begin with a press on a
            // registered source sheet is refused.
            if (!_targets.Contains(sheet) || !_sources.Contains(_source))
            {
                // Refuse the drag and drop since we accept
                // reservations dropped only from valid source(s)
                e.Effect = DragDropEffects.None;
                return;
            }

            // Get the dragged reservation.
            _targetReservation = GetReservation(e.Data, sheet.GanttModel);

            // Refuse the drag and drop when we don't recognize the data format,
            // such as when dragging a file from Windows Explorer
            if (_targetReservation == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            // Set the dragged reservation effect in accordance with the keyboard mode
            // and the source and the level of transfer it accepts
            bool isCopying = false;
            bool noTime = false;
            // KeyState bit 8 is Ctrl and bit 1 is the left mouse button. Ctrl copies when copy is
            // allowed, and a left-button move sets noTime.
            if (((e.KeyState & 8) == 8) &&
                ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy))
            {
                e.Effect = DragDropEffects.Copy;
                isCopying = true;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                e.Effect = DragDropEffects.Move;
                if ((e.KeyState & 1) == 1) // Left click
                    noTime = true;
            }
            else
            {
                // With no allowed effect the row and time are still computed below, so the outline
                // and tooltip can show while the drop is refused.
                e.Effect = DragDropEffects.None;
            }

            // Translate the target drop point into schedule sheet coordinates.
            // Get its current row and time interval, and display them in the paint zone.
            int oldRowLocation = _targetRowLocation;
            // DragEventArgs gives screen coordinates, so they are converted before hit-testing
            // rows and times.
            Point point = sheet.PointToClient(new Point(e.X, e.Y));
            // A left-button move keeps the row index the drag started on, so only the time follows
            // the pointer; a right-button move also follows the pointer's row.
            _targetRowLocation = noTime ? _sourceRowLocation : sheet.RowFromPosition(point.Y);
            // The old row is repainted so that its outline is erased when the pointer changes
            // rows.
            if (_targetRowLocation != oldRowLocation)
            {
                // Invalidate the previous location area.
                if (oldRowLocation != -1)
                    sheet.InvalidateRow(oldRowLocation);
            }
            if (_targetRowLocation != -1)
            {
                // Invalidate the new location area.
                sheet.InvalidateRow(_targetRowLocation);
            }
            else
            {
                // A pointer over no row refuses the drop and returns before the resource lookup,
                // which needs a valid row.
                e.Effect = DragDropEffects.None;
                return;
            }
            // Keep date mapping between the drag source and the drag target sheets.
            IResource targetResource = sheet.GetResourceAt(_targetRowLocation);
            // A copy keeps the dragged activity's own start time and the source duration, and
            // scrolls to its start or its end depending on which side of the view it lies.
            if (isCopying)
            {
                _targetTimeLocation = _targetReservation.Activity.StartTime;
                _targetTimeInterval = new DateTimeInterval(
                    _targetTimeLocation,
                    _sourceReservation.Activity.TimeInterval.Duration
                    );
                // Ensure the targeted activity visibility: show as much as possible
                // the activity spanning
                if (_targetTimeLocation < sheet.FirstVisibleTime)
                    sheet.EnsureVisible(_targetTimeLocation);
                else
                    sheet.EnsureVisible(_targetTimeLocation + _targetReservation.Activity.Duration);
            }
            else
            {
                DateTime dropTime = sheet.GetTime(point.X);
                _targetTimeLocation = dropTime;

                // Adjust target time in relation to the source one to preserve relative
                // position of the activity dragged.
                if (_source != null)
                {
                    // Keeps the grab offset. If the press was at 10:30 on a bar starting at 10:00,
                    // the offset is 30 minutes, so pointing at 14:45 places the bar at 14:15.
                    TimeSpan sourceOffset = _sourceTimeLocation - _targetReservation.Activity.StartTime;
                    _targetTimeLocation = _targetTimeLocation.Subtract(sourceOffset);
                }

                // Sets _targetTimeInterval from the snapped time and the resource's limits; the
                // outline in PaintTarget still uses the unsnapped _targetTimeLocation.
                VerifyTargetTimeInterval(targetResource, sheet);

                // Handle visibility: need to handle the case where the sheet is zoomed in
                // so that only a small portion of the schedule is visible and moving a
                // reservation makes it very hard to put it somewhere else because going
                // to the other end of the schedule is such a long process.
                if (sheet.TimeRectangle.Width > 40)
                {
                    // On a wide enough time area, the times GetTime returns for -20 and 20 around
                    // the drop time are both made visible, so holding the pointer near an edge
                    // keeps the view scrolling.
                    DateTime lastTime = sheet.GetTime(dropTime, -20);
                    sheet.EnsureVisible(lastTime);
                    DateTime nextTime = sheet.GetTime(dropTime, 20);
                    sheet.EnsureVisible(nextTime);
                }
                else
                {
                    sheet.EnsureVisible(_targetTimeInterval.Start);
                }
            }
            // Update the schedule sheet rendering.
            sheet.Update();

            // The target resource must be a ModelerResource and the activity a JobActivity. If the
            // modeler cannot take the job file's machine type, the drop is refused and the tooltip
            // hidden.
            if (!(targetResource as ModelerResource).Modeler.IsCompatibleModeler(((JobActivity)_targetReservation.Activity).Job.JobFile.MachineType))
            {
                e.Effect = DragDropEffects.None;
                tooltip.RemoveAll();
                return;
            }
            else
            {
                ShowToolTip(sheet, point);
            }
        }

        /// <summary>
        /// Reloads the job by ID and compares the listed fields in order, stopping at the first
        /// difference. Whatever the result, it copies the reloaded LastModified into the caller's
        /// job through the ref parameter.
        /// </summary>
        private bool jobOkToMove(ref Job selectedJob)
        {
            bool retVal = true;
            Job changedJob = Job.GetJobFromIDForClient(selectedJob.JobID);

            if (changedJob.BuildState != selectedJob.BuildState) { retVal = false; }
            else if (changedJob.Created != selectedJob.Created) { retVal = false; }
            else if (changedJob.Deleted != selectedJob.Deleted) { retVal = false; }
            else if (changedJob.DownloadState != selectedJob.DownloadState) { retVal = false; }
            else if (changedJob.Duration != selectedJob.Duration) { retVal = false; }
            else if (changedJob.JobFileID != selectedJob.JobFileID) { retVal = false; }
            else if (!changedJob.Name.Equals(selectedJob.Name)) { retVal = false; }
            else if (!changedJob.Note.Equals(selectedJob.Note)) { retVal = false; }
            else if (!changedJob.OwnerName.Equals(selectedJob.OwnerName)) { retVal = false; }
            else if (!changedJob.PartList.Equals(selectedJob.PartList)) { retVal = false; }
            else if (!changedJob.PartMaterial.Equals(selectedJob.PartMaterial)) { retVal = false; }
            else if (!changedJob.PartTip.Equals(selectedJob.PartTip)) { retVal = false; }
            else if (!changedJob.Status.Equals(selectedJob.Status)) { retVal = false; }
            else if (!changedJob.SupportMaterial.Equals(selectedJob.SupportMaterial)) { retVal = false; }
            else if (!changedJob.SupportTip.Equals(selectedJob.SupportTip)) { retVal = false; }
            else if (changedJob.UserID != selectedJob.UserID) { retVal = false; }

            // now set the lastmod date to the changed job
            // so that we can ignore the lastmod if the job params changed.
            selectedJob.LastModified = changedJob.LastModified;

            return retVal;
        }

        /// <summary>
        /// Records the sheet under the pointer so that PaintTarget knows where to draw. It applies
        /// the same Ctrl-copy or move rule as DragOverTarget without computing a row.
        /// </summary>
        private void DragEnterTarget(object sender, DragEventArgs e)
        {
            _target = (ScheduleSheet)sender;

            // Just repeat DragOverTarget() functionality
            if (((e.KeyState & 8) == 8) &&
                ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Clears the target state only when a drop row was shown. Repainting the old row then
        /// erases the outline, and because _target is null that paint also clears the tooltip.
        /// </summary>
        private void DragLeaveTarget(object sender, EventArgs e)
        {
            // Get out of dragging mode and update the paint zone.
            if (_targetRowLocation != -1)
            {
                ScheduleSheet sheet = (ScheduleSheet)sender;
                int oldRowLocation = _targetRowLocation;
                _targetRowLocation = -1;
                _targetReservation = null;
                _target = null;
                sheet.InvalidateRow(oldRowLocation);
            }
        }
        #endregion
        #region Drop Functions

        /// <summary>
        /// Builds a candidate interval from the snapped target time and the source duration, and
        /// lets ILogUtils.CheckIntervalValidity adjust it for the target resource. The adjusted
        /// interval is stored in _targetTimeInterval.
        /// </summary>
        private bool VerifyTargetTimeInterval(IResource targetResource, ScheduleSheet sheet)
        {
            DateTimeInterval sourceInterval = _sourceReservation.Activity.TimeInterval;
            DateTimeInterval targetInterval = new DateTimeInterval(
                SnapTime(sheet, _targetTimeLocation),
                sourceInterval.Duration
                );
            // Get ourselves ready for the case where the dragged activity was not
            // completely in the range of the target resource
            _targetTimeInterval = ILogUtils.CheckIntervalValidity(_targetReservation.Activity,
                                                                  targetResource,
                                                                  sourceInterval,
                                                                  targetInterval);

            // Returns false only when the adjusted start is both in the past and earlier than the
            // source start. Moving a past activity later, or to its own start, still returns true.
            if(_targetTimeInterval.Start < System.DateTime.Now && _targetTimeInterval.Start < sourceInterval.Start)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Fills the MoveJobToolTip resource with the resource name, the weekday, date and time of
        /// the interval's start and end, and the resource's mismatch text for the job. It is placed
        /// 70 pixels left of the pointer and 100 pixels above the row top.
        /// </summary>
        private void ShowToolTip(ScheduleSheet sheet, Point targetLocation)
        {
            // Flushes pending paints first, because the paint handler clears tooltips and would
            // otherwise remove the one shown here.
            sheet.Update();
            Rectangle rect = sheet.GetRowBounds(sheet.RowFromPosition(targetLocation.Y));
            IResource targetResource = sheet.GetResourceAt(_targetRowLocation);
            String msg = (targetResource as OBDAVIA.UI.ILog.ModelerResource).GetTargetMismatches(((JobActivity)_targetReservation.Activity).Job);

            string tooltipMsg = String.Format(OBDAVIA.Controls.Properties.Resources.MoveJobToolTip, targetResource.Name, _targetTimeInterval.Start.DayOfWeek.ToString(), _targetTimeInterval.Start.ToShortDateString(),
                _targetTimeInterval.Start.ToLongTimeString(), _targetTimeInterval.End.DayOfWeek.ToString(), _targetTimeInterval.End.ToShortDateString(), _targetTimeInterval.End.ToLongTimeString(), msg);

            tooltip.Show(tooltipMsg, sheet, targetLocation.X-70, rect.Y-100);
  }

        /// <summary>
        /// Owner-draw handler that renders the tooltip with the default background, border and
        /// text.
        /// </summary>
        private void tooltip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            e.DrawText();
        }   

        /// <summary>
        /// Forces a fixed 100x20 tooltip size whenever this handler is used.
        /// </summary>
        private void tooltip_Popup(object sender, PopupEventArgs e)
        {
            e.ToolTipSize = new Size(100, 20);
        }
        #endregion
    }
}

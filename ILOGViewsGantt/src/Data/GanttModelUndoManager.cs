namespace ILOG.Views.Gantt.Data {
    using System;
    using System.Collections;
    using System.ComponentModel;

    using ILOG.Views.Internal.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// The undo history keeps model changes in their order, and the redo history holds what the
    /// last undos reverted. A macro is kept as one unit: a begin marker, its changes, then an end
    /// marker.
    /// </summary>
    [Description("Handles Gantt model events to provide undo/redo.")]
    [DefaultProperty("GanttModel")]
    [DefaultEvent("UndoRedoChanged")]
    public class GanttModelUndoManager : MarshalByValueComponent {
        // List of GanttModelUndoManager registered for each IGanttModel.
        // Same GanttModelUndoManager can be registered for several IGanttModel.
        // And several GanttModelUndoManager can be registered for one IGanttModel.
        private static Hashtable _UndoManagers = new Hashtable();

        // Associated gantt model
        private IGanttModel _model;

        // Internal stacks
        private LinkedList _undo = new LinkedList();
        /// <summary>
        /// Both lists work as stacks whose top is Last. Only the oldest entries, taken from First,
        /// are dropped when the history is over its limit.
        /// </summary>
        private LinkedList _redo = new LinkedList();

        // Macro identifier markers 
        private static readonly object _BeginMacro = new object();
        /// <summary>
        /// These markers are compared by reference. Because they are private objects, no model
        /// event can ever be equal to one of them.
        /// </summary>
        private static readonly object _EndMacro = new object();

        // Internal state
        private int _inMacro;
        /// <summary>
        /// This is set when a non-undoable change arrives inside a macro. Everything is then
        /// ignored until the outermost EndMacro, because the history has already been cleared.
        /// </summary>
        private bool _stopRecording;
        private enum UndoManagerState {
            Record,
            Undo,
            Redo,
            Rollback
        }
        /// <summary>
        /// The state tells whether incoming model events are new user edits (Record) or are echoes
        /// of this manager's own Undo, Redo or RollbackMacro.
        /// </summary>
        private UndoManagerState _state;
        /// <summary>
        /// This holds the event that opened an implicit drag macro. ShouldStopMacro uses it to end
        /// the macro if that activity leaves the model.
        /// </summary>
        private object _macroCommand;

        // Internal limit (settable)
        private int _limit = int.MaxValue / 2;

        // Initializes a new instance of the GanttModelUndoManager class.
        public GanttModelUndoManager() : this(null) {
        }

        // Initializes a new instance of the GanttModelUndoManager class.
        public GanttModelUndoManager(IGanttModel model) {
            // Going through the property connects the events and registers this manager in the
            // shared table.
            GanttModel = model;
        }

        // Releases resources held by this instance.
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_model != null) {
                    // This must run while _model is still set, because unregistering looks up the
                    // list by GanttModel.
                    UnRegisterUndoManager(this);
                    Disconnect(_model);
                    _model = null;
                }
            }
            base.Dispose(disposing);
        }

        // Registers the specified undo manager.
        private static void RegisterUndoManager(GanttModelUndoManager undoManager) {
            // The table is keyed by model. A model with no manager has no entry, so the static
            // helpers do nothing for it.
            ArrayList list = (ArrayList)_UndoManagers[undoManager.GanttModel];
            if (list == null) {
                list = new ArrayList();
                _UndoManagers[undoManager.GanttModel] = list;
            }
            list.Add(undoManager);
        }

        // Unregisters the specified undo manager.
        private static void UnRegisterUndoManager(GanttModelUndoManager undoManager) {
            ArrayList list = (ArrayList)_UndoManagers[undoManager.GanttModel];
            if (list == null) {
                // This throws if the model has no list at all. If the list exists but does not
                // contain this manager, Remove quietly does nothing.
                throw new InvalidOperationException("Can unregister undo manager : Not registered");
            }
            list.Remove(undoManager);
            // The entry is dropped when its list is empty, so the static table does not keep the
            // model alive.
            if (list.Count == 0)
                _UndoManagers.Remove(undoManager.GanttModel);
        }

        // Begins a macro for all undo managers related to the specified gantt model.
        internal static void BeginMacro(IGanttModel model) {
            ArrayList list = (ArrayList)_UndoManagers[model];
            if (list != null) {
                foreach (GanttModelUndoManager undoManager in list) {
                    undoManager.BeginMacro();
                }
            }
        }

        // Ends a macro for all undo managers related to the specified gantt model.
        internal static void EndMacro(IGanttModel model) {
            ArrayList list = (ArrayList)_UndoManagers[model];
            if (list != null) {
                foreach (GanttModelUndoManager undoManager in list) {
                    // EndMacro throws when not in a macro, so managers registered after BeginMacro
                    // are skipped.
                    if (undoManager.IsInMacro)
                        undoManager.EndMacro();
                }
            }
        }

        // Resets  all undo managers related to the specified gantt model.
        internal static void Reset(IGanttModel model) {
            ArrayList list = (ArrayList)_UndoManagers[model];
            if (list != null) {
                foreach (GanttModelUndoManager undoManager in list) {
                    undoManager.Reset();
                }
            }
        }

        // Rollbacks current macro for all undo managers related to the specified gantt model.
        internal static void RollbackMacro(IGanttModel model) {
            ArrayList list = (ArrayList)_UndoManagers[model];
            if (list != null) {
                foreach (GanttModelUndoManager undoManager in list) {
                    if (undoManager.IsInMacro) {
                        undoManager.RollbackMacro();
                    }
                }
            }
        }

        // Binds this undo manager to the specified gantt data model.
        private void Connect(IGanttModel model) {
            // When a component model is disposed, the manager detaches, which also clears its
            // history.
            if (model is IComponent)
                ((IComponent)model).Disposed += new EventHandler(DetachGanttModel);
            model.ActivitiesChanged += new ActivitiesChangeEventHandler(ActivitiesChanged);
            model.ResourcesChanged += new ResourcesChangeEventHandler(ResourcesChanged);
            model.ConstraintsChanged += new ConstraintsChangeEventHandler(ConstraintsChanged);
            model.ReservationsChanged += new ReservationsChangeEventHandler(ReservationsChanged);
        }

        // Disconnects this undo manager from the specified gantt data model.
        private void Disconnect(IGanttModel model) {
            if (model is IComponent)
                ((IComponent)model).Disposed -= new EventHandler(DetachGanttModel);
            model.ActivitiesChanged -= new ActivitiesChangeEventHandler(ActivitiesChanged);
            model.ResourcesChanged -= new ResourcesChangeEventHandler(ResourcesChanged);
            model.ConstraintsChanged -= new ConstraintsChangeEventHandler(ConstraintsChanged);
            model.ReservationsChanged -= new ReservationsChangeEventHandler(ReservationsChanged);
        }

        // Disconnects this undo manager when the gantt model is disposed.
        private void DetachGanttModel(object sender, EventArgs e) {
            GanttModel = null;
        }

        // Forwards the activities change event to this undo manager.
        private void ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
            OnGanttModelChanged(e);
        }

        // Forwards the resources change event to this undo manager.
        private void ResourcesChanged(object sender, ResourcesChangeEventArgs e) {
            OnGanttModelChanged(e);
        }

        // Forwards the constraints change event to this undo manager.
        private void ConstraintsChanged(object sender, ConstraintsChangeEventArgs e) {
            OnGanttModelChanged(e);
        }

        //  Forwards the reservations change event to this undo manager.
        private void ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
            OnGanttModelChanged(e);
        }


        // Forwards the specified event to this undo manager.
        protected virtual void OnGanttModelChanged(object command) {
            // Synthetic events are dropped before the state check, so they are never recorded or
            // echoed into redo.
            if (_stopRecording) {
                // An implicit macro must still be closed by its own stop event.
                if (_state == UndoManagerState.Record && _macroCommand != null &&
                    !MustIgnoreCommand(command) && ShouldStopMacro(command)) {
                    EndMacro();
                    _macroCommand = null;
                }
                return;
            }
            if (MustIgnoreCommand(command))
                return;
            switch (_state) {
            case UndoManagerState.Undo:
                // If we are currently undoing, save the redo command in the redo manager
                PushRedoCommand(command);
                OnUndoRedoChanged(EventArgs.Empty);
                return;
            case UndoManagerState.Redo:
                // If we are currently redoing, save the undo command in the undo manager
                PushUndoCommand(command);
                if (!IsInMacro) {
                    // While a macro is being rebuilt during Redo, trimming is skipped so half of a
                    // macro is never cut off.
                    TrimToLimit();
                }
                OnUndoRedoChanged(EventArgs.Empty);
                return;
            case UndoManagerState.Rollback:
                // Ignore commands when we are currently rolling back a macro
                break;
            default: {
                    if (!IsUndoable(command)) {
                        // A non-undoable change (a Reset action) leaves the old history unable to
                        // replay, so everything is cleared.
                        int depth = _inMacro;
                        object macroCommand = _macroCommand;
                        this.Reset();
                        // The open macro is kept with an empty body, so the matching EndMacro
                        // closes it and drops it.
                        if (depth != 0) {
                            _inMacro = depth;
                            _macroCommand = macroCommand;
                            PushUndoCommand(_BeginMacro, false);
                            _stopRecording = true;
                        }
                        return;
                    }
                    // Some commands start and end an implicit macro; discover when.
                    if (ShouldStartMacro(command)) {
                        _macroCommand = command;
                        // The start event becomes the first entry inside the new macro.
                        BeginMacro(); // Increment _inMacro
                    }
                    // Any new user edit makes the redo branch invalid.
                    ResetRedoCommands();
                    PushUndoCommand(command);
                    if (IsInMacro) {
                        if (ShouldStopMacro(command)) {
                            EndMacro();
                            _macroCommand = null;
                            // This returns without raising UndoRedoChanged, because EndMacro has
                            // already raised it.
                            return;
                        }
                    } else {
                        TrimToLimit();
                    }
                    OnUndoRedoChanged(EventArgs.Empty);
                }
                break;
            }
        }

        // Determines if the undo history has reached its maximum length.
        private bool UndoLimitReached {
            // The values are compared as longs, so a limit near int.MaxValue cannot overflow.
            get { return (long)_undo.Count > (long)_limit; }
        }

        // Removes the head of the undo history.
        private void RemoveUndoHead() {
            if (_undo.Count == 0) {
                return;
            }
            object command = _undo.First.Value;
            _undo.RemoveCell(_undo.First);
            // If the command is a macro, remove the entire macro.
            if (command == _BeginMacro) {
                // This drops entries up to and including the matching end marker. If none is left,
                // it stops when the list is empty.
                while (_undo.Count != 0 && command != _EndMacro) {
                    command = _undo.First.Value;
                    _undo.RemoveCell(_undo.First);
                }
            }
        }

        // Removes the head of the undo history until its size is below the fixed limit.
        private void TrimToLimit() {
            while (UndoLimitReached)
                RemoveUndoHead();
        }

        // Resets the undo history.
        private void ResetUndoCommands() {
            _undo.Clear();
        }

        // Resets the redo history.
        private void ResetRedoCommands() {
            _redo.Clear();
        }

        // Gets the next undo command.
        private object PeekUndoCommand() {
            if (_undo.Count == 0)
                return null;
            return _undo.Last.Value;
        }

        // Gets the next redo command.
        private object PeekRedoCommand() {
            if (_redo.Count == 0)
                return null;
            return _redo.Last.Value;
        }

        // Gets and removes the next undo command.
        private object PopUndoCommand() {
            object command = PeekUndoCommand();
            if (command != null)
                _undo.RemoveCell(_undo.Last);
            return command;
        }

        // Gets and removes the next redo command.
        private object PopRedoCommand() {
            object command = PeekRedoCommand();
            if (command != null)
                _redo.RemoveCell(_redo.Last);
            return command;
        }


        // Adds a command to the undo history.
        private void PushUndoCommand(object command, bool compress) {
            object mergedCommand;
            // Merging is only tried inside a macro, for example while the same property changes
            // during a drag.
            if (compress && CompressUndoCommands(PeekUndoCommand(), command, out mergedCommand)) {
                PopUndoCommand();
                command = mergedCommand;
            }
            // A null merge result means the two changes cancel out. The old top has already been
            // popped, so neither is stored.
            if (command != null)
                _undo.Append(command);
        }

        // Adds a command to the undo history.
        private void PushUndoCommand(object command) {
            PushUndoCommand(command, IsInMacro);
        }

        // Adds a command to the redo history.
        private void PushRedoCommand(object command) {
            _redo.Append(command);
        }

        // Sets the specified value to the specified property of the specified object.
        private void SetPropertyValue(object instance, string property, object value) {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(instance);
            PropertyDescriptor descriptor = properties[property];
            if (!descriptor.IsReadOnly)
                descriptor.SetValue(instance, value);
        }

        // Determines if the specified command should start an undo/redo macro.
        // A macro can be used to group multiple commands in a single undoable command.
        private bool ShouldStartMacro(object command) {
            if (command is ActivitiesChangeEventArgs)
                return ShouldStartMacro(command as ActivitiesChangeEventArgs);
            if (command is ResourcesChangeEventArgs)
                return ShouldStartMacro(command as ResourcesChangeEventArgs);
            if (command is ConstraintsChangeEventArgs)
                return ShouldStartMacro(command as ConstraintsChangeEventArgs);
            if (command is ReservationsChangeEventArgs)
                return ShouldStartMacro(command as ReservationsChangeEventArgs);
            throw new ArgumentException("Unknown command !");
        }

        // Determines if the specified command should start an undo/redo macro.
        // A macro can be used to group multiple commands in a single undoable command.
        private bool ShouldStartMacro(ActivitiesChangeEventArgs e) {
            // This is a change to the Adjusting property with the new value true, which is a drag
            // starting.
            return e.Action == ActivitiesAction.PropertyChange &&
                e.Property  == "Adjusting" &&
                (bool)e.Value; // "Adjusting" set to true
        }

        // Determines if the specified command should start an undo/redo macro.
        // A macro can be used to group multiple commands in a single undoable command.
        private bool ShouldStartMacro(ResourcesChangeEventArgs e) {
            return false;
        }

        // Determines if the specified command should start an undo/redo macro.
        // A macro can be used to group multiple commands in a single undoable command.
        private bool ShouldStartMacro(ConstraintsChangeEventArgs e) {
            return false;
        }

        // Determines if the specified command should start an undo/redo macro.
        // A macro can be used to group multiple commands in a single undoable command.
        private bool ShouldStartMacro(ReservationsChangeEventArgs e) {
            return false;
        }

        // Determines if the specified command should stop the current undo/redo macro.
        // A macro is built when ShouldStartMacro returns true and stopped
        // when ShouldStopMacro is true.
        private bool ShouldStopMacro(object command) {
            if (command is ActivitiesChangeEventArgs)
                return ShouldStopMacro(command as ActivitiesChangeEventArgs);
            if (command is ResourcesChangeEventArgs)
                return ShouldStopMacro(command as ResourcesChangeEventArgs);
            if (command is ConstraintsChangeEventArgs)
                return ShouldStopMacro(command as ConstraintsChangeEventArgs);
            if (command is ReservationsChangeEventArgs)
                return ShouldStopMacro(command as ReservationsChangeEventArgs);
            throw new ArgumentException("Unknown command !");
        }

        // Determines if the specified command should stop the current undo/redo macro.
        private bool ShouldStopMacro(ActivitiesChangeEventArgs e) {
            // Stop when the activity that started the macro is no longer in the model
            if (_macroCommand is ActivitiesChangeEventArgs && 
                !((ActivitiesChangeEventArgs)_macroCommand).Activity.IsInModel) {
                return true;
            }
            return e.Action == ActivitiesAction.PropertyChange &&
                e.Property == "Adjusting" && 
                !(bool)e.Value; // "Adjusting" set to false
        }

        // Determines if the specified command should stop the current undo/redo macro.
        private bool ShouldStopMacro(ResourcesChangeEventArgs e) {
            return false;
        }

        // Determines if the specified command should stop the current undo/redo macro.
        private bool ShouldStopMacro(ConstraintsChangeEventArgs e) {
            return false;
        }

        // Determines if the specified command should stop the current undo/redo macro.
        private bool ShouldStopMacro(ReservationsChangeEventArgs e) {
            return false;
        }

        // Compress command1 with command2 to produce one single command that
        // cumulated the commands.
        private bool CompressUndoCommands(object command1, object command2, out object command) {
            // Only events of the same concrete type can be merged.
            if (command1 == null || command2 == null || command1.GetType() != command2.GetType()) {
                command = null;
                return false;
            }
            if (command1 is ActivitiesChangeEventArgs) {
                ActivitiesChangeEventArgs mergedCommand;
                if (CompressUndoCommands(command1 as ActivitiesChangeEventArgs, command2 as ActivitiesChangeEventArgs, out mergedCommand)) {
                    command = mergedCommand;
                    return true;
                }
            } else if (command1 is ResourcesChangeEventArgs) {
                ResourcesChangeEventArgs mergedCommand;
                if (CompressUndoCommands(command1 as ResourcesChangeEventArgs, command2 as ResourcesChangeEventArgs, out mergedCommand)) {
                    command = mergedCommand;
                    return true;
                }
            } else if (command1 is ConstraintsChangeEventArgs) {
                ConstraintsChangeEventArgs mergedCommand;
                // The first event is passed twice here. The overload for this type always returns
                // false, so the result does not change.
                if (CompressUndoCommands(command1 as ConstraintsChangeEventArgs, command1 as ConstraintsChangeEventArgs, out mergedCommand)) {
                    command = mergedCommand;
                    return true;
                }
            } else if (command1 is ReservationsChangeEventArgs) {
                ReservationsChangeEventArgs mergedCommand;
                if (CompressUndoCommands(command1 as ReservationsChangeEventArgs, command2 as ReservationsChangeEventArgs, out mergedCommand)) {
                    command = mergedCommand;
                    return true;
                }
            }
            command = null;
            return false;
        }

        // Compress command1 with command2 to produce one single command that
        // cumulated the commands.
        private bool CompressUndoCommands(ActivitiesChangeEventArgs command1, ActivitiesChangeEventArgs command2, out ActivitiesChangeEventArgs command) {
            if (command1.Activity == command2.Activity && command1.Action == command2.Action &&
                command1.Action == ActivitiesAction.PropertyChange && command1.Property == command2.Property) {
                // Same property changed on same activity
                bool sameOldValues = (command1.Value == null && command2.OldValue == null) || (command1.Value != null && command1.Value.Equals(command2.OldValue));
                bool sameNewValues = (command1.OldValue == null && command2.Value == null) || (command1.OldValue != null && command1.OldValue.Equals(command2.Value));
                if (sameOldValues && sameNewValues)
                    command = null;
                else {
                    // Example: a start moves from 1 to 2, then from 2 to 3. These merge into one
                    // change from 1 to 3.
                    command = new ActivitiesChangeEventArgs(command1.Activity, command1.Property, command2.Value, command1.OldValue);
                }
                return true;
            }
            command = null;
            return false;
        }

        // Compress command1 with command2 to produce one single command that
        // cumulated the commands.
        private bool CompressUndoCommands(ResourcesChangeEventArgs command1, ResourcesChangeEventArgs command2, out ResourcesChangeEventArgs command) {
            command = null;
            return false;
        }

        // Compress command1 with command2 to produce one single command that
        // cumulated the commands.
        private bool CompressUndoCommands(ConstraintsChangeEventArgs command1, ConstraintsChangeEventArgs command2, out ConstraintsChangeEventArgs command) {
            command = null;
            return false;
        }

        // Compress command1 with command2 to produce one single command that
        // cumulated the commands.
        private bool CompressUndoCommands(ReservationsChangeEventArgs command1, ReservationsChangeEventArgs command2, out ReservationsChangeEventArgs command) {
            command = null;
            return false;
        }

        // Checks if the undo manager must ignore the specified gantt command (used to ignore synthetic
        // commands).
        protected virtual bool MustIgnoreCommand(object command) {
            if (command is ActivitiesChangeEventArgs)
                return MustIgnoreCommand(command as ActivitiesChangeEventArgs);
            if (command is ResourcesChangeEventArgs)
                return MustIgnoreCommand(command as ResourcesChangeEventArgs);
            if (command is ConstraintsChangeEventArgs)
                return MustIgnoreCommand(command as ConstraintsChangeEventArgs);
            if (command is ReservationsChangeEventArgs)
                return MustIgnoreCommand(command as ReservationsChangeEventArgs);
            throw new ArgumentException("Unknown command !");
        }

        // Checks if the specified command is synthetic (synthetic commands are ignored).
        private bool MustIgnoreCommand(ActivitiesChangeEventArgs e) {
            return e.Synthetic;
        }

        // Checks if the specified command is synthetic (synthetic commands are ignored).
        private bool MustIgnoreCommand(ResourcesChangeEventArgs e) {
            return e.Synthetic;
        }

        // Checks if the specified command is synthetic (synthetic commands are ignored).
        private bool MustIgnoreCommand(ConstraintsChangeEventArgs e) {
            return e.Synthetic;
        }

        // Checks if the specified command is synthetic (synthetic commands are ignored).
        private bool MustIgnoreCommand(ReservationsChangeEventArgs e) {
            return e.Synthetic;
        }

        // Returns true if the specified command can be undone. 
        protected virtual bool IsUndoable(object command) {
            if (command is ActivitiesChangeEventArgs)
                return IsUndoable(command as ActivitiesChangeEventArgs);
            if (command is ResourcesChangeEventArgs)
                return IsUndoable(command as ResourcesChangeEventArgs);
            if (command is ConstraintsChangeEventArgs)
                return IsUndoable(command as ConstraintsChangeEventArgs);
            if (command is ReservationsChangeEventArgs)
                return IsUndoable(command as ReservationsChangeEventArgs);
            throw new ArgumentException("Unknown command !");
        }

        // Returns true if the specified command can be undone. 
        private bool IsUndoable(ActivitiesChangeEventArgs e) {
            return e.Action != ActivitiesAction.Reset;
        }

        // Returns true if the specified command can be undone. 
        private bool IsUndoable(ResourcesChangeEventArgs e) {
            return e.Action != ResourcesAction.Reset;
        }

        // Returns true if the specified command can be undone. 
        private bool IsUndoable(ConstraintsChangeEventArgs e) {
            return e.Action != ConstraintsAction.Reset;
        }

        // Returns true if the specified command can be undone. 
        private bool IsUndoable(ReservationsChangeEventArgs e) {
            return e.Action != ReservationsAction.Reset;
        }

        // Undoes the specified gantt command.
        protected virtual void UndoCommand(object command) {
            if (command is ActivitiesChangeEventArgs) {
                UndoActivitiesCommand(command as ActivitiesChangeEventArgs);
                return;
            }
            if (command is ResourcesChangeEventArgs) {
                UndoResourcesCommand(command as ResourcesChangeEventArgs);
                return;
            }
            if (command is ConstraintsChangeEventArgs) {
                UndoConstraintsCommand(command as ConstraintsChangeEventArgs);
                return;
            }
            if (command is ReservationsChangeEventArgs) {
                UndoReservationsCommand(command as ReservationsChangeEventArgs);
                return;
            }
            throw new ArgumentException("Unknown command !");
        }

        // Undoes the specified gantt command.
        private void UndoActivitiesCommand(ActivitiesChangeEventArgs e) {
            switch (e.Action) {
            case ActivitiesAction.PropertyChange:
                SetPropertyValue(e.Activity, e.Property, e.OldValue);
                return;
            case ActivitiesAction.Add: {
                    // A null activity means the change was made at the top level of the model.
                    IActivityCollection list = (e.Activity == null) ? GanttModel.Activities : e.Activity.ChildActivities;
                    // This removes the added block of length Children.Length that begins at Index.
                    list.RemoveRange(e.Index, e.Children.Length);
                    return;
                }
            case ActivitiesAction.Delete: {
                    IActivityCollection list = (e.Activity == null) ? GanttModel.Activities : e.Activity.ChildActivities;
                    list.InsertRange(e.Index, e.Children);
                    return;
                }
            case ActivitiesAction.Move: {
                    // This moves the activity back to where it was. The resulting Move event is
                    // caught as the inverse.
                    GanttModel.MoveActivity(e.Activity, e.OldParent, e.OldIndex);
                    return;
                }
            default:
                // Actions not handled here, Reset among them, have nothing to replay.
                return;
            }
        }

        // Undoes the specified gantt command.
        private void UndoResourcesCommand(ResourcesChangeEventArgs e) {
            switch (e.Action) {
            case ResourcesAction.PropertyChange:
                SetPropertyValue(e.Resource, e.Property, e.OldValue);
                return;
            case ResourcesAction.Add: {
                    IResourceCollection list = (e.Resource == null) ? GanttModel.Resources : e.Resource.ChildResources;
                    list.RemoveRange(e.Index, e.Children.Length);
                    return;
                }
            case ResourcesAction.Delete: {
                    IResourceCollection list = (e.Resource == null) ? GanttModel.Resources : e.Resource.ChildResources;
                    list.InsertRange(e.Index, e.Children);
                    return;
                }
            case ResourcesAction.Move: {
                    GanttModel.MoveResource(e.Resource, e.OldParent, e.OldIndex);
                    return;
                }
            default:
                return;
            }
        }

        // Undoes the specified gantt command.
        private void UndoConstraintsCommand(ConstraintsChangeEventArgs e) {
            switch (e.Action) {
            case ConstraintsAction.PropertyChange:
                SetPropertyValue(e.Constraint, e.Property, e.OldValue);
                return;
            case ConstraintsAction.Add: {
                    GanttModel.Constraints.RemoveRange(e.Constraints);
                    return;
                }
            case ConstraintsAction.Delete: {
                    GanttModel.Constraints.AddRange(e.Constraints);
                    return;
                }
            default:
                return;
            }
        }

        // Undoes the specified gantt command.
        private void UndoReservationsCommand(ReservationsChangeEventArgs e) {
            switch (e.Action) {
            case ReservationsAction.PropertyChange:
                SetPropertyValue(e.Reservation, e.Property, e.OldValue);
                return;
            case ReservationsAction.Add: {
                    GanttModel.Reservations.RemoveRange(e.Reservations);
                    return;
                }
            case ReservationsAction.Delete: {
                    GanttModel.Reservations.AddRange(e.Reservations);
                    return;
                }
            default:
                return;
            }
        }

        // Occurs when commands have been added or removed from the undo/redo manager.
        [Category("Data")]
        [Description("Occurs when commands have been added or removed from the undo/redo manager.")]
        public event EventHandler UndoRedoChanged;

        // Raises the UndoRedoChanged event.
        protected virtual void OnUndoRedoChanged(EventArgs e) {
            if (UndoRedoChanged != null)
                UndoRedoChanged(this, e);
        }

        // Gets or sets the maximum number of commands kept in the undo history.
        internal int Limit {
            get { return _limit; }
            set {
                // Shrinking the limit trims the history at once. Whole macros are removed, so the
                // count may fall below the limit.
                _limit = value;
                if (_undo.Count > _limit) {
                    TrimToLimit();
                }
            }
        }

        // Indicates whether this undo manager has at least one command to undo.
        [Browsable(false)]
        public bool CanUndo {
            get { return _undo.Count != 0; }
        }

        // Indicates whether this undo manager has at least one command to redo.
        [Browsable(false)]
        public bool CanRedo {
            get { return _redo.Count != 0; }
        }

        // Gets or sets the gantt data model that this manager is listening to.
        [DefaultValue(null)]
        [Description("The Gantt data model to listen to.")]
        [Category("Data")]
        public IGanttModel GanttModel {
            get { return _model; }
            set {
                // Setting the same model again keeps the history. Any change of model wipes both
                // histories.
                if (_model != value) {
                    ResetUndoCommands();
                    ResetRedoCommands();
                    if (_model != null) {
                        UnRegisterUndoManager(this);
                        Disconnect(_model);
                    }
                    _model = value;
                    if (_model != null) {
                        Connect(_model);
                        RegisterUndoManager(this);
                    }
                    OnUndoRedoChanged(EventArgs.Empty);
                }
            }
        }

        // Determines if we are currently building an undo command (in a macro).
        [Browsable(false)]
        public bool IsInMacro {
            get { return _inMacro != 0; }
        }

        // Starts building an undo command by grouping everything that happens until the
        // next call to EndMacro() into a single undoable command.
        public void BeginMacro() {
            if (_inMacro == 0) {
                // Only the outermost BeginMacro adds a marker, so nested macros form one undo
                // step.
                PushUndoCommand(_BeginMacro);
            }
            _inMacro++;
        }

        // Ends an undo command macro initiated by a call to BeginMacro.
        public void EndMacro() {
            if (!IsInMacro)
                throw new InvalidOperationException("Undo manager not in macro mode !");
            _inMacro--;
            if (_inMacro == 0) {
                _macroCommand = null;
                _stopRecording = false;
                // Check for empty macros, and don't record them.
                if (PeekUndoCommand() != _BeginMacro) {
                    PushUndoCommand(_EndMacro);
                } else {
                    // Cancel the macro we just started.
                    PopUndoCommand();
                }
                TrimToLimit();
                OnUndoRedoChanged(EventArgs.Empty);
            }
        }

        // Undoes the next command in the undo history.
        public void Undo() {
            if (IsInMacro)
                throw new InvalidOperationException("Cannot undo : Undo manager is in macro mode !");
            // A null result means there is nothing to undo. This relies on model events never
            // being null.
            object command = PopUndoCommand();
            if (command == null) {
                return;
            }
            UndoManagerState save = _state;
            _state = UndoManagerState.Undo;
            if (command == _EndMacro) {
                // there's a macro; execute until BeginMacro found
                PushRedoCommand(command);
                command = PopUndoCommand();
                while (command != _BeginMacro) {
                    UndoCommand(command);
                    command = PopUndoCommand();
                }
                PushRedoCommand(command);
            } else {
                UndoCommand(command);
            }
            _state = save;
            OnUndoRedoChanged(EventArgs.Empty);
        }

        // Redoes the next command in the undo history.
        public void Redo() {
            if (IsInMacro)
                throw new InvalidOperationException("Cannot redo : Undo manager is in macro mode !");
            object command = PopRedoCommand();
            if (command == null)
                return;
            UndoManagerState save = _state;
            _state = UndoManagerState.Redo;
            if (command == _BeginMacro) {
                // there's a macro; execute until EndMacro found
                PushUndoCommand(command);
                command = PopRedoCommand();
                while (command != _EndMacro) {
                    // Replaying the inverse events from redo is how the original changes are
                    // applied again.
                    UndoCommand(command);
                    command = PopRedoCommand();
                }
                PushUndoCommand(command);
            } else {
                UndoCommand(command);
            }
            _state = save;
            OnUndoRedoChanged(EventArgs.Empty);
        }

        // Resets the undo/redo history.
        public void Reset() {
            ResetUndoCommands();
            ResetRedoCommands();
            _inMacro = 0;
            _stopRecording = false;
            _state = UndoManagerState.Record;
            _macroCommand = null;
            OnUndoRedoChanged(EventArgs.Empty);
        }

        // Rollbacks the current macro if this undo manager is in a macro. 
        // @exception InvalidOperationException the undo manager is not in macro (see IsInMacro).
        public void RollbackMacro() {
            if (!IsInMacro)
                throw new InvalidOperationException("Cannot roll back macro : Undo manager is not in macro mode !");
            UndoManagerState save = _state;
            _state = UndoManagerState.Rollback;
            object command = PopUndoCommand();
            // This assumes the begin marker is still in the list, which holds because trimming is
            // deferred inside a macro.
            while (command != _BeginMacro) {
                UndoCommand(command);
                command = PopUndoCommand();
            }
            // This leaves the macro no matter how deeply it was nested. Redo is not touched,
            // because the changes are only reverted.
            _inMacro = 0;
            _macroCommand = null;
            _stopRecording = false;
            _state = save;
            OnUndoRedoChanged(EventArgs.Empty);
        }
    }
}

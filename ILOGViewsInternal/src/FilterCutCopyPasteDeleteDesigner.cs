/*
 * A design-time component designer that disables the Copy, Cut, Paste and Delete commands while
 * its component is the primary selection. Initialize gets the selection and behavior services and
 * creates one behavior. It then subscribes to SelectionChanged. On each change, the behavior is
 * pushed onto the BehaviorService when the component becomes the primary selection and popped
 * otherwise. _behaviorPushed keeps pushes and pops balanced. Dispose pops the behavior and
 * unsubscribes before it drops the service references.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace ILOG.Views.Internal
{
	/// <summary>
	/// A component designer that ignores Copy, Cut, Delete,
    /// Paste Menu Commands
	/// </summary>
	/// 
    internal class FilterCutCopyPasteDeleteDesigner : ComponentDesigner
	{
        // Methods

        #region Constructors

        public FilterCutCopyPasteDeleteDesigner() {   
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// We dispose our resources.
        /// </summary>
        /// <param name="disposing">To be supplied.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                // Must run before the service fields are cleared, because popping goes through
                // _behaviorService.
                PopBehavior();
                if ( ! ( _selectionService == null ))
                {
                    // A new delegate with the same target and method removes the earlier
                    // subscription, because delegates compare by target and method.
                    _selectionService.SelectionChanged -= 
                        new EventHandler(selectionService_SelectionChanged);
                }

                _selectionService = null;
                _behaviorService = null;
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// We initialize this designer.
        /// </summary>
        /// <param name="component">The first created component.</param>
        public override void Initialize( IComponent component ) 
        {
            base.Initialize( component );
            // Without a site no services are available, so the designer stays inactive and never
            // pushes a behavior.
            if( component.Site != null )
            {
                _selectionService = GetService( 
                    typeof(System.ComponentModel.Design.ISelectionService)  )
                    as ISelectionService;
                _behaviorService = GetService (typeof(BehaviorService))
                    as BehaviorService;
                // Both services are needed. If either is missing, no behavior is created and no
                // selection events are handled.
                if ( _behaviorService != null && _selectionService != null )
                {
                    // Passing true lets the base Behavior defer to the behavior beneath it.
                    // FindCommand relies on that through its base call.
                    _behavior = new FilterCutCopyPasteDeleteBehavior(
						true, _behaviorService );
                    // Applies the initial state, in case the component is already the primary
                    // selection when the designer starts.
                    UpdateBehavior();
                    _selectionService.SelectionChanged += 
                        new EventHandler(selectionService_SelectionChanged);
                }
            }
        }

        #endregion

        #region Private methods
	
        // Pops the behavior
        [SuppressMessage("Microsoft.Security", "CA2124:WrapVulnerableFinallyClausesInOuterTry", Justification = "ILOG: don't new how fix that, see CA2106")]
        private void PopBehavior()
        {
            // Does nothing when not pushed, so repeated changes of selection away from the
            // component do not pop unrelated behaviors.
            if ( _behaviorPushed )
            {
                try 
                {
                    _behaviorService.PopBehavior( (Behavior)_behavior );
                }
                finally 
                {
                    // The flag is cleared even if the pop throws, so the designer never tries to
                    // pop the same behavior twice.
                    _behaviorPushed = false;
                }
            }
        }

        // Pushes the behavior
        [SuppressMessage("Microsoft.Security", "CA2124:WrapVulnerableFinallyClausesInOuterTry", Justification = "ILOG: don't new how fix that, see CA2106")]
        private void PushBehavior()
        {
            if ( ! _behaviorPushed )
            {
                try 
                {
                    _behaviorService.PushBehavior( (Behavior)_behavior );
                }
                finally
                {
                    // The flag is set even if the push throws, so the next call will try to pop
                    // it.
                    _behaviorPushed = true;
                }
            }
        }

        // Selection has changed
        private void selectionService_SelectionChanged( object sender, 
                                                        EventArgs e )
        {
            UpdateBehavior();
        }

        // Update behavior state
        private void UpdateBehavior()
        {
            if ( _selectionService != null )
            {
                // Only the primary selection counts. Selecting several components with another one
                // as primary pops the behavior.
                if ( _selectionService.PrimarySelection != null &&
                    Component.Equals( 
                    _selectionService.PrimarySelection ) )
                    PushBehavior();
                else
                    PopBehavior();
            }
        }

        // Inner behavior class

        public class  FilterCutCopyPasteDeleteBehavior : 
                                                      Behavior
        {
            public FilterCutCopyPasteDeleteBehavior( 
                bool callParentBehavior,
                BehaviorService behaviorService ) : 
                base( callParentBehavior, behaviorService )
            {
            }

            public override MenuCommand  FindCommand(CommandID commandId)
            {
                // Commands are matched on both ID and group Guid, because a command ID alone is
                // unique only within its group.
                if ( commandId.ID  == StandardCommands.Copy.ID && 
                    commandId.Guid == StandardCommands.Copy.Guid
                    )
                {
                    // Returns a disabled command whose handler does nothing, so the Copy command
                    // has no effect even if it is invoked.
                    MenuCommand c = new MenuCommand( new EventHandler(
                        handler), StandardCommands.Copy );
                    c.Enabled = false;
                    return c;
                }
                if ( commandId.ID  == StandardCommands.Paste.ID && 
                    commandId.Guid == StandardCommands.Paste.Guid
                    )
                {
                    MenuCommand c = new MenuCommand( new EventHandler(
                        handler), StandardCommands.Paste );
                    c.Enabled = false;
                    return c;
                }
                if ( commandId.ID  == StandardCommands.Delete.ID && 
                    commandId.Guid == StandardCommands.Delete.Guid
                    )
                {
                    MenuCommand c = new MenuCommand( new EventHandler(
                        handler), StandardCommands.Delete );
                    c.Enabled = false;
                    return c;
                }
                if ( commandId.ID  == StandardCommands.Cut.ID && 
                    commandId.Guid == StandardCommands.Cut.Guid
                    )
                {
                    MenuCommand c = new MenuCommand( new EventHandler(
                        handler), StandardCommands.Cut );
                    c.Enabled = false;
                    return c;
                }
                
                // Every other command falls through to the base Behavior, and so to the behaviors
                // beneath it.
                return base.FindCommand (commandId);
            }
            
            private void handler( Object sender,
                EventArgs e)
            {
                // do nothing
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Created once in Initialize and then pushed and popped repeatedly. It stays null when
        /// either service is missing.
        /// </summary>
        private FilterCutCopyPasteDeleteBehavior _behavior;
        /// <summary>
        /// True while the behavior is on the BehaviorService stack, as this designer sees it.
        /// </summary>
        private bool _behaviorPushed;
        private BehaviorService _behaviorService;  
        /// <summary>
        /// Kept so Dispose can unsubscribe from SelectionChanged.
        /// </summary>
        private ISelectionService _selectionService;

        #endregion
	}
}

/*
 * Adds a "Configure Adapter..." smart-tag action to a GenericGanttModelAdapter at design time.
 * ActionLists builds the action list on first request. Choosing the action opens
 * ConfigureAdapterDialog on the adapter. When the dialog closes with OK, its changes are applied
 * inside a designer transaction, between component-changing and component-changed notifications.
 */
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms.Design;

using System.ComponentModel.Design;

namespace ILOG.Views.Gantt.Data.Design {
    class GenericGanttModelAdapterDesigner : ComponentDesigner {

        private DesignerActionListCollection actionLists;

        internal class GenericModelAdapterActionList : DesignerActionList {
            GenericGanttModelAdapter adapter;
            ComponentDesigner designer;

            public GenericModelAdapterActionList(GenericGanttModelAdapter adapter, ComponentDesigner designer)
                : base(adapter) {
                this.adapter = adapter;
                this.designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems() {
                DesignerActionItemCollection items = new DesignerActionItemCollection();
                // The item finds the private ConfigureAdapter method by its name string, so
                // renaming the method breaks the action. The last argument also lists the action
                // as a designer verb, and "All" is its category.
                items.Add(new DesignerActionMethodItem(this, "ConfigureAdapter", "Configure Adapter...", "All", true));
                return items;
            }


            void ConfigureAdapter() {
                ConfigureAdapterDialog dialog = new ConfigureAdapterDialog(adapter);
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
                    // With no host there is no transaction, but the change events are still raised
                    // so the designer saves the change.
                    DesignerTransaction transaction = (host != null) ? host.CreateTransaction("Configure Adapter...") : null;

                    IComponentChangeService cs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                    if (cs != null) {
                        // The member is null, meaning the whole component is changing.
                        cs.OnComponentChanging(Component, null);
                    }
                    try {
                        // ApplyChanges runs after OnComponentChanging and before
                        // OnComponentChanged, the order the change service needs to see the
                        // adapter before and after the edit.
                        dialog.ApplyChanges();
                        if (cs != null) {
                            cs.OnComponentChanged(Component, null, null, null);
                        }
                        if (transaction != null) {
                            // Commit is reached only when ApplyChanges and the change notification
                            // both succeed.
                            transaction.Commit();
                        }
                    }
                    finally {
                        // If ApplyChanges throws, Commit is never reached and the transaction is
                        // cancelled.
                        if (transaction != null && !transaction.Committed) {
                            transaction.Cancel();
                        }
                    }
                }
            }
        }

        public override DesignerActionListCollection ActionLists {
            get {
                if (actionLists == null) {
                    actionLists = new DesignerActionListCollection();
                    // The action list is built once per designer and reused afterward.
                    actionLists.Add(new GenericModelAdapterActionList((GenericGanttModelAdapter)Component, this));
                }
                return actionLists;
            }
        }
    }
}

/*
 * Extends the base designer's associated components with the load chart's sited time grids, so
 * design-time operations on the chart also reach those grids.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ILOG.Views;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Windows.Forms.Design {
    internal class LoadChartDesigner : ControlDesigner {
        public LoadChartDesigner() {
        }

        public override ICollection AssociatedComponents {
            get {
                ArrayList ac = new ArrayList();
                ICollection c = base.AssociatedComponents;
                if (c != null)
                    ac.InsertRange(0, c);
                LoadChart lc = Control as LoadChart;
                foreach(TimeGrid tg in lc.TimeGrids) {
                    // Time grids without a site are left out.
                    if (tg.Site != null)
                        ac.Add(tg);
                }
                return ac;
            }
        }

        protected override void PostFilterProperties(IDictionary props) {
            base.PostFilterProperties(props);
        }
    }
}

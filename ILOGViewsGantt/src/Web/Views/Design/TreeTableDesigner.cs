using System.ComponentModel;
using System.Web.UI.Design;

namespace ILOG.Views.Web.UI.Design
{
    /// <summary>
    /// Designer of the Web tables: the design surface shows the picture of the table.
    /// </summary>
    public class TreeTableDesigner : ControlDesigner
    {
        /// <summary>
        /// The picture is made once the page designer has loaded, since the model of the table is
        /// looked up among the other components of the page.
        /// </summary>
        public TreeTableDesigner()
        {
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);
        }

        /// <summary>
        /// Ends the initialization of the wrapped table, which no page life cycle ends in the
        /// designer.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            TreeTable table = component as TreeTable;
            if (table != null && table.InnerControl.IsInitializing())
            {
                table.InnerControl.EndInit();
            }
        }
    }
}

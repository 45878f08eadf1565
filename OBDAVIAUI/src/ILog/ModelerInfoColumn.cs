using System.Drawing;
using System.Text;
using ILOG.Views.Gantt.Windows.Forms;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog
{
    /// <summary>
    /// The first column of the schedule table. The status icon itself is drawn by the view
    /// (DrawGanttTableCell); this column gives the modeler's status, errors and warnings as the
    /// cell's tooltip.
    /// </summary>
    public class ModelerInfoColumn : InfoColumn
    {
        private ResourceTable resourceTable;

        /// <summary>The table whose rows this column describes.</summary>
        public ResourceTable ResourceTable
        {
            get { return resourceTable; }
            set { resourceTable = value; }
        }

        protected override Image[] GetResourceImages(ILOG.Views.Gantt.Data.IResource resource)
        {
            return new Image[0];
        }

        public override bool ShouldShowToolTip(int rowIndex, Point p)
        {
            return GetModeler(rowIndex) != null;
        }

        public override string GetToolTipValue(int rowIndex, Point p)
        {
            Modeler modeler = GetModeler(rowIndex);
            if (modeler == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(modeler.Status);
            if (modeler.Explanation.Length > 0)
                sb.Append("\n").Append(modeler.Explanation);
            if (modeler.NeedsAttention && modeler.Errors.Length > 0)
                sb.Append("\n").Append(modeler.Errors);
            if (modeler.HasWarnings && modeler.Warnings.Length > 0)
                sb.Append("\n").Append(modeler.Warnings);
            return sb.ToString();
        }

        private Modeler GetModeler(int rowIndex)
        {
            if (resourceTable == null || rowIndex < 0)
                return null;
            ModelerResource resource = resourceTable.GetValueAt(rowIndex) as ModelerResource;
            return resource == null ? null : resource.Modeler;
        }
    }
}

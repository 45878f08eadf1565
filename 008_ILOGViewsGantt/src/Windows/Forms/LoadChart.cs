using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;

using ILOG.Views;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms {
}

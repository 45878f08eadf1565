/*
 * Designer for the time grid that adds nothing of its own and takes all its behavior from its base
 * designer.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.Caching;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Internal;


namespace ILOG.Views.Gantt.Windows.Forms.Design {
  class TimeGridDesigner : FilterCutCopyPasteDeleteDesigner {

    /// <summary>
    /// Designer constructor.
    /// </summary>
    public TimeGridDesigner () {
    }

  }

}

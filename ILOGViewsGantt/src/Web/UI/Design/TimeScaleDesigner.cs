/*
 * Turns the designed time scale's Rows collection into HTML text, which the designer returns as
 * the control's persisted inner content.
 */
namespace ILOG.Views.Gantt.Web.UI.Design
{
    using Microsoft.Win32 ;
    using System.ComponentModel ;
    using System.ComponentModel.Design ;
    using System.IO;
    using System.Web.UI.Design;
    using System.Web.UI;
    using ILOG.Views.Internal;

    class TimeScaleDesigner : TimeControlDesigner
    {
        public override string GetPersistenceContent()
        {
            // The writer chain is an HtmlTextWriter over a StringWriter, so whatever
            // WriteCollection writes ends up in the string returned below.
            TimeScale ts = Component as TimeScale;
            StringWriter sw = new StringWriter();
            HtmlTextWriter hc = new HtmlTextWriter(sw);
            PropertyDescriptorUtil.WriteCollection(hc, ts, "Rows");
            return sw.ToString();
        }
    }
}

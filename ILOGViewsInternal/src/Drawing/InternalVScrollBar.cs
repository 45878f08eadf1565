/*
 * A vertical scroll bar hidden from the toolbox. On WM_CANCELMODE it releases mouse capture and
 * recreates its window handle instead of passing the message on.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace ILOG.Views.Internal.Drawing
{
    [ToolboxItem(false)]
    internal class InternalVScrollBar : VScrollBar
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 31 /* WM_CANCELMODE */)
            {
                Capture = false;
                RecreateHandle();
            }
            else
                base.WndProc(ref m);
        }
    }
}

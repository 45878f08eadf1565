using System.Drawing;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    /// <summary>
    /// The band along the bottom of the OBDAVIA views on which their command buttons sit: a
    /// plain panel with a separator line along its top edge.
    /// </summary>
    public class ButtonPanelBase : UserControl
    {
        public ButtonPanelBase()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.White;
            this.Size = new Size(600, 48);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, this.Width, 0);
        }
    }
}

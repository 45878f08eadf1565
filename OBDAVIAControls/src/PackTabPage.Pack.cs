using System;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI;

namespace OBDAVIA.Controls
{
  public partial class PackTabPage
  {
    private PackControl packControl1;

    /// <summary>The pack editor this page shows; its Schedule Job adds the pack to the schedule.</summary>
    public PackControl PackControl
    {
      get { return packControl1; }
    }

    /// <summary>
    /// Puts the pack editor on the page, on the first modeler of the list (the editor's printer
    /// selector changes it), with the saved auto-print choice. Its Close button closes the page.
    /// </summary>
    private void InitPackControl()
    {
      this.Text = "Pack";
      packControl1 = new PackControl();
      packControl1.Name = "packControl1";
      packControl1.Dock = DockStyle.Fill;
      this.Controls.Add(packControl1);

      packControl1.AutoPrint = autoPrint;
      OBDAVIA.Library.ModelerList modelers = ModelerMgr.Instance.Modelers;
      if (modelers.Count > 0)
        packControl1.Init(modelers[0]);
      packControl1.CloseEvent += new EventHandler(this.packControl1_CloseEvent);
    }

    private void packControl1_CloseEvent(object sender, EventArgs e)
    {
      if (FloatForm != null)
        FloatForm.Close();
      else if (TabParent != null)
        TabParent.TabPages.Remove(this);
    }
  }
}

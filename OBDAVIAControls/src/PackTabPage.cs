/*
 * Restores the pin state, floating-window placement and auto-print flag from PackSettings when
 * constructed, and writes them back as they change. Docking records the floating window's current
 * position and size, so the next construction reopens it there.
 */
using System;
using System.ComponentModel;

using System.Windows.Forms;

namespace OBDAVIA.Controls
{
  public partial class PackTabPage : OBDAVIA.UI.FloatTabPage
  {
    /// <summary>
    /// Set by each non-designer construction, so it refers to the most recently built page.
    /// </summary>
    public static PackTabPage Instance;

    private IContainer components = null;

    bool autoPrint;
    

    public PackTabPage()
    {

      InitializeComponent();

      // In the designer the constructor stops here, leaving Instance and the saved settings
      // untouched.
      if(LicenseManager.UsageMode == LicenseUsageMode.Designtime)
        return;

      Instance = this;

      Pinned = Properties.PackSettings.Default.TabPinned;

      FormStartPosition = Properties.PackSettings.Default.FloatFormStartPosition;
      // A saved location and size are reused only for Manual placement; otherwise the window opens
      // at its minimum size.
      if (FormStartPosition == System.Windows.Forms.FormStartPosition.Manual)
      {
        FormLocation = Properties.PackSettings.Default.FloatFormLocation;
        FormSize = Properties.PackSettings.Default.FloatFormSize;
      }
      else
        FormSize = FormMinimumSize;



      autoPrint = Properties.PackSettings.Default.AutoPrint;

      InitPackControl();


    }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackTabPage));
      this.SuspendLayout();

      this.ResumeLayout(false);

    }

    public bool AutoPrint
    {
      get { return autoPrint; }
      set 
      {
        
        // Updates the field and the stored setting in one assignment and saves right away.
        Properties.PackSettings.Default.AutoPrint = autoPrint = value;
        Properties.PackSettings.Default.Save();
        
      }
    }

    
    protected override void OnBeforeTabDock()
    {
      
      // Forces Manual placement so the location and size saved next are used when the window
      // floats again.
      Properties.PackSettings.Default.FloatFormStartPosition = FormStartPosition = FormStartPosition.Manual;
      Properties.PackSettings.Default.FloatFormLocation = FormLocation = FloatForm.Location;
      Properties.PackSettings.Default.FloatFormSize = FormSize = FloatForm.Size;

      Properties.PackSettings.Default.AutoPrint = autoPrint;

      Properties.PackSettings.Default.Save();

      TabParent.Focus();
    }

    protected override void OnPinClick(object sender, EventArgs e)
    {
      base.OnPinClick(sender, e);
      // The pin state is written to the settings here but saved only by a later Save call.
      Properties.PackSettings.Default.TabPinned = Pinned;
    }
  }
}

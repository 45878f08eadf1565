/*
 * Hosts the main scheduling screen and ties the sign-in state to its widgets. The constructor
 * subscribes to the login and logout events before calling Logout. On Load, an unauthenticated
 * user is sent to the login form, and the app quits if that form reports the screen should not be
 * shown. Only after that is the schedule view made visible. The three buttons open the job dialog
 * or the pack and jobs tabs.
 */
using OBDAVIA.Library;
using System;
using System.Windows.Forms;

using OBDAVIA.Utilities;

using ModelServerTypes;

using OBDAVIA.Library.Security;
using OBDAVIA.UI;

namespace OBDAVIA.Controls
{
  public partial class OBDAVIAMainView : UserControl
  {
    public OBDAVIAMainView()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      // Handlers are attached before Logout so that a logout event raised by that call already
      // updates the status text and buttons.
      OBDAVIAPrincipal.DoLoginEvent += new EventHandler(OBDAVIAPrincipal_DoLoginEvent);
      OBDAVIAPrincipal.DoLogoutEvent += new EventHandler(OBDAVIAPrincipal_DoLogoutEvent);

      OBDAVIAPrincipal.Logout();
      
    }

    #region Public Members

    public void InitModelStatus(IStatus modelServerStatus)
    {
      ModelerMgr.Instance.UseExistingModelStatus(modelServerStatus, false);

    }

    public void MergeMenu(MenuStrip mainMenu)
    {
      ToolStripManager.Merge(menuStrip1, mainMenu);
    }

    #endregion

    #region Private Members

    #region Events

    private void OBDAVIAPrincipal_DoLogoutEvent(object sender, EventArgs e)
    {
      toolStripStatusLabel2.Text = "Not logged in";

      // Both buttons use the same Job.CanAddObject permission check, so they are always enabled or
      // disabled together.
      btnScheduleJob.Enabled = OBDAVIA.Library.Job.CanAddObject();
      btnPackJob.Enabled = OBDAVIA.Library.Job.CanAddObject();
    }

    private string GetUserRoleString
    {
      get
      {
        // Roles are tested in a fixed order and the first match wins: a user in both Administrator
        // and Power User shows as Power User, and one in no listed role shows as Guest.
        if (Csla.ApplicationContext.User.IsInRole("Power User"))
          return "Power User";

        if (Csla.ApplicationContext.User.IsInRole("Administrator"))
          return "Administrator";

        if (Csla.ApplicationContext.User.IsInRole("User"))
          return "User";

        return "Guest";
      }
    }

    #endregion

    #endregion 
    
    public ScheduleView ScheduleView { get { return scheduleView1; } }
      
    private void OBDAVIAMainView_Load(object sender, EventArgs e)
    {
        // Returns early in the designer so the login form and Application.Exit never run there.
        if (DesignMode) return;

        // now show the login form
        bool shouldShow = true;
        if (!Csla.ApplicationContext.User.Identity.IsAuthenticated)
        {
            LoginForm.DoLogin(this, true, ref shouldShow);
            // The login form clears shouldShow to signal the screen should not open, and the whole
            // application exits.
            if (!shouldShow)
            {
                Application.Exit();
                return;
            }
        }

        if (AboutSplash.Instance.Visible)
        {
          AboutSplash.Instance.Invalidate();
          Application.DoEvents();
        }

        // show scheduler after login
        this.ScheduleView.Visible = true;
    }

    private void scheduleView1_DateTimeStatusEvent(object sender, DateTimeStatusEventArgs e)
    {
      // The label shows the short date, two spaces, then the long time.
      toolStripStatusLabel1.Text = e.DateTimeStatus.ToShortDateString() + "  " + e.DateTimeStatus.ToLongTimeString();
    }

    private void btnScheduleJob_Click(object sender, EventArgs e)
    {
      ScheduleView.ShowJobDialog();      
    }

    private void btnPackJob_Click(object sender, EventArgs e)
    {
      OBDAVIA.Controls.UIController.Instance.ShowPackTab();
    }

    private void btnJobs_Click(object sender, EventArgs e)
    {
      OBDAVIA.Controls.UIController.Instance.ShowJobsTab();
    }
  }
}

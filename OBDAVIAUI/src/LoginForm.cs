using System;
using System.Windows.Forms;
using OBDAVIA.Library.Security;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.UI
{
    /// <summary>
    /// Asks for a user name and password and logs the user in (OBDAVIAPrincipal.Login). A wrong
    /// pair is refused and the form stays open for another try.
    /// </summary>
    public partial class LoginForm : Form
    {
        public LoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the login form until the user logs in or gives up. With allowCancel the form has
        /// a Cancel button; shouldShow is cleared when the user cancelled, and kept when the
        /// login succeeded.
        /// </summary>
        public static void DoLogin(IWin32Window owner, bool allowCancel, ref bool shouldShow)
        {
            using (LoginForm form = new LoginForm())
            {
                form.btnCancel.Visible = allowCancel;
                form.ControlBox = allowCancel;
                if (AboutSplash.Instance.Visible)
                    AboutSplash.Instance.Hide();
                DialogResult result = owner != null ? form.ShowDialog(owner) : form.ShowDialog();
                if (result != DialogResult.OK)
                    shouldShow = false;
            }
        }

        /// <summary>Logs in with the entered name and password; false, with the reason shown
        /// on the form, when they are refused.</summary>
        public bool TryLogin()
        {
            lblMessage.Text = string.Empty;
            string username = txtUsername.Text.Trim();
            if (username.Length == 0)
            {
                lblMessage.Text = Properties.Resources.EnterUsername;
                return false;
            }
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                if (OBDAVIAPrincipal.Login(username, txtPassword.Text))
                    return true;
                lblMessage.Text = Properties.Resources.LoginFailed;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                lblMessage.Text = string.Format(Properties.Resources.LoginError, ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            txtPassword.SelectAll();
            txtPassword.Focus();
            return false;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (TryLogin())
                this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}

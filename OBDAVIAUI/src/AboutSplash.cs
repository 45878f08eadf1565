/*
 * Builds the startup splash: a fixed, borderless-caption white box centred on screen that shows
 * the product name and the executing assembly's version. One form is kept in a static field and
 * handed out by Instance, which makes a new form when none exists yet or the last one has been
 * disposed.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    /// <summary>
    /// The OBDAVIA splash: the product name and version, shown while the client starts. One
    /// instance for the process; the login form hides it.
    /// </summary>
    public class AboutSplash : Form
    {
        private static AboutSplash instance;
        private readonly Label lblTitle = new Label();
        private readonly Label lblVersion = new Label();

        public static AboutSplash Instance
        {
            get
            {
                // A disposed form can't be shown again, so a closed and disposed splash is
                // replaced by a fresh one.
                if (instance == null || instance.IsDisposed)
                    instance = new AboutSplash();
                return instance;
            }
        }

        /// <summary>
        /// Private, so every caller goes through Instance.
        /// </summary>
        private AboutSplash()
        {
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ClientSize = new Size(360, 140);
            this.BackColor = Color.White;
            this.Text = string.Empty;

            lblTitle.Text = "OBDAVIA";
            lblTitle.Font = new Font("Microsoft Sans Serif", 20F, FontStyle.Bold);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // Both labels span the full 360-pixel client width, so centred text is centred on the
            // form.
            lblTitle.SetBounds(0, 24, 360, 48);

            lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lblVersion.TextAlign = ContentAlignment.MiddleCenter;
            lblVersion.SetBounds(0, 84, 360, 24);

            this.Controls.Add(lblTitle);
            this.Controls.Add(lblVersion);
        }
    }
}

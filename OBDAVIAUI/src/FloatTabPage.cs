using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    /// <summary>
    /// A tab page that is shown either docked in its TabParent (pinned) or in a form of its own
    /// (floating). The Pin button moves it between the two. Derived pages keep the state in their
    /// FloatTabPageSettings: OnBeforeTabDock is called, with the floating form still open, just
    /// before the page docks, and OnPinClick after each Pin click.
    /// </summary>
    public class FloatTabPage : TabPage
    {
        private bool pinned;
        private FormStartPosition formStartPosition = FormStartPosition.CenterParent;
        private Point formLocation = Point.Empty;
        private Size formSize;
        private Size formMinimumSize = new Size(720, 640);
        private Form floatForm;
        private TabControl tabParent;
        private readonly CheckBox pinButton = new CheckBox();

        public FloatTabPage()
        {
            formSize = formMinimumSize;
            pinButton.Appearance = Appearance.Button;
            pinButton.Text = "Pin";
            pinButton.AutoSize = true;
            pinButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pinButton.Click += new EventHandler(this.OnPinClick);
            pinButton.Visible = false;
            this.Controls.Add(pinButton);
            this.Layout += new LayoutEventHandler(this.PlacePinButton);
        }

        /// <summary>True when the page is docked in TabParent rather than floating.</summary>
        public bool Pinned
        {
            get { return pinned; }
            set { pinned = value; pinButton.Checked = value; }
        }

        public FormStartPosition FormStartPosition
        {
            get { return formStartPosition; }
            set { formStartPosition = value; }
        }

        public Point FormLocation
        {
            get { return formLocation; }
            set { formLocation = value; }
        }

        public Size FormSize
        {
            get { return formSize; }
            set { formSize = value; }
        }

        public Size FormMinimumSize
        {
            get { return formMinimumSize; }
            set { formMinimumSize = value; }
        }

        /// <summary>The form the page floats in; null while docked.</summary>
        public Form FloatForm
        {
            get { return floatForm; }
        }

        /// <summary>The tab control the page docks into. Without one the page always floats.</summary>
        public TabControl TabParent
        {
            get { return tabParent; }
            set { tabParent = value; pinButton.Visible = value != null; }
        }

        /// <summary>Brings the page up: selected in TabParent when pinned, else in its form.</summary>
        public void ShowPage()
        {
            if (pinned && tabParent != null)
            {
                Dock();
                tabParent.SelectedTab = this;
            }
            else
            {
                Float();
                floatForm.Activate();
            }
        }

        /// <summary>Called just before the page goes from its floating form into TabParent.</summary>
        protected virtual void OnBeforeTabDock()
        {
        }

        protected virtual void OnPinClick(object sender, EventArgs e)
        {
            Pinned = !pinned;
            ShowPage();
        }

        private void Dock()
        {
            if (floatForm != null)
            {
                OnBeforeTabDock();
                Form form = floatForm;
                floatForm = null;
                MoveControls(form, this);
                form.FormClosing -= new FormClosingEventHandler(this.FloatForm_FormClosing);
                form.Close();
                form.Dispose();
            }
            if (!tabParent.TabPages.Contains(this))
                tabParent.TabPages.Add(this);
        }

        private void Float()
        {
            if (tabParent != null && tabParent.TabPages.Contains(this))
                tabParent.TabPages.Remove(this);
            if (floatForm != null)
                return;

            floatForm = new Form();
            floatForm.Text = this.Text;
            floatForm.ShowInTaskbar = false;
            floatForm.MinimumSize = formMinimumSize;
            floatForm.StartPosition = formStartPosition;
            if (formStartPosition == FormStartPosition.Manual)
                floatForm.Location = formLocation;
            floatForm.Size = formSize;
            floatForm.FormClosing += new FormClosingEventHandler(this.FloatForm_FormClosing);
            MoveControls(this, floatForm);
            Form owner = tabParent != null ? tabParent.FindForm() : null;
            if (owner != null)
                floatForm.Show(owner);
            else
                floatForm.Show();
        }

        /// <summary>Closing the floating form keeps its bounds for the next time and takes the
        /// page's controls back.</summary>
        private void FloatForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Form form = (Form)sender;
            formStartPosition = FormStartPosition.Manual;
            formLocation = form.Location;
            formSize = form.Size;
            if (floatForm == form)
            {
                floatForm = null;
                MoveControls(form, this);
            }
        }

        private static void MoveControls(Control from, Control to)
        {
            Control[] controls = new Control[from.Controls.Count];
            from.Controls.CopyTo(controls, 0);
            from.SuspendLayout();
            to.SuspendLayout();
            foreach (Control control in controls)
                to.Controls.Add(control);
            to.ResumeLayout(true);
            from.ResumeLayout(false);
        }

        private void PlacePinButton(object sender, LayoutEventArgs e)
        {
            Control host = pinButton.Parent ?? this;
            pinButton.Location = new Point(Math.Max(0, host.ClientSize.Width - pinButton.Width - 4), 4);
            pinButton.BringToFront();
        }
    }
}

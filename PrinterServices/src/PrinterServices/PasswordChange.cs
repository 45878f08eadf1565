/*
 * Shows a dialog for entering a new password twice and, optionally, the current one, and exposes
 * the new value through NewPassword. The caller sets CurrentPassword and DefaultPassword before
 * showing it. The OK button does not close the form on its own. Its click handler runs both
 * validators and sets DialogResult to OK only when both pass. Each validator marks its own text
 * box through a separate ErrorProvider and, on failure, clears that box and moves focus to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace PrinterServices
{
    /// <summary>
    /// Provides a simple capture dialog for 
    /// modeler's new password
    /// </summary>
    public class PasswordChange : commonnet.DialogFormBase
    {
        /// <summary>
        /// Both stored passwords are set through write-only properties, and the entered old
        /// password may match either one.
        /// </summary>
        private string _curPassword;
        private string _defPassword;
        /// <summary>
        /// False when the old-password row is hidden, which makes ValidateOldPW always pass.
        /// </summary>
        private bool _useOldPW;

        private ResourceManager _rmApp;
        /// <summary>
        /// Supplies the text of both validation error messages.
        /// </summary>
        private ResourceManager _rmStr;

        private commonnet.ClippedPanel groupBox1;
        private Label lblOldPassword;
        private Label lblNewPassword1;
        private Label lblNewPassword2;
        private TextBox txtOldPassword;
        private TextBox txtNewPassword1;
        private TextBox txtNewPassword2;
        private ErrorProvider errorCurrent;
        private ErrorProvider errorNew;
        private IContainer components;

        /// <summary>
        /// initialize the new password dialog
        /// </summary>
        /// <param name="hideOldPassword">if true, hides controls that allow user to enter old password</param>
        public PasswordChange(bool hideOldPassword)
        {
            InitializeComponent();

            // Same button layout as ModelerTime: Cancel's right edge meets the group box's right
            // edge and OK is placed left of it with a gap equal to the group box's X.
            Size gbsize = groupBox1.Size;

            Point grpLoc = groupBox1.Location;
            Size btnSize = bcCancel.Size;
            Point loc = bcCancel.Location;

            int workingX = grpLoc.X - btnSize.Width;
            loc.X = gbsize.Width + workingX;
            bcCancel.Location = loc;


            btnSize = bcOK.Size;
            Point loc2 = bcOK.Location;
            Point loc3 = bcCancel.Location;

            int workingX2 = loc3.X - btnSize.Width;
            loc2.X = workingX2 - grpLoc.X;
            bcOK.Location = loc2;


            _rmApp = commonnet.RaldezaUtil.GetApplicationResources();
            _rmStr = commonnet.RaldezaUtil.GetStringResources();

            _curPassword = "";
            _defPassword = "";

            if (hideOldPassword)
            {
                _useOldPW = false;
                lblOldPassword.Visible = false;
                txtOldPassword.Visible = false;

                Control[] controls = { lblNewPassword1, lblNewPassword2, txtNewPassword1, txtNewPassword2 };
                Control[] others = { groupBox1, this };

                // Each new-password row moves up by the old-password label's height, and the group
                // box and the form shrink by the same amount; with a 13-pixel label, a text box at
                // Y 60 moves to 47.
                Size delta = lblOldPassword.Size;
                Point p1 = new Point();
                Size s1 = new Size();

                for (int i = 0; i < controls.Length; i++)
                {
                    Control c = controls[i];
                    p1 = c.Location;
                    p1.Y = p1.Y - delta.Height;
                    c.Location = p1;
                }

                for (int i = 0; i < others.Length; i++)
                {
                    Control c = others[i];
                    s1 = c.Size;
                    s1.Height = s1.Height - delta.Height;
                    c.Size = s1;
                }
            }
            else
            {
                _useOldPW = true;
            }
        }

        public string CurrentPassword
        {
            set { _curPassword = value; }
        }

        public string DefaultPassword
        {
            set { _defPassword = value; }
        }

        /// <summary>
        /// Returns the first entry box, which matches the confirmation only after ValidateNewPW has
        /// passed.
        /// </summary>
        public string NewPassword
        {
            get { return txtNewPassword1.Text; }
        }

        private bool ValidateOldPW()
        {
            bool ret = true;
            // Passes when the old row is hidden or the text exactly equals either stored password;
            // the comparison is ordinal and case-sensitive.
            if (_useOldPW && !txtOldPassword.Text.Equals(_curPassword) && !txtOldPassword.Text.Equals(_defPassword))
            {
                ret = false;
                errorCurrent.SetIconAlignment(txtOldPassword, ErrorIconAlignment.MiddleLeft);
                errorCurrent.SetIconPadding(txtOldPassword, 4);
                errorCurrent.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
                errorCurrent.SetError(txtOldPassword, _rmStr.GetString("IncorrectPassword"));
                txtOldPassword.Text = "";
                txtOldPassword.Focus();
            }
            else
            {
                errorCurrent.SetError(txtOldPassword, "");
            }

            return ret;
        }


        private bool ValidateNewPW()
        {
            bool ret = true;

            String newpass1 = txtNewPassword1.Text;
            String newpass2 = txtNewPassword2.Text;

            // On mismatch only the confirmation box is cleared; the first box keeps its text.
            if (!newpass1.Equals(newpass2))
            {
                ret = false;
                errorNew.SetIconAlignment(txtNewPassword2, ErrorIconAlignment.MiddleLeft);
                errorNew.SetIconPadding(txtNewPassword2, 4);
                errorNew.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
                errorNew.SetError(txtNewPassword2, _rmStr.GetString("PasswordChange.ConfirmedPasswordMismatch"));
                txtNewPassword2.Text = "";
                txtNewPassword2.Focus();
            }
            else
            {
                errorNew.SetError(txtNewPassword2, "");
            }

            return ret;
        }

        /// <summary>
        /// Setting bcOK's DialogResult to None here leaves closing the form to bcOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PasswordChange));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.lblNewPassword1 = new Label();
            this.txtNewPassword2 = new TextBox();
            this.txtNewPassword1 = new TextBox();
            this.txtOldPassword = new TextBox();
            this.lblNewPassword2 = new Label();
            this.lblOldPassword = new Label();
            this.errorCurrent = new ErrorProvider(this.components);
            this.errorNew = new ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.errorCurrent)).BeginInit();
            ((ISupportInitialize)(this.errorNew)).BeginInit();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.DialogResult = DialogResult.None;
            this.bcOK.Click += new EventHandler(this.bcOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.lblNewPassword1);
            this.groupBox1.Controls.Add(this.txtNewPassword2);
            this.groupBox1.Controls.Add(this.txtNewPassword1);
            this.groupBox1.Controls.Add(this.txtOldPassword);
            this.groupBox1.Controls.Add(this.lblNewPassword2);
            this.groupBox1.Controls.Add(this.lblOldPassword);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            // 
            // lblNewPassword1
            // 
            resources.ApplyResources(this.lblNewPassword1, "lblNewPassword1");
            this.lblNewPassword1.Name = "lblNewPassword1";
            // 
            // txtNewPassword2
            // 
            resources.ApplyResources(this.txtNewPassword2, "txtNewPassword2");
            this.txtNewPassword2.Name = "txtNewPassword2";
            // 
            // txtNewPassword1
            // 
            resources.ApplyResources(this.txtNewPassword1, "txtNewPassword1");
            this.txtNewPassword1.Name = "txtNewPassword1";
            // 
            // txtOldPassword
            // 
            resources.ApplyResources(this.txtOldPassword, "txtOldPassword");
            this.txtOldPassword.Name = "txtOldPassword";
            // 
            // lblNewPassword2
            // 
            resources.ApplyResources(this.lblNewPassword2, "lblNewPassword2");
            this.lblNewPassword2.Name = "lblNewPassword2";
            // 
            // lblOldPassword
            // 
            resources.ApplyResources(this.lblOldPassword, "lblOldPassword");
            this.lblOldPassword.Name = "lblOldPassword";
            // 
            // errorCurrent
            // 
            this.errorCurrent.ContainerControl = this;
            resources.ApplyResources(this.errorCurrent, "errorCurrent");
            // 
            // errorNew
            // 
            this.errorNew.ContainerControl = this;
            resources.ApplyResources(this.errorNew, "errorNew");
            // 
            // PasswordChange
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Name = "PasswordChange";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.errorCurrent)).EndInit();
            ((ISupportInitialize)(this.errorNew)).EndInit();
            this.ResumeLayout(false);
        }

        private void bcOK_Click(object sender, EventArgs e)
        {
            // Both checks run every time, new first, so both error icons refresh; when both fail,
            // focus ends in the old-password box because ValidateOldPW calls Focus last.
            bool newPass = ValidateNewPW();
            bool oldPass = ValidateOldPW();
            if (oldPass == true && newPass == true)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.None;   // required to keep the dialog from closing
            }
        }

        /// <summary>
        /// components owns both ErrorProviders, so disposing it releases them before the base form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }


}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
    /// <summary>
    /// Base of the program's dialogs: a fixed dialog with OK and Cancel buttons at its bottom
    /// right (bcOK answers OK and is the accept button, bcCancel answers Cancel). Derived dialogs
    /// place, caption and hook the buttons as they need.
    /// </summary>
    public class DialogFormBase : Form
    {
        protected Button bcOK;
        protected Button bcCancel;

        public DialogFormBase()
        {
            this.bcOK = new Button();
            this.bcCancel = new Button();
            this.SuspendLayout();

            this.bcOK.Name = "bcOK";
            this.bcOK.Text = "OK";
            this.bcOK.Size = new Size(75, 23);
            this.bcOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bcOK.DialogResult = DialogResult.OK;
            this.bcOK.TabIndex = 100;

            this.bcCancel.Name = "bcCancel";
            this.bcCancel.Text = "Cancel";
            this.bcCancel.Size = new Size(75, 23);
            this.bcCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bcCancel.DialogResult = DialogResult.Cancel;
            this.bcCancel.TabIndex = 101;

            this.ClientSize = new Size(400, 300);
            this.bcCancel.Location = new Point(this.ClientSize.Width - 87, this.ClientSize.Height - 35);
            this.bcOK.Location = new Point(this.bcCancel.Left - 81, this.bcCancel.Top);

            this.Controls.Add(this.bcOK);
            this.Controls.Add(this.bcCancel);
            this.AcceptButton = this.bcOK;
            this.CancelButton = this.bcCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}

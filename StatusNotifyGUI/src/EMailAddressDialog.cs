/*
 * Collects one address in a fixed modal dialog. OK stays disabled until the box holds non-blank
 * text. A click on OK closes the dialog with DialogResult.OK only once ValidateEMailAddress
 * accepts the trimmed text; Cancel closes it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using commonnet;

namespace StatusNotifyGUI
{
	/// <summary>
	/// Asks for one e-mail address, for adding or editing a recipient in StatusNotifyOptions.
	/// The title and prompt come from the caller. OK is accepted only for a valid address.
	/// </summary>
	public class EMailAddressDialog : System.Windows.Forms.Form
	{
		public EMailAddressDialog(string title, string text)
		{
			InitializeComponent();

			_rmStr = RaldezaUtil.GetStringResources();

			this.Text = title;
			this.lblPrompt.Text = text;
		}

		/// <summary>
		/// The address as entered, trimmed of blanks at either end.
		/// </summary>
		public string EMailAddress
		{
			get { return this.txtEMail.Text.Trim(); }
			// Setting a non-blank value before showing the dialog raises TextChanged, which
			// enables OK when an existing address is being edited.
			set { this.txtEMail.Text = value; }
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// An invalid address keeps the dialog open, with the same message the options form
			// shows for the From address.
			if (!ValidateEMailAddress.Validate(this.EMailAddress))
			{
				MessageBox.Show(this,
					_rmStr.GetString("EMailAddressDialog.InvalidEMailText"),
					_rmStr.GetString("EMailAddressDialog.InvalidEMailTitle"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Exclamation);
				this.DialogResult = DialogResult.None;
				this.txtEMail.Focus();
			}
			else
			{
				// btnOK carries no DialogResult of its own, so setting it here is what closes the
				// modal form.
				this.DialogResult = DialogResult.OK;
			}
		}

		private void txtEMail_TextChanged(object sender, System.EventArgs e)
		{
			// Trimming the same way as EMailAddress means text of only blanks leaves OK disabled.
			this.btnOK.Enabled = (this.txtEMail.Text.Trim().Length > 0);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblPrompt = new System.Windows.Forms.Label();
			this.txtEMail = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblPrompt
			//
			this.lblPrompt.Location = new System.Drawing.Point(10, 10);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(340, 32);
			this.lblPrompt.TabIndex = 0;
			//
			// txtEMail
			//
			this.txtEMail.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtEMail.Location = new System.Drawing.Point(10, 46);
			this.txtEMail.Name = "txtEMail";
			this.txtEMail.Size = new System.Drawing.Size(340, 20);
			this.txtEMail.TabIndex = 1;
			this.txtEMail.TextChanged += new System.EventHandler(this.txtEMail_TextChanged);
			//
			// btnOK
			//
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(194, 78);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			// btnCancel
			//
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(275, 78);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			//
			// EMailAddressDialog
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(360, 112);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.txtEMail);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EMailAddressDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private ResourceManager _rmStr;
		private System.Windows.Forms.Label lblPrompt;
		private System.Windows.Forms.TextBox txtEMail;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}

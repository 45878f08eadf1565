using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using commonnet;

namespace PrinterServices
{
	/// <summary>
	/// Guards the printer operations that change its software, licence or clock: when the
	/// printer has an administration password of its own, the user must type it.
	/// </summary>
	public class ValidatePassword : DialogFormBase
	{
		private Label lblPrompt;
		private TextBox txtPassword;

		public ValidatePassword(string modelerName)
		{
			InitializeComponent();
			this.Text = modelerName;
			this.lblPrompt.Text = string.Format("Enter the administration password of {0}:", modelerName);
		}

		/// <summary>
		/// True when the operation may go ahead: the printer (the current one of the admin
		/// engine) keeps its default password, or the user typed its password. False when the
		/// password can't be read, the user cancels or types another.
		/// </summary>
		public bool ValidatePasswordNeeds()
		{
			StringBuilder reply = new StringBuilder(256);
			Module1.doAdminCmd("getAdminPassword", reply, reply.Capacity);
			// An empty reply means the printer still has its default password.
			if (reply.Length == 0)
			{
				return true;
			}
			if (reply.ToString().StartsWith("Error"))
			{
				return false;
			}
			if (this.ShowDialog() != DialogResult.OK)
			{
				return false;
			}
			return string.Equals(this.txtPassword.Text, reply.ToString());
		}

		private void InitializeComponent()
		{
			this.lblPrompt = new Label();
			this.txtPassword = new TextBox();
			this.SuspendLayout();
			this.lblPrompt.Location = new Point(12, 12);
			this.lblPrompt.Size = new Size(316, 32);
			this.txtPassword.Location = new Point(12, 48);
			this.txtPassword.Size = new Size(316, 20);
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.TabIndex = 0;
			this.ClientSize = new Size(340, 116);
			this.bcCancel.Location = new Point(253, 82);
			this.bcOK.Location = new Point(172, 82);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.txtPassword);
			this.Name = "ValidatePassword";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

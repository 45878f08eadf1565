using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace PrinterServices
{
	/// <summary>
	/// Asks for the setup code of a printer, showing which printer it is for. The code is letters
	/// and digits, optionally grouped with dashes or blanks; OK is refused for anything else.
	/// </summary>
	public class SetupCode : DialogFormBase
	{
		private Label lblModelerName;
		private Label lblModelerType;
		private Label lblSerialNumber;
		private TextBox txtCode;

		public SetupCode()
		{
			InitializeComponent();
		}

		public string ModelerName
		{
			set { this.lblModelerName.Text = value; this.Text = value; }
		}

		public string ModelerType
		{
			set { this.lblModelerType.Text = value; }
		}

		public string ModelerSerialNumber
		{
			set { this.lblSerialNumber.Text = value; }
		}

		/// <summary>
		/// The code as typed, without blanks at either end.
		/// </summary>
		public string UserSetupCode
		{
			get { return this.txtCode.Text.Trim(); }
		}

		/// <summary>
		/// True for a code of letters and digits, grouped by single dashes or blanks.
		/// </summary>
		public static bool IsValidCode(string code)
		{
			code = (code == null) ? "" : code.Trim();
			return System.Text.RegularExpressions.Regex.IsMatch(code, @"^[A-Za-z0-9]+([- ][A-Za-z0-9]+)*$");
		}

		private void bcOK_Click(object sender, EventArgs e)
		{
			if (!IsValidCode(this.txtCode.Text))
			{
				MessageBox.Show(this, "The setup code may hold only letters and digits, grouped by dashes.", this.Text,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				this.DialogResult = DialogResult.None;
				this.txtCode.Focus();
			}
			else
			{
				this.DialogResult = DialogResult.OK;
			}
		}

		private Label AddRow(string caption, int y)
		{
			Label lblCaption = new Label();
			lblCaption.Location = new Point(12, y);
			lblCaption.Size = new Size(110, 20);
			lblCaption.Text = caption;
			lblCaption.TextAlign = ContentAlignment.MiddleLeft;
			Label lblValue = new Label();
			lblValue.Location = new Point(126, y);
			lblValue.Size = new Size(222, 20);
			lblValue.TextAlign = ContentAlignment.MiddleLeft;
			this.Controls.Add(lblCaption);
			this.Controls.Add(lblValue);
			return lblValue;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.lblModelerName = AddRow("Printer:", 12);
			this.lblModelerType = AddRow("Type:", 36);
			this.lblSerialNumber = AddRow("Serial number:", 60);
			Label lblCode = new Label();
			lblCode.Location = new Point(12, 90);
			lblCode.Size = new Size(110, 20);
			lblCode.Text = "Setup code:";
			lblCode.TextAlign = ContentAlignment.MiddleLeft;
			this.txtCode = new TextBox();
			this.txtCode.Location = new Point(126, 90);
			this.txtCode.Size = new Size(222, 20);
			this.txtCode.TabIndex = 0;
			this.Controls.Add(lblCode);
			this.Controls.Add(this.txtCode);
			this.ClientSize = new Size(360, 156);
			this.bcCancel.Location = new Point(273, 122);
			this.bcOK.Location = new Point(192, 122);
			this.bcOK.DialogResult = DialogResult.None;
			this.bcOK.Click += new EventHandler(this.bcOK_Click);
			this.Name = "SetupCode";
			this.ShowIcon = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

/*
 * Holds the name, type, IP address and location fields that the add-by-address and edit dialogs
 * build on. At construction the type list is filled from the engine's modelerType modes, each
 * entry shown by its display name and carrying the internal type that ModelerType returns.
 * SetPrinterFields goes the other way: from a display name to the internal type to the list entry.
 * btnOK_Click tests the fields in a fixed order, reports only the first failure and focuses that
 * field.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;

namespace PrinterSelect
{
	/// <summary>
	/// The printer fields shared by the add-by-address and edit dialogs: name, type, network
	/// address and location. OK closes the dialog only when the fields are valid: a name within
	/// the printer-name rules, a location within its rules, and an IPv4 address.
	/// </summary>
	public class PrinterFieldsDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Messages come from both resource sets: the application set and the string set.
		/// </summary>
		protected ResourceManager _rmApp;
		protected ResourceManager _rmStr;

		public PrinterFieldsDialog()
		{
			InitializeComponent();

			_rmApp = RaldezaUtil.GetApplicationResources();
			_rmStr = RaldezaUtil.GetStringResources();

			// This runs after InitializeComponent because the type list must already exist.
			pvtFillTypes();
		}

		public string ModelerName
		{
			// The values are trimmed. The rule checks in btnOK_Click see the raw text, but the
			// empty-name test sees this trimmed value, so a name of only spaces is refused as
			// empty.
			get { return this.txtName.Text.Trim(); }
		}

		public string ModelerLocation
		{
			get { return this.txtLocation.Text.Trim(); }
		}

		public string ModelerIPAddress
		{
			get { return this.txtIPAddress.Text.Trim(); }
		}

		/// <summary>
		/// The internal type of the printer chosen in the list.
		/// </summary>
		public string ModelerType
		{
			get
			{
				TypeItem item = this.cmbType.SelectedItem as TypeItem;
				// With no selection this gives "", which btnOK_Click reports as no type chosen.
				return (item != null) ? item.InternalType : "";
			}
		}

		/// <summary>
		/// Puts the values in the fields; the type is given by its display name.
		/// </summary>
		protected void SetPrinterFields(string name, string displayType, string ip, string location)
		{
			this.txtName.Text = name;
			this.txtIPAddress.Text = ip;
			this.txtLocation.Text = location;
			// If no entry matches the display name, the selection stays as it was, which is the
			// first type after construction.
			string internalType = Modeler.InternalTypeFromDisplayMType(displayType);
			foreach (TypeItem item in this.cmbType.Items)
			{
				if (item.InternalType.Equals(internalType))
				{
					this.cmbType.SelectedItem = item;
					break;
				}
			}
		}

		/// <summary>
		/// True for a dotted IPv4 address of four numbers, each 0-255.
		/// </summary>
		public static bool IsValidIPAddress(string ip)
		{
			IPAddress addr;
			// The four-part test rejects short forms that TryParse would accept, such as "10.1".
			// IPv6 text fails the address-family test.
			return (ip != null)
				&& (ip.Split('.').Length == 4)
				&& IPAddress.TryParse(ip, out addr)
				&& (addr.AddressFamily == AddressFamily.InterNetwork);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// message stays null only when every check passes; whenever it is set, focus is set
			// too.
			string message = null;
			Control focus = null;
			// ValidateModelerText answers true when the text breaks its rules.
			if (ValidateModelerText.Name(this.txtName.Text))
			{
				message = _rmStr.GetString("PrinterSelect.NameFieldLimited");
				focus = this.txtName;
			}
			else if (this.ModelerName.Length == 0)
			{
				message = _rmApp.GetString("EnterModelerName");
				focus = this.txtName;
			}
			else if (ValidateModelerText.Location(this.txtLocation.Text))
			{
				message = _rmStr.GetString("PrinterSelect.LocationFieldLimited");
				focus = this.txtLocation;
			}
			else if (!IsValidIPAddress(this.ModelerIPAddress))
			{
				message = "Enter the printer's IP address as four numbers from 0 to 255, separated by dots.";
				focus = this.txtIPAddress;
			}
			else if (this.ModelerType.Length == 0)
			{
				message = "Choose the printer type.";
				focus = this.cmbType;
			}

			if (message != null)
			{
				MessageBox.Show(this, message, _rmStr.GetString("ErrorText"),
					MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				focus.Focus();
			}
			else
			{
				// The OK button has no DialogResult of its own, so only this line closes the
				// dialog. On invalid input the dialog stays open.
				this.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// The printer types the engine accepts ("modelerType" modes), by display name; all known
		/// types when the engine lists none.
		/// </summary>
		private void pvtFillTypes()
		{
			ListDictionary modes = new ListDictionary();
			InsightUtil.GetInsightModes("modelerType", modes, false);
			// The mode keys are internal type names. When the engine lists none, all the types
			// Modeler knows are offered.
			ICollection types = (modes.Count > 0) ? modes.Keys : Modeler.PrinterTypes.Keys;
			foreach (object type in types)
			{
				string internalType = type.ToString();
				this.cmbType.Items.Add(new TypeItem(internalType, Modeler.DisplayTypeFromInternalMType(internalType)));
			}
			if (this.cmbType.Items.Count > 0)
			{
				this.cmbType.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// ToString returns the display name, so the combo box shows that name while the entry
		/// keeps the internal type.
		/// </summary>
		private class TypeItem
		{
			public readonly string InternalType;
			private readonly string _display;

			public TypeItem(string internalType, string display)
			{
				InternalType = internalType;
				_display = display;
			}

			public override string ToString()
			{
				return _display;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.lblIPAddress = new System.Windows.Forms.Label();
			this.txtIPAddress = new System.Windows.Forms.TextBox();
			this.lblLocation = new System.Windows.Forms.Label();
			this.txtLocation = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblName
			//
			this.lblName.Location = new System.Drawing.Point(10, 14);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(110, 20);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name:";
			//
			// txtName
			//
			this.txtName.Location = new System.Drawing.Point(124, 12);
			this.txtName.MaxLength = 64;
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(220, 20);
			this.txtName.TabIndex = 1;
			//
			// lblType
			//
			this.lblType.Location = new System.Drawing.Point(10, 44);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(110, 20);
			this.lblType.TabIndex = 2;
			this.lblType.Text = "Type:";
			//
			// cmbType
			//
			this.cmbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbType.Location = new System.Drawing.Point(124, 42);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(220, 21);
			this.cmbType.TabIndex = 3;
			//
			// lblIPAddress
			//
			this.lblIPAddress.Location = new System.Drawing.Point(10, 74);
			this.lblIPAddress.Name = "lblIPAddress";
			this.lblIPAddress.Size = new System.Drawing.Size(110, 20);
			this.lblIPAddress.TabIndex = 4;
			this.lblIPAddress.Text = "IP address:";
			//
			// txtIPAddress
			//
			this.txtIPAddress.Location = new System.Drawing.Point(124, 72);
			this.txtIPAddress.MaxLength = 15;
			this.txtIPAddress.Name = "txtIPAddress";
			this.txtIPAddress.Size = new System.Drawing.Size(220, 20);
			this.txtIPAddress.TabIndex = 5;
			//
			// lblLocation
			//
			this.lblLocation.Location = new System.Drawing.Point(10, 104);
			this.lblLocation.Name = "lblLocation";
			this.lblLocation.Size = new System.Drawing.Size(110, 20);
			this.lblLocation.TabIndex = 6;
			this.lblLocation.Text = "Location:";
			//
			// txtLocation
			//
			this.txtLocation.Location = new System.Drawing.Point(124, 102);
			this.txtLocation.MaxLength = 64;
			this.txtLocation.Name = "txtLocation";
			this.txtLocation.Size = new System.Drawing.Size(220, 20);
			this.txtLocation.TabIndex = 7;
			//
			// btnOK
			//
			this.btnOK.Location = new System.Drawing.Point(188, 166);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 10;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			// btnCancel
			//
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(269, 166);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 11;
			this.btnCancel.Text = "Cancel";
			//
			// PrinterFieldsDialog
			//
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(356, 200);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cmbType);
			this.Controls.Add(this.lblIPAddress);
			this.Controls.Add(this.txtIPAddress);
			this.Controls.Add(this.lblLocation);
			this.Controls.Add(this.txtLocation);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrinterFieldsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label lblName;
		protected System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblType;
		protected System.Windows.Forms.ComboBox cmbType;
		private System.Windows.Forms.Label lblIPAddress;
		protected System.Windows.Forms.TextBox txtIPAddress;
		private System.Windows.Forms.Label lblLocation;
		protected System.Windows.Forms.TextBox txtLocation;
		protected System.Windows.Forms.Button btnOK;
		protected System.Windows.Forms.Button btnCancel;
	}
}

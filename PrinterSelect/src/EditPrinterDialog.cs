using System.Drawing;
using System.Windows.Forms;

namespace PrinterSelect
{
	/// <summary>
	/// Changes the name, type, address or location of a printer in the list. A printer found
	/// on the network also shows its UDN, which can't be changed here.
	/// </summary>
	public class EditPrinterDialog : PrinterFieldsDialog
	{
		private Label lblUDN;
		private Label lblUDNValue;

		public EditPrinterDialog()
		{
			this.Text = "Edit Printer";

			this.lblUDN = new Label();
			this.lblUDN.Location = new Point(10, 134);
			this.lblUDN.Size = new Size(110, 20);
			this.lblUDN.Text = "UDN:";
			this.lblUDNValue = new Label();
			this.lblUDNValue.Location = new Point(124, 134);
			this.lblUDNValue.Size = new Size(220, 20);
			this.lblUDNValue.AutoEllipsis = true;
			this.Controls.Add(this.lblUDN);
			this.Controls.Add(this.lblUDNValue);
		}

		/// <summary>
		/// Fills the fields from a list entry; model is the display name of its type.
		/// </summary>
		public void SetFields(string name, string model, string ip, string location, string udn)
		{
			SetPrinterFields(name, model, ip, location);
			this.lblUDNValue.Text = udn;
		}
	}
}

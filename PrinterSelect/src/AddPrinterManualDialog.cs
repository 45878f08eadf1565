namespace PrinterSelect
{
	/// <summary>
	/// Adds a printer by its network address: name, type, address and location typed in.
	/// </summary>
	public class AddPrinterManualDialog : PrinterFieldsDialog
	{
		public AddPrinterManualDialog()
		{
			this.Text = "Add Printer by Address";
		}
	}
}

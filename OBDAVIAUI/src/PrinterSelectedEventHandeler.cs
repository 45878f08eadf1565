namespace OBDAVIA.UI
{
    /// <summary>Raised by PrinterSelectControl before the printer changes; the handler may cancel.</summary>
    public delegate void PrinterSelectedEventHandeler(object sender, PrinterSelectedEventArgs e);
}

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// Raised by a printer status service each time a printer's status has been read.
    /// </summary>
    public delegate void NextStatusEventHandler(object sender, NextStatusEventArgs e);
}

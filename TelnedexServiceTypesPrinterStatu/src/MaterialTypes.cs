namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// What a printer's cassette holds
    /// </summary>
    public enum MaterialTypes
    {
        Model, Support, Paper, Ribbon
    }
}

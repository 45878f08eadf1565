namespace StatusFileTypes
{
    /// <summary>
    /// Outcome of reading a raw status file or saving its XML. OK and Success both mean the work
    /// was done; ParsingError means part of it (the queue) could not be worked out.
    /// </summary>
    public enum StsFileStatus
    {
        OK,
        Success,
        Failure,
        ModelerNotFound,
        ParsingError
    }
}

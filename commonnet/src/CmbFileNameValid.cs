namespace commonnet
{
    /// <summary>
    /// Result of the file-name checks in ValidateFileName. Truncated must stay 1: callers test the
    /// number.
    /// </summary>
    public enum CmbFileNameValid
    {
        NameOK = 0,
        Truncated = 1,
        InvalidCharacter = 2,

        // The spelling Form1 uses
        HAS_BAD_CHARS = InvalidCharacter
    }
}

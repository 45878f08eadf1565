/*
 * Exception types for errors reported by the unmanaged DLLs, plus parsing from their text form.
 * UnmException.Parse splits a ||-delimited string, picks a subclass from the first field and fills
 * the DLL name, message and location or command fields; ErrorMsg entries go through
 * UnmErrorMsgException.Parse, which picks the oversized-STL subtype from the message text. Parse
 * returns null instead of throwing on bad input.
 */
using System;

namespace Telnedex.Insight.Interop
{
    public class UnmErrorException : UnmException
    {
        internal UnmErrorException(string source, string message, string sourceFile, int sourceLineNumber)
            : base(message)
        {
            // Overwrites the inherited Exception.Source with the DLL name passed in.
            Source = source;
            SourceFile = sourceFile;
            SourceLineNumber = sourceLineNumber;
        }

        public string SourceFile { get; set; }
        public int SourceLineNumber { get; set; }
    }

    public class UnmErrorMsgException : UnmException
    {
        internal UnmErrorMsgException(string source, string message, string stack)
            : base(message)
        {
            Source = source;
            TclStack = stack;
        }

        /// <summary>
        /// Stack text taken from the third field of an ErrorMsg string.
        /// </summary>
        public string TclStack { get; set; }

        internal static UnmErrorMsgException Parse(string sourceDLLName,
            string message, string stack)
        {
            UnmErrorMsgException exc = null;
            // Case-sensitive substring test; a message containing this phrase becomes
            // UnmSTLOversizedException, so callers can catch that case by type.
            if (message.Contains("STL model is oversized"))
            {
                exc = new UnmSTLOversizedException(sourceDLLName, message, stack);
            }
            else
            {
                exc = new UnmErrorMsgException(sourceDLLName, message, stack);
            }

            return exc;
        }
    }

    public class UnmFileErrorException : UnmErrorException
    {
        internal UnmFileErrorException(string source, string message, string sourceFile,
            int sourceLineNumber, string fileErrorFilename)
            : base(source, message, sourceFile, sourceLineNumber)
        {
            FileErrorFilename = fileErrorFilename;
        }

        public string FileErrorFilename { get; set; }
    }

    public class UnmHiddenCmdException : UnmException
    {
        internal UnmHiddenCmdException(string source, string command, string message)
            : base(message)
        {
            Source = source;
            Command = command;
        }

        /// <summary>
        /// Taken from the second field of a HiddenCmdError string.
        /// </summary>
        public string Command { get; set; }
    }

    public class UnmException : Exception
    {
        /// <summary>
        /// Two-character separator; splitting with StringSplitOptions.None keeps empty fields in
        /// their positions.
        /// </summary>
        private const string FieldDelimiter = "||";

        internal UnmException() : base() { }
        internal UnmException(string message) : base(message) { }
        internal UnmException(string message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Returns null for an unknown type field, a null input, missing fields or a non-integer
        /// line number, since the exception from indexing or int.Parse is swallowed.
        /// </summary>
        internal static UnmException Parse(string excString, string sourceDLLName)
        {
            UnmException exc = null;
            try
            {
                string[] parts = excString.Split(new string[] { FieldDelimiter }, StringSplitOptions.None);
                string type = parts[0];
                switch (type)
                {
                    case "Error":
                        {
                            string message = parts[1];
                            string sourceFile = parts[2];
                            int sourceLineNumber = int.Parse(parts[3]);
                            exc = new UnmErrorException(sourceDLLName, message, sourceFile, sourceLineNumber);
                        }
                        break;
                    // FileError adds the affected file name as a fifth field after the Error
                    // layout.
                    case "FileError":
                        {
                            string message = parts[1];
                            string sourceFile = parts[2];
                            int sourceLineNumber = int.Parse(parts[3]);
                            string filename = parts[4];
                            exc = new UnmFileErrorException(sourceDLLName,
                                message, sourceFile, sourceLineNumber, filename);
                        }
                        break;
                    case "HiddenCmdError":
                        {
                            // Here field 1 is the command and field 2 the message.
                            string command = parts[1];
                            string message = parts[2];
                            exc = new UnmHiddenCmdException(sourceDLLName, command, message);
                        }
                        break;
                    case "ErrorMsg":
                        {
                            string message = parts[1];
                            string stack = parts[2];
                            // Picking between the generic and oversized-STL types is left to
                            // UnmErrorMsgException.Parse.
                            exc = UnmErrorMsgException.Parse(sourceDLLName, message, stack);
                        }
                        break;
                }
            }
            catch { /*fall through*/ }

            // A null result means the string was not recognised.
            return exc;
        }
    }

    /// <summary>
    /// Subtype without extra data, created only by UnmErrorMsgException.Parse.
    /// </summary>
    public class UnmSTLOversizedException : UnmErrorMsgException
    {
        internal UnmSTLOversizedException(string source, string message, string stack)
            : base(source, message, stack) { }
    }
}

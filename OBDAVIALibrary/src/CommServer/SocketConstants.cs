namespace OBDAVIA.Library.CommServer {
    /// <summary>
    /// The socket file server's protocol: every command is a UTF-8 string sent in a block of
    /// CmdBufrSize bytes padded with zeros; file bodies go in chunks of up to CommBufrSize bytes.
    /// A client opens with CmdSendFile to upload a job file or CmdGetFile to fetch a file.
    /// </summary>
    public static class SocketConstants {
        public const int CmdBufrSize = 4096;
        public const int CommBufrSize = 65536;

        public const string CmdSendFile = "SendFile";
        public const string CmdGetFile = "GetFile";
        public const string CmdOK = "OK";
        public const string CmdError = "Error";
        public const string CmdDiskFull = "DiskFull";
        /// <summary>Followed by the number of bytes received, e.g. "Transferred1024".</summary>
        public const string CmdTransferred = "Transferred";
    }
}

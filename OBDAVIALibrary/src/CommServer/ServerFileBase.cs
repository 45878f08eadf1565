using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Configuration;
using System.Diagnostics;

namespace OBDAVIA.Library.CommServer {
    /// <summary>
    /// Base for one command handler on one connection. Commands travel as fixed blocks of
    /// CmdBufrSize bytes padded with zero bytes; file bodies travel in chunks of at most
    /// CommBufrSize.
    /// </summary>
    public abstract class ServerFileBase {
        #region PRIVATE MEMBERS
        private ConnectionInfo _connection;
        private System.Text.Encoding _enc;
        private int _timeoutInSeconds;
        #endregion

        public static TraceSource _trace = new TraceSource("SocketFileServer", SourceLevels.Error);

        public ServerFileBase(ConnectionInfo ci) {
            _connection = ci;
            _enc = System.Text.Encoding.UTF8;
            _timeoutInSeconds = CalcTimeoutInSeconds();
        }

        #region PROCESS FILE COMMAND VIRTUAL METHOD

        // Abstract method
        // Each command must override this method.

        public abstract bool ProcessFileRequest();
        #endregion

        #region PROTECTED UTILITY METHODS TO RECEIVE AND SEND PORTIONS OF COMMANDS

        /// <summary>
        /// This function will receive a string of bytes in order to decode
        /// and process the next command.
        /// This should always be fewer than 4096 bytes
        /// </summary>
        protected string ReceiveString() {
            string str = "";

            // The receive length is the current length of the shared connection buffer. After any
            // SendString that is CmdBufrSize.
            int iRecv = ReceiveBytesWithTimeout(_connection.Buffer.Length, _connection.Buffer);

            // Zero bytes received (timeout or closed peer) yields an empty string, which fails
            // every CmdOK comparison.
            if (iRecv != 0) {
                str = _enc.GetString(_connection.Buffer, 0, iRecv);
                // The padding is cut at the first null, so "OK" followed by zero bytes becomes
                // "OK".
                int nullPosition = str.IndexOf('\0');
                if (nullPosition >= 0) {
                    str = str.Substring(0, nullPosition);
                }
                _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: ReceiveString: " + str + " Handle: " + _connection.Socket.Handle.ToString());
            }

            return str;
        }
        
        /// <summary>
        /// This function will send a short command to the Client.
        /// This should always be fewer than 4,096 bytes
        /// </summary>
        protected bool SendString(string message) {
            
            // Replaces the connection's shared buffer rather than filling it. Resize pads with
            // zeros, and it truncates a message longer than CmdBufrSize bytes.
            _connection.Buffer = _enc.GetBytes(message);

            if (_connection.Buffer.Length != SocketConstants.CmdBufrSize) {
                Array.Resize(ref _connection.Buffer, SocketConstants.CmdBufrSize);
            }

            _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SendString: " + message + " Handle: " + _connection.Socket.Handle.ToString());

            // Success only when the whole padded block went out.
            return (_connection.Socket.Send(_connection.Buffer, _connection.Buffer.Length, System.Net.Sockets.SocketFlags.None) == SocketConstants.CmdBufrSize);
        }

        /// <summary>
        /// This function is used after a client connects and requests to 
        /// receive a file. You pass the type and the filename. It will then
        /// attempt to send that file over the socket
        /// </summary>
        protected bool SendFile(string fileType, string fileName) {
            // Order of the exchange: SendFile command, file type, wait for OK, size as text, wait
            // for OK, body, then a Transferred reply whose count must equal the size.
            bool bSend = false;

            _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 1: send SendFile. Thread: " + Thread.CurrentThread.ManagedThreadId + " Handle: " + _connection.Handle);
            if (!(SendString(SocketConstants.CmdSendFile))) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 1: ERROR sending SendFile");
                return false;
            }

            // Send the Destination File Name
            _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 2: send destination file name: " + fileType);
            if (!(SendString(fileType))) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 2: ERROR sending dest file name.");
                return false;
            }

            // Receive OK
            _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 3: receive OK.");
            string returnString = ReceiveString();

            if (!(String.Equals(returnString, SocketConstants.CmdOK))) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 3: ERROR receiving OK ack. string = " + returnString);
                return false;
            }

            // Get File Size
            FileInfo fi = new FileInfo(fileName);
            // The size travels as int text, which limits files to int.MaxValue bytes.
            int iFileSize = (int)fi.Length;

            _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 4: send file size: " + iFileSize);
            // Send File Size
            if (!(SendString(iFileSize.ToString()))) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 4: ERROR sending file size.");
                return false;
            }

            // Receive OK
            _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 5: receive OK.");
            returnString = ReceiveString();

            if (!(String.Equals(returnString, SocketConstants.CmdOK))) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 5: ERROR receiving OK ack. string = " + returnString);
                return false;
            }

            // Send File
            int iBuffSize = SocketConstants.CommBufrSize;
            
            using (Stream stream = File.OpenRead(fileName)) {
                
                byte[] bytes = new byte[SocketConstants.CommBufrSize];
                int sizeSent = 0;
                // Chunks are full size except the last. With 4096-byte chunks, a 10000-byte file
                // goes as 4096, 4096 and 1808.
                while (sizeSent < iFileSize) {
                    // Get remaining iBufferSize based upon sizeSent
                    iBuffSize = SocketConstants.CommBufrSize;

                    if (iBuffSize > (iFileSize - sizeSent)) {
                        iBuffSize = (iFileSize - sizeSent);
                    }

                    // Any short read, for example a file that shrank after its size was taken,
                    // aborts the transfer.
                    if (stream.Read(bytes, 0, iBuffSize) != iBuffSize) {
                        _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 6: ERROR reading specified bytes from file");
                        return false;
                    }
                    _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 6: sending file body bytes: " + iBuffSize);

                    if (_connection.Socket.Send(bytes, iBuffSize, System.Net.Sockets.SocketFlags.None) != iBuffSize) {
                        _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 6: ERROR sending file body to client");
                        return false;
                    }

                    sizeSent += iBuffSize;
                }
            }

            bSend = false;

            returnString = ReceiveString();
            // The client echoes CmdTransferred immediately followed by its byte count. A missing
            // or unparseable count counts as failure.
            if (returnString.StartsWith(SocketConstants.CmdTransferred)) {
                int iCmdSize = 0;
                if (int.TryParse(returnString.Substring(SocketConstants.CmdTransferred.Length), out iCmdSize)) {
                    _trace.TraceInformation("OBDAVIA: ServerFileBase.SendFile 7: received Transferred: " + iCmdSize);
                    bSend = (iCmdSize == iFileSize);
                }
            }

            if (!bSend) {
                _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ServerFileBase.SendFile 7: ERROR - did not get proper repsponse: " + returnString);
            }

            return bSend;
        }

        /// <summary>
        /// This function is used after a client connects and requests to send a file
        /// to the server. After it receives the file into the specified file it will 
        /// return the amount that was received.
        /// </summary>
        protected int GetFile(FileStream fs, int fileSize) {
            // The amount read during this read request
            int iRecv        = 0;

            // The total amount read during all read requests
            int iTotalRead   = 0;

            // The buffer to store the amount to read
            int iBufferSize = SocketConstants.CommBufrSize;

            // Returns the bytes written to fs; the caller compares this with fileSize. A fileSize
            // of 0 or less returns 0 at once. Exceptions are traced and swallowed. The stream is
            // neither flushed nor closed here.
            try {
                byte[] buffer = new byte[SocketConstants.CommBufrSize];
                iTotalRead = 0;

                // Read in from stream into the buffer, then write the buffer to the file
                while (iTotalRead < fileSize) {
                    iBufferSize = SocketConstants.CommBufrSize;
                    if (iBufferSize > (fileSize - iTotalRead)) {
                        iBufferSize = (fileSize - iTotalRead);
                    }

                    iRecv = ReceiveBytesWithTimeout(iBufferSize, buffer);

                    _trace.TraceInformation("OBDAVIA: ServerFileBase.GetFile read byte count: " + iRecv + " Handle: " + _connection.Socket.Handle.ToString());

                    // A short chunk is never written, so fs holds only fully received chunks.
                    if (iRecv != iBufferSize) {
                        break;
                    }

                    iTotalRead += iRecv;
                    fs.Write(buffer, 0, iBufferSize);
                }
            }
            catch (Exception ex) {
                _trace.TraceEvent(TraceEventType.Critical, 1, "OBDAVIA: Exception: " + ex.Message + ex.StackTrace);
            }

            return iTotalRead;
        }
        #endregion
        
        #region PRIVATE METHODS
        private int CalcTimeoutInSeconds() {
            int timeoutInSeconds;
            string timeOutStr = ConfigurationManager.AppSettings["FileTransferTimeoutSeconds"];
            int.TryParse(timeOutStr, out timeoutInSeconds);
            // Missing, unparseable or below-1 values give 2 seconds, since TryParse leaves 0 on
            // failure.
            timeoutInSeconds = (timeoutInSeconds >= 1) ? timeoutInSeconds : 2;

            // Logged at Error level so it passes the source's default Error filter.
            _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: TimeoutInSeconds: timeOutStr: [{0}], timeoutInSeconds: [{1}]", timeOutStr, timeoutInSeconds);
            return timeoutInSeconds;
        }
            
        /// <summary>
        /// Desc:  This function will attempt to receive a string up to the bytesToGet passed in.
        /// Parameters: 
        ///		bytesToGet.  The number of bytes we are trying to get
        /// Return:
        ///		stream of bytes received in byte array. Note that we could receive less than we wanted to.
        /// </summary>
        private int ReceiveBytesWithTimeout(int bytesToGet, byte[] buffer)
        {
            int bytesRead = 0;          // the total bytes received

            // Values above 2147 seconds overflow int here.
            int timeoutInMicroSeconds = _timeoutInSeconds * 1000000;
            bool timeOutForReceive = false; // if true, then escape from while loop and return what we have

            // A buffer smaller than the request receives nothing and reports 0 bytes.
            if (buffer.Length < bytesToGet) {
                // something wrong. Return.
                return 0;
            }

            int countTimeouts = 0;     // count up to 100 checks of the Socket.Poll timeout
            while ((false == timeOutForReceive) && bytesRead < bytesToGet) {
                // Poll reports readable with nothing available when the peer has closed. After 101
                // such results in a row (about 0.5 s of 5 ms sleeps) the receive gives up. Receive
                // still runs and returns 0 on a closed socket.
                if (_connection.Socket.Poll(timeoutInMicroSeconds, SelectMode.SelectRead)) {
                    if (_connection.Socket.Available == 0) {
                        countTimeouts++;
                        _trace.TraceInformation("OBDAVIA: ReceiveBytesWithTimeout: attempt: " + countTimeouts);
                        if (countTimeouts > 100) {  // if 100 succesive timeout checks, then abort
                            timeOutForReceive = true;
                        }
                        else {
                            Thread.Sleep(5);    // tiny extra wait if still nothing available to read
                        }
                    }
                    else {
                        countTimeouts = 0; // reset count.
                    }

                    int capacityRemainsInBuffer = bytesToGet - bytesRead;   // this could be zero when we've received the required amount of bytes
                    bytesRead += _connection.Socket.Receive(buffer, bytesRead, capacityRemainsInBuffer, System.Net.Sockets.SocketFlags.None);

                    if (bytesRead != bytesToGet)
                    {
                        _trace.TraceEvent(TraceEventType.Warning, 3, "OBDAVIA: ReceiveBytesWithTimeout partial receive. Total Received: " + bytesRead + " Total Requested: " + bytesToGet + " Handle: " + _connection.Socket.Handle.ToString());
                    }
                }
                else
                {
                    // Each Poll waits the full timeout and restarts after every arrival, so a slow
                    // sender can take longer than one timeout in total.
                    timeOutForReceive = true;
                    _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: ReceiveBytesWithTimeout timeout on Socket.Poll. Total Received: " + bytesRead + " Total Requested: " + bytesToGet + " Handle: " + _connection.Socket.Handle.ToString() + " Count: " + countTimeouts);
                }
            }

            return bytesRead;
        }
        #endregion
    }
}

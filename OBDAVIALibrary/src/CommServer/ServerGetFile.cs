/*
 * Serves a client's download request. It reads a request type and a file path from the connection,
 * copies that file to a temporary file, and streams the copy with the base class's SendFile. The
 * copy is deleted afterwards whether or not the send worked.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;

namespace OBDAVIA.Library.CommServer {
    public class ServerGetFile : ServerFileBase {
        #region INTERFACE METHODS

        public ServerGetFile(ConnectionInfo ci) : base(ci) { }

        public override bool ProcessFileRequest() {
            bool bResult = false;
            string oFileName = "";

            try {
                string reqType = ReceiveString();
                // An empty string, which ReceiveString returns when nothing arrived, ends the
                // request without any reply.
                if (reqType.Equals("")) {
                    return false;
                }

                // get the file path
                string reqFileName = ReceiveString();

                if (reqFileName.Equals("")) {
                    return false;
                }

                // Only these two type names are served, compared case-insensitively, so joblog.log
                // is accepted. Any other type leaves oFileName empty, so nothing is sent and the
                // method returns false.
                if (!reqType.ToUpper().Equals("STATUS.STS") && !reqType.ToUpper().Equals("JOBLOG.LOG")) {
                    oFileName = "";
                    _trace.TraceEvent(TraceEventType.Warning, 3, "OBDAVIA: Invalid file request type: " + reqType);
                }
                else {
                    // A temp copy is sent (and deleted below), so the requested file stays free.
                    oFileName = Path.GetTempFileName();
                    // Overwrite is needed because GetTempFileName has already created the empty
                    // temp file.
                    File.Copy(reqFileName, oFileName, true);
                }

                if (!(oFileName.Equals(""))) {
                    bResult = SendFile(reqType, oFileName);
                }

            }
            catch (Exception ex) {
                bResult = false;
                _trace.TraceEvent(TraceEventType.Critical, 1, "OBDAVIA: Exception: " + ex.Message + ex.StackTrace);
            }
            finally {
                // If this is a temp file then delete it
                if ((!(oFileName.Equals(""))) && (File.Exists(oFileName))) {
                    File.Delete(oFileName);
                }
            }

            return bResult;
        }
        #endregion
    }
}

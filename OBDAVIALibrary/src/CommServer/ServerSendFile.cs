/*
 * Handles a client upload. It reads a name and size, reserves a temp file of that size on the temp
 * drive, and answers OK, DiskFull or Error. A fixed sequence of ReceiveString and SendString steps
 * then carries a job ID and the final body size before GetFile writes the body into the temp file.
 * Only after that stream is closed does it send the Transferred count, look up the job by ID, move
 * the temp file to the job's upload name and record the upload through JobFileDB. Before the body
 * arrives, the finally block removes the temp file; after it, the rejecting branches do.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Diagnostics;

namespace OBDAVIA.Library.CommServer {
    public class ServerSendFile : ServerFileBase {

        #region INTERFACE METHODS
        public ServerSendFile(ConnectionInfo ci) : base(ci) { }

        public override bool ProcessFileRequest() {
            bool bResult = false;
            string tmpFilename = "";
            bool bFileReceived = false;
            try {
                
                // Only checked for being non-empty; this name is not used afterwards.
                string fileName = ReceiveString();
                if (fileName.Equals("")) {
                    return false;
                }

                string fileSizeString = ReceiveString();
                if (fileSizeString.Equals("")) {
                    return false;
                }

                int iFileSize = 0;
                if (int.TryParse(fileSizeString, out iFileSize) == false) {
                    return false;
                }

                // Free space is measured on the drive holding the temp folder, since that is where
                // ReserveTempJob creates the file.
                DriveInfo di = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
                // A size of 0 or less, or one larger than the free space, skips the reservation
                // and leaves tmpFilename empty. Example: 5000 bytes with 4000 free answers
                // DiskFull below, while 0 answers Error.
                if (1 <= iFileSize && iFileSize <= di.AvailableFreeSpace) {
                    ReserveTempJob(iFileSize, out tmpFilename);
                }

                if (string.Equals(tmpFilename, "") && iFileSize >= 1) {
                    bResult = SendString(SocketConstants.CmdDiskFull);
                }
                else if (string.Equals(tmpFilename, "")) {
                    bResult = SendString(SocketConstants.CmdError);
                }
                else {
                    // Reply and say we found the file.
                    bResult = SendString(SocketConstants.CmdOK);
                }

                // If the reply could not be sent, the finally block removes any reserved temp
                // file, because bFileReceived is still false.
                if (!bResult) {
                    return bResult;
                }

                // Receive the File
                string sJobID = "";
                int iBytesRead = 0;
                // FileMode.Open reuses the reserved file, and writing starts at offset 0 over the
                // reserved bytes. FileShare.None keeps others out while the body is written.
                using (FileStream fs = new FileStream(tmpFilename, FileMode.Open, FileAccess.Write, FileShare.None)) {
                    if (!SendString(Path.GetFileName(tmpFilename)))
                        return false;
                    bResult = true;
                    if (!string.Equals(ReceiveString(), SocketConstants.CmdSendFile))   //recv
                        return false;
                    if (ReceiveString().Equals(""))                                     //dest
                        return false;
                    // Kept as text here and parsed to an int only after the body is stored.
                    sJobID = ReceiveString();                                           //Job ID
                    if (sJobID.Equals(""))
                        return false;
                    if (ReceiveString().Equals(""))                                     //m5
                        return false;
                    // From this second CmdSendFile on, the steps match what
                    // ServerFileBase.SendFile does as a sender: command, destination name, OK,
                    // size, OK, body, then a Transferred reply.
                    if (!string.Equals(ReceiveString(), SocketConstants.CmdSendFile))   //recv
                        return false;
                    if (ReceiveString().Equals(""))                                     //dest
                        return false;
                    if (!SendString(SocketConstants.CmdOK))                             //OK
                        return false;
                    string sFileSizeString = ReceiveString();                           //File size
                    if (sFileSizeString.Equals(""))
                        return false;
                    int iFileSize1 = 0;
                    if (!int.TryParse(sFileSizeString, out iFileSize1))
                        return false;
                    // The body size is checked against the drive's free space on its own terms; it
                    // is not compared with the size reserved earlier.
                    bResult = (1 <= iFileSize1 && iFileSize1 <= di.AvailableFreeSpace);
                    if (bResult)
                        bResult = SendString(SocketConstants.CmdOK);
                    else {
                        // The error reply's result is ignored, since the method returns false
                        // either way.
                        SendString(SocketConstants.CmdError);
                        return false;
                    }
                    if (!(bResult))
                        return false;

                    // GetFile stops early on a short or timed-out read and returns the bytes
                    // written so far, so a shortfall shows up as a mismatch with the announced
                    // size.
                    iBytesRead = GetFile(fs, iFileSize1);
                    if (iBytesRead != iFileSize1) {
                        _trace.TraceEvent(TraceEventType.Error, 1, "OBDAVIA: SocketFileServer 15: Failure to get entire file. Read: " + iBytesRead + " Expected: " + iFileSize1);
                        bResult = false;
                    }
                    // This is set even after a short read. From here the branches below own the
                    // temp file and either move it or delete it, so the finally block no longer
                    // does.
                    bFileReceived = true;
                }

                // Only send back our acknowledgement after the stream has been closed.
                if (bResult) {
                    // The reply is the Transferred command followed directly by the byte count, so
                    // 1024 bytes gives CmdTransferred plus 1024. The sender strips the prefix and
                    // compares the number with its file size.
                    bResult = SendString(SocketConstants.CmdTransferred + "" + iBytesRead.ToString());
                    if (!bResult)
                        return false;
                    try {
                        _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: ABOUT TO GET JOB INFO for " + sJobID);

                        // int.Parse throws on a non-numeric ID. The catch below then sets bResult
                        // to false, and no further reply goes to the client.
                        int iJobID = int.Parse(sJobID);
                        Job job = Job.GetJobFromID(iJobID);

                        if (job != null) {
                            _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: GOT JOB " + job.Name);
                        }
                        else {
                            _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: COULD NOT GET JOB, returned NULL for id: " + iJobID.ToString());
                            // With no job for the ID, the upload has nowhere to go, so the
                            // received file is deleted before returning false.
                            File.Delete(tmpFilename);
                            return false;
                        }


                        string jobFilename = job.JobFile.GetUploadedFilename(true);

                        _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: Moving " + tmpFilename + " to " + jobFilename);

                        // File.Move throws if the destination already exists or its folder is
                        // missing. That exception is caught below and the method returns false.
                        File.Move(tmpFilename, jobFilename);

                        _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: Moved successfully to " + jobFilename);

                        // The database is updated only after the move has succeeded.
                        Library.Data.JobFileDB.JobFileUploaded(job.JobFile);
                        _trace.TraceEvent(TraceEventType.Verbose, 5, "OBDAVIA: SocketFileServer 16: JobFile updated for JobFileID " + job.JobFile.JobFileID);
                    }
                    catch (Exception ex) {
                        bResult = false;

                        _trace.TraceEvent(TraceEventType.Critical, 1, "OBDAVIA: Exception with UpdateJobAndJobFile: " + ex.Message + ex.StackTrace);
                    }
                }
                else {
                    File.Delete(tmpFilename);
                    _trace.TraceEvent(TraceEventType.Error, 2, "OBDAVIA: SocketFileServer 16: error after receiving body of file.");
                    bResult = SendString(SocketConstants.CmdError);
                }
            }
            catch (Exception ex) {
                bResult = false;
                _trace.TraceEvent(TraceEventType.Critical, 1, "OBDAVIA: Exception: " + ex.Message + ex.StackTrace);
            }
            finally {
                // Covers each exit taken before the body was received, including early returns and
                // exceptions, so a reserved temp file is not left behind on those paths.
                if (!bFileReceived && !string.Equals(tmpFilename, "")) {
                    File.Delete(tmpFilename);
                }
            }

            return bResult;
            
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Reserves disk space by growing a new temp file to fileSize bytes. GetTempFileName
        /// creates the file empty; seeking to fileSize - 1 and writing one byte then sets its
        /// length, so 1000 gives a 1000-byte file. The caller ensures fileSize is at least 1, which
        /// keeps the seek offset non-negative. On an IOException a fresh temp name is taken and the
        /// loop tries again until an attempt succeeds.
        /// </summary>
        private void ReserveTempJob(int fileSize, out string tmpFileName) {
            bool creatFileSucceed = false;
            tmpFileName = Path.GetTempFileName();
            while (!creatFileSucceed) {
                try {
                    using (FileStream fs = new FileStream(tmpFileName, FileMode.Open)) {
                        fs.Seek(fileSize - 1, SeekOrigin.Begin);
                        fs.WriteByte(254);
                        creatFileSucceed = true;
                    }
                }
                catch (IOException) {
                    tmpFileName = Path.GetTempFileName();
                }
            }
        }
        #endregion
    }
}

/*
 * Runs one TCP listener whose background accept thread wraps each accepted socket in a
 * ConnectionInfo with a new handle and hands it to a background thread of its own. That thread
 * reads one fixed-size command block, matches it against the two upload and download commands,
 * runs the chosen handler's ProcessFileRequest and then closes the socket. StartServer and
 * StopServer share the listener field under serverLock, so a second start does nothing until a
 * stop clears it. Stopping the listener is what ends the accept loop.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OBDAVIA.Library.CommServer {
    /// <summary>
    /// The socket file server: listens on the "SocketServerAddress" / "SocketServerPort" app
    /// settings (127.0.0.1:5150 when not set) and serves each client on a thread of its own. The
    /// client's first command picks the handler: CmdSendFile uploads a job file
    /// (ServerSendFile), CmdGetFile fetches a file (ServerGetFile).
    /// </summary>
    public class SocketServer {
        /// <summary>
        /// Single shared server; the private constructor keeps any other code from creating a
        /// second listener.
        /// </summary>
        public static readonly SocketServer Instance = new SocketServer();

        private readonly object serverLock = new object();
        private TcpListener listener;
        private Thread acceptThread;
        /// <summary>
        /// Incremented once per accepted connection, so the first client is traced as handle 1, the
        /// next as 2.
        /// </summary>
        private int nextHandle;

        private SocketServer() { }

        public int Port {
            get {
                int port;
                // Read from the settings on every access. A missing, non-numeric, zero or negative
                // value gives 5150; for example "0" parses but fails port > 0.
                return int.TryParse(ConfigurationManager.AppSettings["SocketServerPort"], out port) && port > 0 ? port : 5150;
            }
        }

        private static IPAddress Address {
            get {
                IPAddress address;
                // A missing or unparsable address binds to loopback only, so only local clients
                // can connect.
                return IPAddress.TryParse(ConfigurationManager.AppSettings["SocketServerAddress"], out address) ? address : IPAddress.Loopback;
            }
        }

        public void StartServer() {
            lock (serverLock) {
                // Already running: the call returns without binding the port a second time.
                if (listener != null)
                    return;
                listener = new TcpListener(Address, Port);
                listener.Start();
                acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "SocketFileServer" };
                // The listener goes in as the thread's state, so the loop keeps its own reference
                // after StopServer sets the field to null.
                acceptThread.Start(listener);
            }
            ServerFileBase._trace.TraceInformation("OBDAVIA: SocketServer started on port " + Port);
        }

        public void StopServer() {
            TcpListener stopping;
            lock (serverLock) {
                // Taking the listener out under the lock means only one caller gets it to stop,
                // and a later StartServer can create a new one.
                stopping = listener;
                listener = null;
            }
            if (stopping != null) {
                // Stopping makes the blocked AcceptSocket throw, which ends AcceptLoop; Join then
                // waits up to 5 seconds for that thread.
                stopping.Stop();
                acceptThread.Join(5000);
            }
        }

        private void AcceptLoop(object state) {
            TcpListener tcpListener = (TcpListener)state;
            while (true) {
                Socket socket;
                try {
                    socket = tcpListener.AcceptSocket();
                }
                catch (SocketException) {
                    return;     // stopped
                }
                catch (ObjectDisposedException) {
                    // Either exception ends the loop, and with it the accept thread.
                    return;
                }
                ConnectionInfo ci = new ConnectionInfo(socket, Interlocked.Increment(ref nextHandle));
                // A thread per client keeps a slow transfer from holding up new connections; as
                // background threads they do not keep the process alive.
                new Thread(Serve) { IsBackground = true }.Start(ci);
            }
        }

        private void Serve(object state) {
            ConnectionInfo ci = (ConnectionInfo)state;
            try {
                string command = ReceiveCommand(ci);
                ServerFileBase handler = null;
                // Exact, case-sensitive match. Anything else, including the empty string from a
                // client that closed at once, is only logged before the socket closes.
                if (command == SocketConstants.CmdSendFile)
                    handler = new ServerSendFile(ci);
                else if (command == SocketConstants.CmdGetFile)
                    handler = new ServerGetFile(ci);
                else
                    ServerFileBase._trace.TraceEvent(TraceEventType.Warning, 3, "OBDAVIA: SocketServer unknown command: " + command);

                if (handler != null && !handler.ProcessFileRequest())
                    ServerFileBase._trace.TraceEvent(TraceEventType.Warning, 3, "OBDAVIA: SocketServer request failed: " + command + " Handle: " + ci.Handle);
            }
            catch (Exception ex) {
                ServerFileBase._trace.TraceEvent(TraceEventType.Critical, 1, "OBDAVIA: SocketServer exception: " + ex.Message + ex.StackTrace);
            }
            finally {
                // Runs on every path, including unknown commands and exceptions, so each
                // connection's socket is closed here.
                ci.Socket.Close();
            }
        }

        /// <summary>Reads the client's opening command block; empty if the client went away.</summary>
        private static string ReceiveCommand(ConnectionInfo ci) {
            // Each Receive waits at most 30 seconds; a timeout throws a SocketException, which
            // Serve catches and logs.
            ci.Socket.ReceiveTimeout = 30000;
            int read = 0;
            // TCP may deliver the 4096-byte block in pieces, so reads repeat until it is full. A
            // Receive of 0 means the client closed, and decoding goes ahead with what arrived.
            while (read < ci.Buffer.Length) {
                int n = ci.Socket.Receive(ci.Buffer, read, ci.Buffer.Length - read, SocketFlags.None);
                if (n == 0)
                    break;
                read += n;
            }
            string command = Encoding.UTF8.GetString(ci.Buffer, 0, read);
            // The block is zero-padded, so the command ends at the first NUL: "GetFile" followed
            // by 4089 zeros gives "GetFile". With no NUL the whole text is returned.
            int nul = command.IndexOf('\0');
            return nul >= 0 ? command.Substring(0, nul) : command;
        }
    }
}

using System.Net.Sockets;

namespace OBDAVIA.Library.CommServer {
    /// <summary>
    /// One client connection of the socket file server: its socket, the command buffer
    /// (SocketConstants.CmdBufrSize bytes) and a number that names it in the trace.
    /// </summary>
    public class ConnectionInfo {
        public Socket Socket;
        public byte[] Buffer;
        public int Handle;

        public ConnectionInfo(Socket socket, int handle) {
            Socket = socket;
            Handle = handle;
            Buffer = new byte[SocketConstants.CmdBufrSize];
        }
    }
}

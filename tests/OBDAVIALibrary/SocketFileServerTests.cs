/*
 * Drives the socket file server over a real loopback TCP connection. The constructor starts the
 * server with the database off and connects one client; Dispose closes that client before stopping
 * the server. Send zero-pads every command into one CmdBufrSize block. Receive reads exactly one
 * block and trims the trailing zeros, so both sides agree on where each command ends. Raw file
 * bodies go through client.Send and ReceiveBytes, outside the block framing.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using OBDAVIA.Library.CommServer;
using OBDAVIA.Library.Data;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// The socket file server on 127.0.0.1, spoken to as its clients do: commands in blocks of
    /// SocketConstants.CmdBufrSize bytes, then the file body.
    /// </summary>
    public class SocketFileServerTests : IDisposable
    {
        readonly Socket client;

        public SocketFileServerTests()
        {
            Database.UseDB = false;
            SocketServer.Instance.StartServer();
            // A 20-second receive timeout makes a silent server fail the fact instead of hanging
            // the run.
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 20000 };
            client.Connect("127.0.0.1", SocketServer.Instance.Port);
        }

        public void Dispose()
        {
            client.Close();
            SocketServer.Instance.StopServer();
        }

        void Send(string command)
        {
            byte[] block = new byte[SocketConstants.CmdBufrSize];
            // The unwritten bytes stay zero, which Receive trims; a command longer than the block
            // makes GetBytes throw.
            Encoding.UTF8.GetBytes(command, 0, command.Length, block, 0);
            client.Send(block);
        }

        byte[] ReceiveBytes(int count)
        {
            byte[] data = new byte[count];
            // TCP may deliver fewer bytes than asked, so this loops until count bytes arrive.
            // Receive returning 0 means the server closed, and that is raised as IOException,
            // which the zero-size fact expects.
            for (int read = 0, n; read < count; read += n)
                if ((n = client.Receive(data, read, count - read, SocketFlags.None)) == 0)
                    throw new IOException("server closed after " + read + " bytes");
            return data;
        }

        string Receive() => Encoding.UTF8.GetString(ReceiveBytes(SocketConstants.CmdBufrSize)).TrimEnd('\0');

        [Fact]
        public void UploadedJobFileIsReceivedWholeAndAcknowledged()
        {
            // The body is 19 ASCII bytes, the size the second fact announces as "19".
            byte[] body = Encoding.ASCII.GetBytes("cmb body 0123456789");
            // First request: file name and size. The server answers OK and then the temp file name
            // it stores the upload under.
            Send(SocketConstants.CmdSendFile); Send("part.cmb"); Send(body.Length.ToString());
            Assert.Equal(SocketConstants.CmdOK, Receive());
            string tempName = Receive();

            // The second request is sent in this order, and OK is expected only after CmdSendFile
            // and "dest" are repeated.
            Send(SocketConstants.CmdSendFile); Send("dest"); Send("42"); Send("m5");
            Send(SocketConstants.CmdSendFile); Send("dest");
            Assert.Equal(SocketConstants.CmdOK, Receive());
            Send(body.Length.ToString());
            Assert.Equal(SocketConstants.CmdOK, Receive());
            client.Send(body);

            // The acknowledgement is CmdTransferred followed by the byte count, here
            // CmdTransferred + "19".
            Assert.Equal(SocketConstants.CmdTransferred + body.Length, Receive());
            // without a database job 42 is not found, so the upload stays in the temp file
            string received = Path.Combine(Path.GetTempPath(), tempName);
            Assert.Equal(body, File.ReadAllBytes(received));
            File.Delete(received);
        }

        [Fact]
        public void AZeroSecondFileSizeIsRefusedAndNoFileIsKept()
        {
            Send(SocketConstants.CmdSendFile); Send("part.cmb"); Send("19");
            Assert.Equal(SocketConstants.CmdOK, Receive());
            string tempName = Receive();

            Send(SocketConstants.CmdSendFile); Send("dest"); Send("42"); Send("m5");
            Send(SocketConstants.CmdSendFile); Send("dest");
            Assert.Equal(SocketConstants.CmdOK, Receive());
            // A declared size of 0 is answered with CmdError instead of OK.
            Send("0");
            Assert.Equal(SocketConstants.CmdError, Receive());

            // nothing was transferred: the server ends the request and keeps no file
            Assert.Throws<IOException>(() => Receive());
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), tempName)));
        }

        [Fact]
        public void RequestedJobLogIsSentAsACopy()
        {
            string log = Path.GetTempFileName();
            File.WriteAllText(log, "job log line");
            Send(SocketConstants.CmdGetFile); Send("JOBLOG.LOG"); Send(log);

            // Roles reverse for a get: the server announces CmdSendFile and the name, then waits
            // for OK before it sends the size, and again before it sends the body.
            Assert.Equal(SocketConstants.CmdSendFile, Receive());
            Assert.Equal("JOBLOG.LOG", Receive());
            Send(SocketConstants.CmdOK);
            int size = int.Parse(Receive());
            Send(SocketConstants.CmdOK);
            Assert.Equal("job log line", Encoding.ASCII.GetString(ReceiveBytes(size)));
            // The client acknowledges the way the server does on upload, with CmdTransferred plus
            // the size.
            Send(SocketConstants.CmdTransferred + size);
            // The source log is still there afterwards, so the server sent a copy rather than
            // moving it.
            Assert.True(File.Exists(log));
            File.Delete(log);
        }
    }
}

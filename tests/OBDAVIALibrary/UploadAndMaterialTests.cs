using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using OBDAVIA.Library;
using OBDAVIA.Library.CommServer;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Security;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// An upload to the socket file server on 127.0.0.1 whose second file size is no size.
    /// </summary>
    public class UploadRefusedTests : IDisposable
    {
        readonly Socket client;

        public UploadRefusedTests()
        {
            Database.UseDB = false;
            SocketServer.Instance.StartServer();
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
            Encoding.UTF8.GetBytes(command, 0, command.Length, block, 0);
            client.Send(block);
        }

        string Receive()
        {
            byte[] data = new byte[SocketConstants.CmdBufrSize];
            for (int read = 0, n; read < data.Length; read += n)
                if ((n = client.Receive(data, read, data.Length - read, SocketFlags.None)) == 0)
                    return null;
            return Encoding.UTF8.GetString(data).TrimEnd('\0');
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
            Send("0");
            Assert.Equal(SocketConstants.CmdError, Receive());

            // nothing was transferred: the server ends the request and keeps no file
            Assert.Null(Receive());
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), tempName)));
        }
    }

    /// <summary>
    /// Material containers against the database (the SQL Server stand-in), logged in as the
    /// seeded administrator.
    /// </summary>
    [Trait("Needs", "Database")]
    public class MaterialContainerTests : IDisposable
    {
        public MaterialContainerTests()
        {
            Database.UseDB = true;
            Assert.True(OBDAVIAPrincipal.Login("admin", "obdavia-admin"));
        }

        public void Dispose()
        {
            OBDAVIAPrincipal.Logout();
            Database.UseDB = false;
        }

        [Fact]
        public void ANewContainerSavedThroughItsListIsStored()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            MaterialMgr materials = new MaterialMgr();
            MaterialType type = materials.AddMaterialType("ABS " + tag);

            MaterialContainer container = materials.AddMaterialContainer();
            container.SerialNumber = "SN" + tag;
            container.MaterialTypeID = type.MaterialTypeID;
            container.ManufacturedDate = DateTime.Today;
            container.RemainingMaterial = 42.5;
            materials.SaveMaterialContainers();

            MaterialContainer stored = materials.GetMaterialContainers(true).Cast<MaterialContainer>().SingleOrDefault(c => c.SerialNumber == "SN" + tag);
            Assert.NotNull(stored);
            Assert.Equal(42.5, stored.RemainingMaterial);
        }
    }
}

// Stands in for Microsoft SQL Server, which can't run here: a TDS endpoint on 127.0.0.1 that
// System.Data.SqlClient connects to. Each login is checked against MariaDB and each stored
// procedure call or batch is run there (Session.cs, Bridge.cs); SqlDependency's Service Broker
// statements and query notifications are answered by Broker.cs.
//
//   mono SqlServerStandIn.exe [--port 1433] [--mariadb "Server=127.0.0.1;Port=3306"]
//                             [--database OBDAVIA] [--verbose]
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    internal sealed class Options
    {
        public int Port = 1433;
        public string MariaDb = "Server=127.0.0.1;Port=3306";
        public string DefaultDatabase = "OBDAVIA";
        public bool Verbose;
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            var options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": options.Port = int.Parse(args[++i]); break;
                    case "--mariadb": options.MariaDb = args[++i]; break;
                    case "--database": options.DefaultDatabase = args[++i]; break;
                    case "--verbose": options.Verbose = true; break;
                    default:
                        Console.Error.WriteLine("usage: SqlServerStandIn [--port N] [--mariadb CONNECTIONSTRING] [--database NAME] [--verbose]");
                        return 2;
                }
            }

            var listener = new TcpListener(IPAddress.Loopback, options.Port);
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{options.Port}, MariaDB at {options.MariaDb}");
            int spid = 50;
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var session = new Session(client, options, Interlocked.Increment(ref spid));
                var thread = new Thread(() => { using (session) session.Run(); }) { IsBackground = true };
                thread.Start();
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Tests.RemoteNotify
{
    /// <summary>
    /// A real SMTP server for the tests: Debian's python3-aiosmtpd on 127.0.0.1:25 (the port
    /// SmtpClient uses for a bare host name), storing what it receives in a maildir.
    /// </summary>
    public sealed class SmtpServer : IDisposable
    {
        readonly Process _proc;
        public readonly string MailDir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));

        public SmtpServer()
        {
            string python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            _proc = Process.Start(new ProcessStartInfo(python,
                "-m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox " + MailDir)
            { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", 25)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("SMTP server did not start: " + _proc.StandardError.ReadToEnd());
        }

        /// <summary>The headers and body of each mail received so far, headers unfolded.</summary>
        public string[] Mails()
        {
            string dir = Path.Combine(MailDir, "new");
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(f => File.ReadAllText(f).Replace("\r\n ", " ").Replace("\n ", " ")).ToArray()
                : new string[0];
        }

        public void Clear()
        {
            foreach (string f in Mails().Length > 0 ? Directory.GetFiles(Path.Combine(MailDir, "new")) : new string[0])
                File.Delete(f);
        }

        public void Dispose()
        {
            try { _proc.Kill(); _proc.WaitForExit(5000); } catch (InvalidOperationException) { }
        }
    }
}

/*
 * Exercises the notification mail path against the shared SMTP fixture. Each test builds
 * NotifySettings that name the local server, with one enabled and one disabled recipient. It then
 * sends through StatusNotification or Notify and reads the received mails back from the fixture.
 * The status tests subscribe a list holding one printer and feed it status reports written to
 * temporary XML files. They check which reports produce mail: a state change, a long disconnect
 * and its end, and a rules file of another version.
 */
using System;
using System.IO;
using ModelServerTypes;
using global::RemoteNotify;
using Xunit;

namespace Tests.RemoteNotify
{
    /// <summary>
    /// xUnit creates one SmtpServer for all tests in this class and hands it to each instance, so
    /// mails from earlier tests stay in its maildir until cleared.
    /// </summary>
    public class NotifyTests : IClassFixture<SmtpServer>
    {
        readonly SmtpServer _smtp;

        public NotifyTests(SmtpServer smtp)
        {
            _smtp = smtp;
            // Clearing here, in every test's constructor, makes Assert.Single and Assert.Empty
            // below count only the mails of the running test.
            _smtp.Clear();
        }

        /// <summary>
        /// Builds enabled settings for the local server, with one recipient enabled and one
        /// disabled; the given names are the printers to report on, and the tests pass "*" or a
        /// single name.
        /// </summary>
        static NotifySettings Settings(params string[] modelers)
        {
            var s = new NotifySettings("RemoteNotifyFDMCC", false, false, null)
            { SmtpServer = "127.0.0.1", From = "printers@example.com", Enabled = true };
            s.EMailList.Add(new EMailRecipient("ops@example.com", true));
            s.EMailList.Add(new EMailRecipient("off@example.com", false));
            foreach (string m in modelers) s.ModelerList.Add(m);
            return s;
        }

        /// <summary>
        /// The list holds only printer P1 at the loopback address; firstDisconnect becomes its
        /// FirstDisconnect, which the disconnect test varies to make an outage count as short or
        /// long.
        /// </summary>
        static StatusNotification Subscribed(NotifySettings settings, DateTime firstDisconnect)
        {
            var list = new ModelersByName();
            list.Add(new Modeler { Name = "P1", InternalModel = "kapaa", IPAddress = "127.0.0.1", FirstDisconnect = firstDisconnect });
            var sn = new StatusNotification { Settings = settings };
            sn.Subscribe(list);
            return sn;
        }

        /// <summary>
        /// Writes a minimal status file carrying only the given state and returns its temporary
        /// path; the timeRemaining "1:05" comes out in mails as "1 hr 05 min".
        /// </summary>
        static string StatusXml(string state)
        {
            string f = Path.GetTempFileName();
            File.WriteAllText(f, "<Status><ExtractedStatus modelerState=\"" + state +
                "\" partName=\"A\" timeRemaining=\"1:05\" explanationType=\"INFO\" statusExplanation=\"\" /></Status>");
            return f;
        }

        [Fact]
        public void TestNotifySendsTestMailToEnabledRecipients()
        {
            new StatusNotification().TestNotify("Test subject", "Hello", Settings());
            string mail = Assert.Single(_smtp.Mails());
            Assert.Contains("Subject: Test subject", mail);
            Assert.Contains("ops@example.com", mail);
            // The disabled recipient must not appear anywhere in the mail, headers included.
            Assert.DoesNotContain("off@example.com", mail);
        }

        [Fact]
        public void IncompleteSettingsSendNothing()
        {
            NotifySettings s = Settings("*");
            // An empty server name leaves the settings incomplete, so TestNotify must send
            // nothing, ConfiguredForTestMessage is false and SendMessage throws instead of
            // sending.
            s.SmtpServer = "";
            new StatusNotification().TestNotify("Test subject", "Hello", s);
            var notify = new Notify { Settings = s };
            Assert.False(notify.ConfiguredForTestMessage);
            Assert.Throws<ApplicationException>(() => notify.SendMessage("x", "y", true));
            Assert.Empty(_smtp.Mails());
        }

        [Fact]
        public void StatusChangeMatchingRuleSendsMail()
        {
            StatusNotification sn = Subscribed(Settings("*"), DateTime.MinValue);
            sn.ModelerStatus("P1", StatusXml("Building"), "", 0);   // first report is only kept
            sn.ModelerStatus("P1", StatusXml("Building"), "", 0);   // no change
            sn.ModelerStatus("P9", StatusXml("Idle"), "", 0);       // not subscribed
            Assert.Empty(_smtp.Mails());

            // Building to Idle is the first change P1 reports, so exactly one mail follows, naming
            // the previous state.
            sn.ModelerStatus("P1", StatusXml("Idle"), "", 0);
            string mail = Assert.Single(_smtp.Mails());
            Assert.Contains("P1 (Fortus 250mc) - Status changed, Status=Idle", mail);
            Assert.Contains("Previous status: Building", mail);
            Assert.Contains("Time remaining: 1 hr 05 min", mail);
        }

        [Fact]
        public void PrinterThatStopsAnsweringSendsDisconnectThenResumeMail()
        {
            StatusNotification sn = Subscribed(Settings("P1"), DateTime.MinValue);
            sn.ModelerStatus("P1", StatusXml("Idle"), "ERROR: Unable to establish connection.", 38);
            Assert.Empty(_smtp.Mails());   // a short outage sends nothing

            // A first disconnect 16 minutes back makes the outage long enough for a mail; the
            // second identical report must not add another.
            sn = Subscribed(Settings("P1"), DateTime.Now.AddMinutes(-16));
            sn.ModelerStatus("P1", StatusXml("Idle"), "ERROR: Unable to establish connection.", 38);
            sn.ModelerStatus("P1", StatusXml("Idle"), "ERROR: Unable to establish connection.", 38);
            string mail = Assert.Single(_smtp.Mails());
            Assert.Contains("P1 - System not responding", mail);
            Assert.Contains("first failed to answer", mail);

            // A report with no error message means the printer answers again, which adds a second
            // mail.
            sn.ModelerStatus("P1", StatusXml("Idle"), "", 0);
            Assert.Equal(2, _smtp.Mails().Length);
            Assert.Contains(_smtp.Mails(), m => m.Contains("P1 - System responding again"));
        }

        [Fact]
        public void RulesFileOfAnotherVersionSendsErrorMail()
        {
            NotifySettings s = Settings("*");
            // A rules file of version 2.0 turns the next status change into an error mail in place
            // of the status mail.
            s.ConfigFile = Path.GetTempFileName();
            File.WriteAllText(s.ConfigFile, "<RemoteNotifyConfig><RNConfigVersion>2.0</RNConfigVersion></RemoteNotifyConfig>");
            StatusNotification sn = Subscribed(s, DateTime.MinValue);
            sn.ModelerStatus("P1", StatusXml("Building"), "", 0);
            sn.ModelerStatus("P1", StatusXml("Idle"), "", 0);
            string mail = Assert.Single(_smtp.Mails());
            Assert.Contains("** Status Notification error **", mail);
            Assert.Contains("not version 1.0", mail);
        }
    }
}

/*
 * Checks the notification options dialog and its helpers with real WinForms controls. The dialog
 * is built from StatusNotifySettings and a setup file listing printers, one per line. SaveSettings
 * copies what is on screen into a fresh settings object. One test answers the modal dialog and the
 * windows it opens, in turn, through Dialogs.Answer. It checks that refused input keeps each
 * dialog open with what was typed. CopyNotifySettings, PrinterListComparer and EMailAddressDialog
 * are checked on their own.
 */
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;
using StatusNotifyGUI;
using Tests.commonnet;
using Xunit;

namespace Tests.StatusNotifyGUI
{
    // Creates WinForms controls: run under xvfb-run.
    public class StatusNotifyOptionsTests
    {
        /// <summary>
        /// Recipient flags are strings: one exact "true" and one "True", which the tests use to see
        /// which spelling enables a recipient.
        /// </summary>
        private static StatusNotifySettings Settings()
        {
            StatusNotifySettings s = new StatusNotifySettings();
            s.Enabled = true;
            s.SMTPServer = "127.0.0.1";
            s.FromEmail = "cell@example.com";
            s.EMailRecipients.Add("ops@example.com", "true");
            s.EMailRecipients.Add("boss@example.com", "True");
            s.Modelers.Add("Alpha");
            return s;
        }

        /// <summary>
        /// Writes the lines to a temporary setup file; each line is one printer with tab-separated
        /// fields, the name first.
        /// </summary>
        private static string SetupFile(params string[] lines)
        {
            string path = Path.GetTempFileName();
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void OptionsDialogLoadsSettingsAndSavesWhatIsOnScreen()
        {
            // Two printers are listed, but the settings subscribe only Alpha, so Beta shows
            // unchecked.
            string setup = SetupFile("Alpha\tmaxum\t127.0.0.1\tLab\t", "Beta\tprodigy\t127.0.0.1\tShop\t");
            using (StatusNotifyOptions dlg = new StatusNotifyOptions(Settings(), setup))
            {
                StatusNotifySettings saved = new StatusNotifySettings();
                // Saving into an empty settings object shows that every value comes from the
                // controls and not from the object the dialog was given.
                dlg.SaveSettings(saved);

                Assert.True(saved.Enabled);
                Assert.Equal("127.0.0.1", saved.SMTPServer);
                Assert.Equal("cell@example.com", saved.FromEmail);
                // only the exact "true" enables a recipient; disabled ones are kept
                Assert.Equal("true", saved.EMailRecipients["ops@example.com"]);
                // The "True" recipient comes back as "false" but stays in the list.
                Assert.Equal("false", saved.EMailRecipients["boss@example.com"]);
                // only checked printers are saved
                Assert.Equal(new[] { "Alpha" }, ToArray(saved.Modelers));
            }
            File.Delete(setup);
        }

        [Fact]
        public void OptionsAndAddressDialogsStayOpenWithWhatWasTypedWhenTheirCheckRefusesIt()
        {
            string setup = SetupFile("Alpha\tmaxum\t127.0.0.1\tLab\t");
            using (StatusNotifyOptions dlg = new StatusNotifyOptions(Settings(), setup))
            {
                // Holds texts read inside the dialog callbacks, checked after the dialog has
                // closed.
                string[] kept = new string[2];
                DialogResult result = DialogResult.None;
                // The steps answer each window as it appears: OK with no server is refused, a
                // malformed address is refused and its dialog reopens with the text, and only the
                // last OK closes the options dialog.
                int taken = Dialogs.Answer(() => result = dlg.ShowDialog(),
                    Dialogs.On<StatusNotifyOptions>(d =>
                    {
                        Dialogs.Field(d, "txtFromEmail").Text = "desk@example.com";
                        // Clearing the server makes OK ask a question; answering No keeps the
                        // options dialog open.
                        Dialogs.Field(d, "txtSMTPServer").Text = "";
                        Dialogs.Click(d, "btnOK");
                    }),
                    Dialogs.Press("No"),   // "SMTP not configured": send anyway?
                    Dialogs.On<StatusNotifyOptions>(d =>
                    {
                        kept[0] = Dialogs.Field(d, "txtFromEmail").Text;
                        // Adds a recipient through the address dialog; the malformed address typed
                        // next is refused with a message that OK dismisses, and the address dialog
                        // opens again.
                        Dialogs.Click(d, "btnPeopleAdd");
                    }),
                    Dialogs.On<EMailAddressDialog>(d => { d.EMailAddress = "desk at example"; Dialogs.Click(d, "btnOK"); }),
                    Dialogs.Press("OK"),
                    Dialogs.On<EMailAddressDialog>(d =>
                    {
                        // The reopened address dialog still holds the refused text.
                        kept[1] = d.EMailAddress;
                        d.EMailAddress = "desk@example.com";
                        Dialogs.Click(d, "btnOK");
                    }),
                    Dialogs.On<StatusNotifyOptions>(d =>
                    {
                        Dialogs.Field(d, "txtSMTPServer").Text = "127.0.0.1";
                        Dialogs.Click(d, "btnOK");
                    }));

                // Seven steps taken means every expected window appeared, in order.
                Assert.Equal(7, taken);
                Assert.Equal(DialogResult.OK, result);
                // The From address typed before the refused OK survived it, and the refused
                // address was kept for editing.
                Assert.Equal(new[] { "desk@example.com", "desk at example" }, kept);
                StatusNotifySettings saved = new StatusNotifySettings();
                dlg.SaveSettings(saved);
                Assert.Equal("desk@example.com", saved.FromEmail);
                Assert.Equal("127.0.0.1", saved.SMTPServer);
                // An address added through the dialog is saved as enabled.
                Assert.Equal("true", saved.EMailRecipients["desk@example.com"]);
                // the Printers tab reads the dialog's own texts
                Assert.Equal(new[] { "Printers", "Report status changes of:" },
                    new[] { Dialogs.Field(dlg, "tabPrinters").Text, Dialogs.Field(dlg, "label2").Text });
            }
            File.Delete(setup);
        }

        [Fact]
        public void CopyNotifySettingsFillsTheServerSettings()
        {
            NotifySettings to = new NotifySettings("RemoteNotifyFDMCC", false, false, null);

            StatusNotifyOptions.CopyNotifySettings(Settings(), to);

            Assert.Equal("127.0.0.1", to.SmtpServer);
            Assert.Equal("cell@example.com", to.From);
            Assert.True(to.Enabled);
            Assert.True(to.EMailList["ops@example.com"].Enabled);
            // The "True" spelling gives a disabled entry here too.
            Assert.False(to.EMailList["boss@example.com"].Enabled);
            Assert.Equal(new[] { "Alpha" }, ToArray(to.ModelerList));
        }

        [Fact]
        public void CopyNotifySettingsIgnoresNull()
        {
            NotifySettings to = new NotifySettings("RemoteNotifyFDMCC", false, false, null);
            // A null source must leave the target unchanged.
            StatusNotifyOptions.CopyNotifySettings(null, to);
            Assert.Equal("", to.SmtpServer);
        }

        [Fact]
        public void PrinterListComparerSortsByColumnInEitherDirection()
        {
            ListViewItem a = new ListViewItem(new[] { "alpha", "Titan" });
            ListViewItem b = new ListViewItem(new[] { "Beta", "Maxum" });

            // In column 0 "alpha" precedes "Beta" and descending order reverses that; column 1
            // puts "Maxum" before "Titan".
            Assert.True(new PrinterListComparer(0, true).Compare(a, b) < 0);
            Assert.True(new PrinterListComparer(0, false).Compare(a, b) > 0);
            Assert.True(new PrinterListComparer(1, true).Compare(a, b) > 0);
        }

        [Fact]
        public void EMailAddressDialogTrimsTheAddress()
        {
            using (EMailAddressDialog dlg = new EMailAddressDialog("Add", "Address:"))
            {
                // The getter returns the address without its surrounding spaces.
                dlg.EMailAddress = "  ops@example.com ";
                Assert.Equal("ops@example.com", dlg.EMailAddress);
                Assert.Equal("Add", dlg.Text);
            }
        }

        private static string[] ToArray(StringCollection c)
        {
            string[] a = new string[c.Count];
            c.CopyTo(a, 0);
            return a;
        }
    }
}

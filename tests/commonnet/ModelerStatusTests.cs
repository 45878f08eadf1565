/*
 * Tests ModelerStatusData, which loads a printer's status XML into a DataSet and tells listeners
 * once per load. It also covers ModelerInfo's reading of reported status text and of the
 * controller version, and the enum names that share one value. Finally it checks the helper that
 * turns the printer's time text into a localized phrase.
 */
using System.IO;
using System.Text;
using commonnet;
using Xunit;

namespace Tests.commonnet
{
    public class ModelerStatusTests
    {
        /// <summary>
        /// One General element becomes a table with one row, and two Cassette elements become two
        /// rows of a "Cassette" table.
        /// </summary>
        private const string StatusXml =
            "<?xml version=\"1.0\"?><Status>" +
            "<General><modelerName>bench1</modelerName><modelerState>Building</modelerState></General>" +
            "<Cassette><bay>1</bay><material>ABS</material></Cassette>" +
            "<Cassette><bay>2</bay><material>SR30</material></Cassette></Status>";

        [Fact]
        public void StatusXmlIsReadIntoTablesAndListenersAreTold()
        {
            ModelerStatusData data = new ModelerStatusData();
            int events = 0;
            data.ModelerStatusDataChangeEvent += (s, o) => events++;

            // A successful load returns true and raises the change event once.
            Assert.True(data.SetDataSetFromXMLStream(this, new MemoryStream(Encoding.UTF8.GetBytes(StatusXml))));

            Assert.Equal(1, events);
            // Cell values are read as the element's text.
            Assert.Equal("Building", data.DataSet.Tables["General"].Rows[0]["modelerState"]);
            Assert.Equal(2, data.DataSet.Tables["Cassette"].Rows.Count);
            Assert.Equal("SR30", data.DataSet.Tables["Cassette"].Rows[1]["material"]);
        }

        [Fact]
        public void BrokenXmlFailsWithAnEmptyDataSetAndNullIsIgnored()
        {
            ModelerStatusData data = new ModelerStatusData();
            int events = 0;
            data.ModelerStatusDataChangeEvent += (s, o) => events++;

            // Truncated XML and a null stream both return false.
            Assert.False(data.SetDataSetFromXMLStream(this, new MemoryStream(Encoding.UTF8.GetBytes("<Status><General>"))));
            Assert.False(data.SetDataSetFromXMLStream(this, null));

            // Exactly one event is raised across the two failed calls, and afterwards every table
            // is empty, with no part of the broken document kept.
            Assert.Equal(1, events);
            foreach (System.Data.DataTable t in data.DataSet.Tables)
            {
                Assert.Equal(0, t.Rows.Count);
            }
        }

        [Theory]
        [InlineData("Part Done", ModelerState.PartDone, "Part done")]
        [InlineData(" idle ", ModelerState.Idle, "Idle")]
        [InlineData("Unable to establish a connection with bench1", ModelerState.Disconnected, "Disconnected")]
        [InlineData("Frobnicating", ModelerState.UNKNOWN, "Frobnicating")]
        public void ReportedStatusGivesStateAndShownText(string status, ModelerState state, string shown)
        {
            ModelerInfo info = new ModelerInfo();
            info.SetModelerStatus(this, status);

            Assert.Equal(state, info.ModelerState);
            Assert.Equal(shown, info.ModelerStatusLocalized);
        }

        [Fact]
        public void AliasSpellingsShareTheStateNumbers()
        {
            // Each pair of names is the same enum value, and UNKNOWN's number is 19.
            Assert.Equal(ModelerState.Building, ModelerState.Build);
            Assert.Equal(ModelerState.UNKNOWN, ModelerState.Unknown);
            Assert.Equal(19, (int)ModelerState.UNKNOWN);
            Assert.Equal(StatusMsgType.Error, StatusMsgType.BAD);
            Assert.Equal(StatusMsgType.Warning, StatusMsgType.WARN);
            Assert.Equal("Paused", ModelerStateUtil.ModelerStateToLocalizedString(ModelerState.Pause));
        }

        [Fact]
        public void ControllerVersionIsHiddenUntilThePrinterAnswers()
        {
            ModelerInfo info = new ModelerInfo();
            // Until any status has been set, the version reads as empty.
            info.SetControllerCMBVersion("9.2");
            Assert.Equal("", info.ControllerCMBVersion);

            info.SetModelerStatus(this, "Idle");
            // Once a status has been set, the test expects "9.2" back after "9.2.1" is given, not
            // the full string.
            info.SetControllerCMBVersion("9.2.1");
            Assert.Equal("9.2", info.ControllerCMBVersion);
        }

        [Theory]
        [InlineData("12:31", "12 hour(s) 31 minutes")]
        [InlineData("0:05:10", "0 hour(s) 5 minutes")]
        [InlineData("n/a", "n/a")]
        public void PrinterTimesAreShownLocalized(string raw, string shown)
        {
            // "12:31" is read as hours and minutes. In "0:05:10" the third field is dropped and
            // minutes lose the leading zero, and text not in time form is returned unchanged.
            Assert.Equal(shown, RaldezaUtil.LocalizeTimeRemaining(raw));
        }
    }
}

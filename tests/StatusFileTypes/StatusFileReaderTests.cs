/*
 * Checks StatusFileReader, which parses a raw printer status file of "set machineStatus(section) {
 * ... };" lines and writes it as XML tables that a DataSet reads back. Parse runs before SaveXML,
 * which adds the printer name, address and unit label. The tests then read the ExtractedStatus,
 * General, Cassette, MachineStatusCurrentJob and QueueItem tables. Bad input is reported through
 * the StsFileStatus value that Parse returns.
 */
using System;
using System.Data;
using System.IO;
using StatusFileTypes;
using Xunit;

namespace Tests.StatusFileTypes
{
    public class StatusFileReaderTests
    {
        // A building printer: the active job plus two queued jobs; 20 of model and 10 of support left.
        const string Raw =
            "set machineStatus(general) { modelerType kapaa modelerStatus Building modelerExplanation {Building part} " +
            "serverTime 1700003600 partTip T16 supportTip T12 modelMaterial ABS supportMaterial SR30 };\n" +
            "set machineStatus(cassette) { {spool 0 type model name ABS status LOADED remainingMatl 20} " +
            "{spool 1 type support name SR30 status LOADED remainingMatl 10} };\n" +
            "set machineStatus(currentJob) { jobName active jobid 7 startTime 1700000000 estimatedBuildTime 7200 " +
            "partTip T16 supportTip T12 partMatlName ABS supportMatlName SR30 partTotalMatl 10 partConsumed 4 " +
            "supportTotalMatl 5 supportConsumed 2 currentLayer 50 totalLayers 200 };\n" +
            "set machineStatus(queue) { {jobName A jobid 8 estimatedBuildTime 1800 partTip T16 supportTip T12 partMatlName ABS " +
            "supportMatlName SR30 partTotalMatl 10 supportTotalMatl 5 pack {0001,0002,0002}} " +
            "{jobName B jobid 9 estimatedBuildTime 3600 partTip T16 supportTip T12 partMatlName ABS supportMatlName SR30 " +
            "partTotalMatl 10 supportTotalMatl 5} };\n";

        /// <summary>
        /// Writes the text to a new temporary file and returns its path for the reader.
        /// </summary>
        static string Write(string text)
        {
            string f = Path.GetTempFileName();
            File.WriteAllText(f, text);
            return f;
        }

        /// <summary>
        /// Status times are Unix seconds, and the XML holds them as local DateTime, so expected
        /// values go through the same conversion to match in any time zone.
        /// </summary>
        static DateTime Local(long secs) => DateTimeOffset.FromUnixTimeSeconds(secs).LocalDateTime;

        [Fact]
        public void RawStatusBecomesXmlTablesWithQueue()
        {
            string xml = Path.GetTempFileName();
            // SaveXML's output is read only after the reader has been disposed.
            using (var reader = new StatusFileReader(Write(Raw)))
            {
                Assert.Equal(StsFileStatus.OK, reader.Parse());
                Assert.Equal(StsFileStatus.OK, reader.SaveXML(xml, "P1", "127.0.0.1", "inches"));
            }
            var ds = new DataSet("Status");
            ds.ReadXml(xml, XmlReadMode.Auto);

            DataRow ex = ds.Tables["ExtractedStatus"].Rows[0];
            Assert.Equal("Building", ex["modelerState"]);
            Assert.Equal("P1", ex["currentModeler"]);
            // Progress is current layer 50 of 200 total layers, in percent: 25.
            Assert.Equal("25", ex["jobProgress"]);
            // The active job started at 1700000000 and takes 7200 s, so it ends at 1700007200;
            // server time 1700003600 leaves 3600 s, shown as 1:00.
            Assert.Equal("1:00", ex["timeRemaining"]);
            Assert.Equal(20f, (float)ex["modelMatlRemainingSpool"]);
            Assert.Equal(Local(1700003600), (DateTime)ds.Tables["General"].Rows[0]["serverTime"]);
            Assert.Equal(2, ds.Tables["Cassette"].Rows.Count);
            // Checks that partConsumed is read back as the float 4.
            Assert.Equal(6f, (float)ds.Tables["MachineStatusCurrentJob"].Rows[0]["partConsumed"] + 2f);

            // the active job first, then the queue; each completes after the one before it
            DataTable q = ds.Tables["QueueItem"];
            Assert.Equal(3, q.Rows.Count);
            Assert.Equal("01:Active", q.Rows[0]["warning"]);
            // The active job completes at start plus estimatedBuildTime: 1700000000 + 7200.
            Assert.Equal(Local(1700007200), (DateTime)q.Rows[0]["completetime"]);
            // Model left after the active job is spool 20 minus the part still to use, 10 − 4 = 6,
            // giving 14.
            Assert.Equal(14f, (float)q.Rows[0]["remainingPart"]);
            Assert.Equal("", q.Rows[1]["warning"]);
            // Queued job A starts when the active job ends and takes 1800 s: 1700007200 + 1800 =
            // 1700009000.
            Assert.Equal(Local(1700009000), (DateTime)q.Rows[1]["completetime"]);
            // Job A needs 10 of model from the 14 left, leaving 4.
            Assert.Equal(4f, (float)q.Rows[1]["remainingPart"]);
            // The pack list {0001,0002,0002} is shown with repeats counted: 0001 once, 0002 twice.
            Assert.Equal("0001, 0002*2", q.Rows[1]["pack"]);
            // 1800 seconds shown as hours:minutes.
            Assert.Equal("0:30", q.Rows[1]["estimatedBuildTime"]);
            // Job B needs 10 of model with only 4 left, so it carries a numbered warning and its
            // remaining model stops at 0.
            Assert.StartsWith("03:Job cannot complete: Model material will be depleted", (string)q.Rows[2]["warning"]);
            Assert.Equal(0f, (float)q.Rows[2]["remainingPart"]);
        }

        [Fact]
        public void SpaceBeforeSectionSemicolonKeepsEverySection()
        {
            string xml = Path.GetTempFileName();
            // Puts a space before every section's semicolon; parsing must still find all three
            // kinds of section.
            using (var reader = new StatusFileReader(Write(Raw.Replace("};", "} ;"))))
            {
                Assert.Equal(StsFileStatus.OK, reader.Parse());
                Assert.Equal(StsFileStatus.OK, reader.SaveXML(xml, "P1", "127.0.0.1", "inches"));
            }
            var ds = new DataSet("Status");
            ds.ReadXml(xml, XmlReadMode.Auto);
            Assert.Equal("Building", ds.Tables["ExtractedStatus"].Rows[0]["modelerState"]);
            Assert.Equal(2, ds.Tables["Cassette"].Rows.Count);
            Assert.Equal(3, ds.Tables["QueueItem"].Rows.Count);
        }

        [Fact]
        public void ParseReportsUnknownTypeAndBadFiles()
        {
            // A restrict list that lacks the file's modeler type kapaa makes Parse return
            // ModelerNotFound.
            using (var r = new StatusFileReader(Write(Raw)) { ModelerRestrictList = "solo, lanai" })
                Assert.Equal(StsFileStatus.ModelerNotFound, r.Parse());
            // A file with only an empty queue section fails, as does a missing file; an unclosed
            // brace is a parsing error instead.
            using (var r = new StatusFileReader(Write("set machineStatus(queue) { };")))
                Assert.Equal(StsFileStatus.Failure, r.Parse());
            using (var r = new StatusFileReader(Write("set machineStatus(general) { modelerStatus {Idle };")))
                Assert.Equal(StsFileStatus.ParsingError, r.Parse());
            using (var r = new StatusFileReader(Path.Combine(Path.GetTempPath(), "no-such-status.raw")))
                Assert.Equal(StsFileStatus.Failure, r.Parse());
        }
    }
}

/*
 * Tests the printer, cassette and job items that a printer status is built from. It covers turning
 * a printer item into a Printer, serial numbers and UDN strings derived from each other, and diff
 * reports between two items. It also covers a cassette's status check, and a job's completion
 * shares and change notices. None of these tests send commands to the engine.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Telnedex;
using Telnedex.ServiceTypes.PrinterStatus;
using Xunit;

namespace Tests.TelnedexServiceTypesPrinterStatu
{
    // PrinterStatusItem holds a WPF BitmapSource and can't load under Mono; the printer and
    // cassette items it is built from are tested here.
    public class PrinterItemTests
    {
        [Fact]
        public void PrinterItemBecomesPrinterWithPaddedSerialAndUdn()
        {
            // The test expects "P123" to come out as "P00123" in the Printer and in the UDN, where
            // the UDN is the type name followed by that serial.
            var item = new PrinterItem(PrinterTypes.hana, "Lab", "room 2", IPAddress.Parse("127.0.0.1")) { SerialNumber = "P123" };
            Printer p = item.ToPrinter();
            Assert.Equal(("Lab", "room 2", "P00123", PrinterTypes.hana), (p.Name, p.Location, p.SerialNumber, p.Gender.Type));
            Assert.Equal("hanaP00123", item.UDN);
            Assert.Equal("Lab (hana)", item.NameAndTypeLabel);
        }

        [Fact]
        public void SerialNumberDerivedFromUdn()
        {
            // Going the other way, setting the UDN gives the serial that follows the type name
            // "kaia".
            var item = new PrinterItem(PrinterTypes.kaia, "A", "", IPAddress.Loopback) { UDN = "kaiaK00042" };
            Assert.Equal("K00042", item.SerialNumber);
            // ReportDiffs returns null when it finds no difference, so a copy made without the
            // Gender must compare equal to the item.
            Assert.Null(PrinterItem.ReportDiffs(item, item.DeepCopyWithoutGender()));
        }

        [Fact]
        public void CassetteWithoutNameInLimboIsNotPresent()
        {
            // A cassette with no name that reports "isInLimbo" must be marked not present once
            // ValidateStatus has run.
            var c = new CassetteItem(3, CassetteStatusExtensions.Parse("isInLimbo"), 4);
            c.ValidateStatus();
            Assert.Equal((CassetteStatus.isNotPresent, MaterialTypes.Ribbon), (c.Status, c.MaterialType));
            // The diff report writes each differing field as "Name - old/new, ", keeping the
            // trailing comma and space.
            Assert.Equal("Status - isNotPresent/Loaded, ", CassetteItem.ReportDiffs(c, new CassetteItem(3, CassetteStatus.Loaded, 4)));
        }

        [Fact]
        public void FinishedJobSharesAreWholeOnTheFractionScale()
        {
            // The constructor sets 120 minutes, 10 of model material and 5 of support material as
            // the job's totals. The shares are fractions: 30/120, 150/600 and 2.5/10 each give
            // 0.25.
            var job = new JobItem("A", DateTime.Now, 120, 10, 5, "T16", "T12", "ABS", "SR30")
                { ElapsedBuildTimeMins = 30, TotalLayers = 600, CurrentLayer = 150, ModelMaterialConsumed = 2.5 };
            Assert.Equal((0.25, 0.25, 0.25), (job.PctCompleteTime, job.PctCompleteLayer, job.PctCompleteModelMaterial));

            job.ElapsedBuildTimeMins = 120;
            job.CurrentLayer = 600;
            job.ModelMaterialConsumed = 10;
            job.SupportMaterialConsumed = 5;
            // At the planned totals each share is exactly 1.0, not 100, despite the "Pct" names.
            Assert.Equal((1.0, 1.0, 1.0, 1.0), (job.PctCompleteTime, job.PctCompleteLayer, job.PctCompleteModelMaterial, job.PctCompleteSupportMaterial));
        }

        [Fact]
        public void CompletingAJobAnnouncesTheMaterialLeft()
        {
            var job = new JobItem("A", DateTime.Now, 120, 10, 5, "T16", "T12", "ABS", "SR30")
                { ElapsedBuildTimeMins = 30, ModelMaterialConsumed = 2.5, SupportMaterialConsumed = 1 };
            var changed = new List<string>();
            job.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Before completion 7.5 of model material and 4 of support material would remain.
            // Setting the completion time is expected to bring both to zero and to raise
            // PropertyChanged for each.
            job.CompletionDateTime = DateTime.Now;
            Assert.Equal((0.0, 0.0), (job.ModelMaterialRemaining, job.SupportMaterialRemaining));
            Assert.Contains("ModelMaterialRemaining", changed);
            Assert.Contains("SupportMaterialRemaining", changed);
        }
    }
}

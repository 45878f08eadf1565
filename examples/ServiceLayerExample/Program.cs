using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Telnedex;
using Telnedex.Insight.Interop;
using Telnedex.Jobs;
using Telnedex.Printers;
using Telnedex.ProcessingHistory;
using Telnedex.ServiceLayer.General;
using Telnedex.ServiceLayer.STLPacking;

// Prepares one STL and sends it to a printer through the Telnedex service layer, against the
// engine stand-in: the simulated printer "Lab" (a quantum at 127.0.0.1) and the part are made
// in a temp folder.
static class Program
{
    static int Main()
    {
        string dir = Path.Combine(Path.GetTempPath(), "service-layer-example");
        // Removes the previous run so each run starts from the same files.
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(Path.Combine(dir, "printers", "Lab"));
        File.WriteAllText(Path.Combine(dir, "printers", "Lab", "printer"), "type quantum\nip 127.0.0.1\n");
        // Set before any service is created, so the printers folder made above is the one used.
        Environment.SetEnvironmentVariable("ENGINE_PRINTERS", Path.Combine(dir, "printers"));

        var general = new GeneralService("Print Wizard", "1.0");
        foreach (var units in general.GetDefaultUnitSystemList())
            Console.WriteLine("unit system: {0} ({1})", units.Name, units.UnitSystem);

        var packing = new STLPackingService();
        Console.WriteLine("printer at 127.0.0.1: {0}", packing.VerifyPrinter(IPAddress.Loopback) ? "found" : "not found");

        // The job's part, a 1-inch tetrahedron, stands where packing leaves it (the temp STL).
        var job = new JobInfo(Path.Combine(dir, "job"), 1, "part", "part");
        Directory.CreateDirectory(job.JobFolder);
        // Four facets over the origin and the unit points on each axis. The normals are written as
        // zero.
        File.WriteAllText(job.STLTempFilename, "solid part\n" +
            Facet("0 0 0", "0 1 0", "1 0 0") + Facet("0 0 0", "1 0 0", "0 0 1") +
            Facet("0 0 0", "0 0 1", "0 1 0") + Facet("1 0 0", "0 1 0", "0 0 1") + "endsolid part\n");

        var gender = PrinterGender.FromPrinterType(PrinterTypes.quantum);
        gender.Envelope = PrinterInfo.GetBuildEnvelope(PrinterTypes.quantum);
        var printer = new Printer(gender, "Lab", "lab", IPAddress.Loopback);
        var options = new PrintOptions { SliceHeight = 0.01f, PartInterior = PartInteriorStyles.solid, SupportType = SupportTypes.basic };

        // Processing runs on other threads. Main blocks until completion or an error is raised.
        var done = new ManualResetEvent(false);
        bool ok = false;
        // Progress comes on pool threads, not always in order.
        JobProcessor.OperationProgress += (s, e) => Console.WriteLine("{0,5:0.0} %  {1,-32} {2}",
            e.OperationProgress.TotalPctCompl, e.OperationProgress.OperationLabel, e.OperationProgress.Message);
        // ok is set before the event, so it is already true when WaitOne returns.
        JobProcessor.ProcessingCompleted += (s, e) => { ok = true; done.Set(); };
        JobProcessor.ProcessingError += (s, e) => { Console.WriteLine("error in {0}: {1}", e.Operation, e.Error.Message); done.Set(); };
        JobProcessor.ProcessJobs(new List<JobInfo> { job }, options, printer,
            new List<ProcHistPart>(), new List<ProcHistPack> { new ProcHistPack() }, false);
        done.WaitOne();

        // The queue file is read only after a completed run.
        Console.WriteLine(ok ? "sent; the printer's queue: " + File.ReadAllText(Path.Combine(dir, "printers", "Lab", "queue")).Trim() : "not sent");
        // The exit code is 0 only when processing completed.
        return ok ? 0 : 1;
    }

    static string Facet(string a, string b, string c) =>
        " facet normal 0 0 0\n  outer loop\n   vertex " + a + "\n   vertex " + b + "\n   vertex " + c + "\n  endloop\n endfacet\n";
}

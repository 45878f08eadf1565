/*
 * Drives JobProcessor end to end against simulated printers. Each test creates a job folder with a
 * two-facet STL, starts ProcessJobs for one printer, and waits for the completed, error or aborted
 * event raised on other threads. The fixture points ENGINE_PRINTERS and XDG_CONFIG_HOME at a root
 * below the temp folder and records the engine variables in EngineVars first. Dispose puts all of
 * them back, because the engine keeps its settings across tests. Handlers are attached before each
 * run and detached in finally, so no later test receives this run's events.
 */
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
using Xunit;

namespace Tests.TelnedexJobs
{
    // JobProcessor drives the engine stand-in (stubs/engine): the simulated printers live in
    // ENGINE_PRINTERS, one folder each.
    [Collection("engine")]
    public class JobProcessorTests : IDisposable
    {
        /// <summary>
        /// Static, so all tests of the class share one root; the GUID keeps separate test runs
        /// apart.
        /// </summary>
        static readonly string Root = Path.Combine(Path.GetTempPath(), "telnedex-jobs-" + Guid.NewGuid().ToString("N"));
        readonly string oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
        readonly string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // The engine is one per process: the printer type and part settings the runs set are put back.
        static readonly string[] EngineVars = { "modelerType", "stlUnits", "defaultStlUnits", "stlScale", "sliceHeight", "partInteriorStyle", "supportType", "autoMinWall" };
        /// <summary>
        /// Field initializers run before the constructor, so these values are read before the
        /// constructor changes PrinterType; each "set name" with no value returns the current value
        /// into the 256-character buffer.
        /// </summary>
        readonly string[] engineWas = Array.ConvertAll(EngineVars, v =>
        {
            var sb = new System.Text.StringBuilder(256);
            Module1.doInsightCmd("set " + v, sb, sb.Capacity);
            return sb.ToString();
        });

        // The simulated printer "Lab" (quantum at 127.0.0.1); the processing history goes below Root.
        public JobProcessorTests()
        {
            Directory.CreateDirectory(Path.Combine(Root, "printers", "Lab"));
            File.WriteAllText(Path.Combine(Root, "printers", "Lab", "printer"), "type quantum\nip 127.0.0.1\n");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", Path.Combine(Root, "printers"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            global::Telnedex.Insight.InsightAPI.API.Vars.PrinterType = PrinterTypes.quantum;   // see PrinterInfoTests
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", oldPrinters);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
            // Each value is written back in braces so one containing spaces stays a single
            // argument.
            for (int i = 0; i < EngineVars.Length; i++)
                Module1.doInsightCmd("set " + EngineVars[i] + " {" + engineWas[i] + "}", null, 0);
        }

        /// <summary>
        /// The job folder goes below Root; the STL written to the job's temporary name has two
        /// triangles 20 units across, one at z 1 facing up and one at z 0 facing down.
        /// </summary>
        static JobInfo NewJob(string name)
        {
            string folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            var job = new JobInfo(folder, 1, name, name);
            File.WriteAllText(job.STLTempFilename,
                "solid cube\n facet normal 0 0 1\n  outer loop\n   vertex 0 0 1\n   vertex 20 0 1\n   vertex 0 20 1\n  endloop\n endfacet\n" +
                " facet normal 0 0 -1\n  outer loop\n   vertex 0 0 0\n   vertex 0 20 0\n   vertex 20 0 0\n  endloop\n endfacet\nendsolid cube\n");
            return job;
        }

        // Runs one job to the printer at ip and returns the event that ended the run. The reports
        // come on pool threads in no set order: the run ends with the last one made on the thread
        // that reports its end (ending).
        static string Run(JobInfo job, IPAddress ip, List<OperationProgressInfo> progress, out ProcessingErrorEventArgs error, out OperationProgressInfo ending)
        {
            // The printer uses the quantum type and its build envelope, matching the simulated
            // printer's file.
            var gender = PrinterGender.FromPrinterType(PrinterTypes.quantum);
            gender.Envelope = PrinterInfo.GetBuildEnvelope(PrinterTypes.quantum);
            var printer = new Printer(gender, "Lab", "lab", ip);
            var options = new PrintOptions { SliceHeight = 0.01f, PartInterior = PartInteriorStyles.solid, SupportType = SupportTypes.basic };
            var done = new ManualResetEvent(false);
            string end = null;
            ProcessingErrorEventArgs err = null;
            OperationProgressInfo last = null;
            // Each pool thread keeps its own last report, so the completed handler takes the last
            // report made on its thread, not one arriving late from another thread.
            var lastHere = new ThreadLocal<OperationProgressInfo>();
            OperationProgressEventHandler onProgress = (s, e) =>
            {
                // Stores a copy of the three fields the tests read.
                lastHere.Value = new OperationProgressInfo { Operation = e.OperationProgress.Operation, TotalPctCompl = e.OperationProgress.TotalPctCompl, Message = e.OperationProgress.Message };
                // Handlers run on several threads, so additions to the shared list are locked.
                lock (progress) progress.Add(lastHere.Value);
            };
            // end, err and last are written on the event's thread and read only after done is set.
            ProcessingCompletedEventHandler onDone = (s, e) => { end = "completed"; last = lastHere.Value; done.Set(); };
            ProcessingErrorEventHandler onError = (s, e) => { end = "error"; err = e; done.Set(); };
            JobProcessor.OperationProgress += onProgress;
            JobProcessor.ProcessingCompleted += onDone;
            JobProcessor.ProcessingError += onError;
            try
            {
                // ProcessJobs returns while processing goes on, as the cancel test relies on, so
                // the run is awaited below.
                JobProcessor.ProcessJobs(new List<JobInfo> { job }, options, printer, new List<ProcHistPart>(),
                    new List<ProcHistPack> { new ProcHistPack() }, false);
                // A run not ending within 60 seconds fails the test, with the handlers still
                // removed in finally.
                Assert.True(done.WaitOne(60000), "the run did not end");
            }
            finally
            {
                JobProcessor.OperationProgress -= onProgress;
                JobProcessor.ProcessingCompleted -= onDone;
                JobProcessor.ProcessingError -= onError;
            }
            error = err;
            ending = last;
            return end;
        }

        [Fact]
        public void JobIsSlicedSavedAndQueuedOnPrinter()
        {
            var progress = new List<OperationProgressInfo>();
            ProcessingErrorEventArgs error;
            OperationProgressInfo ending;
            string end = Run(NewJob("part1"), IPAddress.Loopback, progress, out error, out ending);

            // On failure the message names the failing operation and its error.
            Assert.True(end == "completed", error == null ? end : error.Operation + ": " + error.Error);
            // The simulated printer keeps its queue as a file in its folder; the job name there
            // shows the send reached it.
            string queue = File.ReadAllText(Path.Combine(Root, "printers", "Lab", "queue"));
            Assert.Contains("part1", queue);
            Assert.Contains(progress, p => p.Operation == JobOperations.WriteCMB);
            Assert.Contains(progress, p => p.Message.StartsWith("Starting Slicing job"));
            // The last report on the completing thread must be at 100 percent.
            Assert.Equal(100.0, ending.TotalPctCompl, 6);
        }

        [Fact]
        public void EveryRunRemovesItsTemporaryFiles()
        {
            foreach (string name in new[] { "part4", "part5" })
            {
                JobInfo job = NewJob(name);
                ProcessingErrorEventArgs error;
                string end = Run(job, IPAddress.Loopback, new List<OperationProgressInfo>(), out error, out _);

                Assert.True(end == "completed", error == null ? end : error.Operation + ": " + error.Error);
                Assert.False(File.Exists(job.STLTempFilename), name + ": the temporary STL was left");
                Assert.False(File.Exists(job.CMBTempFilenameActual), name + ": the temporary CMB was left");
            }
        }

        [Fact]
        public void UnreachablePrinterRaisesRecoverableSendError()
        {
            ProcessingErrorEventArgs error;
            string end = Run(NewJob("part2"), IPAddress.Parse("127.0.0.9"), new List<OperationProgressInfo>(), out error, out _);

            Assert.Equal("error", end);
            Assert.Equal((JobOperations.Send, true), (error.Operation, error.Recoverable));
        }

        [Fact]
        public void CancelDuringSlicingAbortsTheRun()
        {
            var gender = PrinterGender.FromPrinterType(PrinterTypes.quantum);
            gender.Envelope = PrinterInfo.GetBuildEnvelope(PrinterTypes.quantum);
            var options = new PrintOptions { SliceHeight = 0.01f, PartInterior = PartInteriorStyles.solid, SupportType = SupportTypes.basic };
            ProcessingAbortedEventArgs aborted = null;
            var ended = new ManualResetEvent(false);
            // Set on the first Slice progress report, so the cancel is made during slicing.
            var slicing = new ManualResetEvent(false);
            ProcessingAbortedEventHandler onAbort = (s, e) => aborted = e;
            ProcessingCompletedEventHandler onDone = (s, e) => ended.Set();
            ProcessingErrorEventHandler onError = (s, e) => ended.Set();
            EventHandler<InsightProgressChangedEventArgs> onProgress = (s, e) => { if (e.Operation == JobOperations.Slice) slicing.Set(); };
            JobProcessor.ProcessingAborted += onAbort;
            JobProcessor.ProcessingCompleted += onDone;
            JobProcessor.ProcessingError += onError;
            global::Telnedex.Insight.InsightAPI.API.Job.InsightProgressChanged += onProgress;
            // The engine has one progress callback per process and the main window's tests take
            // it over: this layer's own is put back, as it reports the slice and passes the cancel on.
            Type progress = typeof(global::Telnedex.Insight.InsightAPI).Assembly.GetType("Telnedex.Insight.Interop.InsightProgress");
            // Running the static constructor first makes sure progDelegate is set before it is
            // read.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(progress.TypeHandle);
            // Both the setter and the field are non-public, so they are reached by reflection.
            typeof(global::Telnedex.Insight.InsightAPI).Assembly.GetType("Telnedex.Insight.Interop.InsightInterop")
                .GetMethod("SetInsightProgressCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .Invoke(null, new[] { progress.GetField("progDelegate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) });
            // Each progress report of the engine's long steps takes 150 ms, so the cancel below,
            // made once the engine reports the slice, lands while the slice is running.
            Environment.SetEnvironmentVariable("ENGINE_STEP_MS", "150");
            try
            {
                JobProcessor.ProcessJobs(new List<JobInfo> { NewJob("part3") }, options, new Printer(gender, "Lab", "", IPAddress.Loopback),
                    new List<ProcHistPart>(), new List<ProcHistPack> { new ProcHistPack() }, false);
                Assert.True(slicing.WaitOne(10000), "the slice did not start");
                // Called from the test thread while the engine is slicing.
                JobProcessor.CancelProcessing();

                // The aborted event must arrive and its DoneEvent be set within 10 seconds.
                Assert.True(aborted != null && aborted.DoneEvent.WaitOne(10000));
                // Neither the completed nor the error event may follow within 2 seconds.
                Assert.False(ended.WaitOne(2000), "the run went on after the cancel");
            }
            finally
            {
                // Setting the variable to null removes it, so later runs go without the step
                // delay.
                Environment.SetEnvironmentVariable("ENGINE_STEP_MS", null);
                // the cancel interrupted the printer engine too: cleared for what comes next
                global::Telnedex.Insight.InsightAPI.API.Vars.ClearInterrupts();
                JobProcessor.ProcessingAborted -= onAbort;
                JobProcessor.ProcessingCompleted -= onDone;
                JobProcessor.ProcessingError -= onError;
                global::Telnedex.Insight.InsightAPI.API.Job.InsightProgressChanged -= onProgress;
            }
        }
    }
}

/*
 * Runs a Status server end to end. Start writes two printer folders under a fresh directory named
 * by ENGINE_PRINTERS, copies the sample modeler.setup beside this file into a fresh strata folder,
 * starts the status DLL and returns a Status over that folder. Results raised through
 * ModelerStatusEvent land in _events via OnStatus. WaitFor blocks on that list's monitor until a
 * matching entry appears or 30 seconds pass. The variable is process-wide, so Dispose puts back
 * the value the class found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using ModelServer;
using ModelServer.Data;
using Xunit;

namespace Tests.ModelServer
{
    /// <summary>
    /// The status server over the engine stand-in's simulated printers P1 and P2 (both at
    /// 127.0.0.1), listed in the sample modeler.setup beside this file.
    /// </summary>
    public class StatusTests : IDisposable
    {
        /// <summary>
        /// Guarded by its own monitor because OnStatus can run on another thread; WaitFor's
        /// predicates read index 0 as the name and index 3 as the source, and Read takes index 1.
        /// </summary>
        readonly List<string[]> _events = new List<string[]>();   // name, file, result, source
        /// <summary>
        /// Captured at construction, before any Start overwrites the variable, so that Dispose can
        /// restore it; it is null if the variable was unset.
        /// </summary>
        readonly string _oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");

        public void Dispose() => Environment.SetEnvironmentVariable("ENGINE_PRINTERS", _oldPrinters);

        // Each test starts with a fresh StatusWorker mutex of its own.
        public StatusTests() => StatusWorker.mutStatus = new Mutex();

        /// <summary>
        /// CallerFilePath fills path with this source file's compile-time path, so the sample setup
        /// is found beside the source and not beside the test binary.
        /// </summary>
        static string Here([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        static string NewDir()
        {
            // A GUID in N format (32 hex digits, no dashes) makes each call's directory distinct,
            // so no two tests share printer or setup folders.
            string d = Path.Combine(Path.GetTempPath(), "ms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        static Status Start()
        {
            // Each printer is a folder holding a 'printer' file of key-value lines; P1 reports
            // Idle and P2 Pause, the states the subscribe test reads back.
            string printers = NewDir();
            // Set before the DLL is started and before the Status is built, so anything that reads
            // ENGINE_PRINTERS afterwards sees this run's folder.
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", printers);
            Directory.CreateDirectory(Path.Combine(printers, "P1"));
            File.WriteAllText(Path.Combine(printers, "P1", "printer"), "type uprint\nip 127.0.0.1\nmodelerStatus Idle\n");
            Directory.CreateDirectory(Path.Combine(printers, "P2"));
            File.WriteAllText(Path.Combine(printers, "P2", "printer"), "type titan\nip 127.0.0.1\nmodelerStatus Pause\n");

            string strata = NewDir();
            Directory.CreateDirectory(Path.Combine(strata, "modelers"));
            // The Status is given the strata folder, and the setup goes into its modelers
            // subfolder.
            File.Copy(Path.Combine(Here(), "modeler.setup"), Path.Combine(strata, "modelers", "modeler.setup"));
            new ModelServerWinService().StartStatusDLL("ModelServerTests");
            // Both intervals are longer than WaitFor's 30-second limit.
            return new Status(strata) { FastInterval = TimeSpan.FromMinutes(1), SlowInterval = TimeSpan.FromMinutes(2) };
        }

        /// <summary>
        /// Drops length and cached. Adding and pulsing under the same lock lets a WaitFor blocked
        /// in Monitor.Wait check again at once, instead of at its next 500 ms timeout.
        /// </summary>
        void OnStatus(string name, string file, string result, int length, bool cached, string source)
        {
            lock (_events) { _events.Add(new[] { name, file, result, source }); Monitor.PulseAll(_events); }
        }

        /// <summary>
        /// Holds the lock throughout; Monitor.Wait releases it while waiting so OnStatus can add
        /// entries. Entries are never removed, so an earlier match also satisfies a later wait: the
        /// first P2 event would match e[0] == "P2" again.
        /// </summary>
        string[] WaitFor(Func<string[], bool> match)
        {
            lock (_events)
            {
                DateTime end = DateTime.Now.AddSeconds(30);
                string[] e;
                while ((e = _events.FirstOrDefault(match)) == null && DateTime.Now < end)
                    Monitor.Wait(_events, 500);
                // After 30 seconds without a match, e is still null and this assertion fails the
                // test.
                Assert.NotNull(e);
                return e;
            }
        }

        /// <summary>
        /// Loads a status file written by the server into a ModelerStatus, so tests can read its
        /// ExtractedStatus rows.
        /// </summary>
        static ModelerStatus Read(string file)
        {
            var ds = new ModelerStatus();
            ds.ReadXml(file);
            return ds;
        }

        [Fact]
        public void SubscribeReceivesStatusChangeCurrentThenStop()
        {
            Status status = Start();
            status.ModelerStatusEvent += OnStatus;
            string file = Path.GetTempFileName(), result = null;
            int length = 0;
            // Before Subscribe, the synchronous request is refused through the result string and
            // does not throw.
            status.GetXmlStatusSynch(file, "P1", ref result, ref length);
            Assert.Equal("Error: No active subscription.", result);

            status.Subscribe("P1");
            // Subscribing to P1 also brings P2's status; an empty result string means success.
            string[] p1 = WaitFor(e => e[0] == "P1");
            Assert.Equal("", p1[2]);
            Assert.Equal("Idle", Read(p1[1]).ExtractedStatus[0].modelerState);
            string[] p2 = WaitFor(e => e[0] == "P2");
            Assert.Equal("Pause", Read(p2[1]).ExtractedStatus[0].modelerState);

            // one-off requests beside the subscription
            status.GetXmlStatusSynch(file, "P2", ref result, ref length);
            // A one-off request writes the modeler it was asked about into currentModeler, here P2
            // while the subscription is on P1.
            Assert.Equal("", result);
            Assert.Equal("P2", Read(file).ExtractedStatus[0].currentModeler);
            // P9 is not in modeler.setup, so it is rejected as invalid.
            status.GetXmlStatusSynch(file, "P9", ref result, ref length);
            Assert.Equal("Error: Invalid modeler.", result);
            // Given an explicit address, an unknown name is refused as a connection failure and
            // not as an invalid modeler; this error has an upper-case ERROR prefix.
            status.GetXmlStatusSynch(file, "Ghost", "127.0.0.1", ref result, ref length);
            Assert.Equal("ERROR: Unable to establish connection.", result);

            // While subscribed, a cached status exists for P1; the request for all cached statuses
            // then reports entries whose source is 'cache'.
            Assert.True(status.GetCachedXmlStatusSynch(file, "P1", ref result, ref length));
            status.GetCachedStatusAsynchAll();
            WaitFor(e => e[0] == "P2" && e[3] == "cache");

            // Switching the subscription's current modeler produces an event for P2 whose source
            // is 'immediate'.
            status.SubscriptionChangeCurrentModeler("P2");
            WaitFor(e => e[0] == "P2" && e[3] == "immediate");

            // After unsubscribing, the cache lookup returns false.
            status.UnsubscribeSynch();
            Assert.False(status.GetCachedXmlStatusSynch(file, "P1", ref result, ref length));
        }

        [Fact]
        public void StatusRequestsStillWorkAfterAStatusServerIsStopped()
        {
            // A first server is started and disposed, so the test checks that requests through a
            // second Status started afterwards still work.
            Status stopped = Start();
            stopped.Dispose();   // e.g. the Schedule tab stops its status collection

            // A second Start makes fresh printer and strata folders and sets ENGINE_PRINTERS
            // again.
            Status status = Start();
            string file = Path.GetTempFileName(), result = null;
            int length = 0;
            // There is no Subscribe here: the overload with an address answers without a
            // subscription, unlike the name-only call in the other test.
            status.GetXmlStatusSynch(file, "P1", "127.0.0.1", ref result, ref length);
            Assert.Equal("", result);
            Assert.Equal("Idle", Read(file).ExtractedStatus[0].modelerState);
            status.Dispose();
        }
    }
}

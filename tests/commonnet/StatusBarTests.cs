/*
 * Checks the static progress event of RaldezaStatusBar and the resource texts that engine progress
 * messages are looked up in. The first test subscribes a handler that records each call as
 * "percent:message", drives SetProgress twice and unsubscribes in a finally block. The second
 * reads the application resource manager and formats the two "at" entries with a length.
 */
using System.Collections.Generic;
using commonnet;
using Xunit;

namespace Tests.commonnet
{
    public class StatusBarTests
    {
        [Fact]
        public void SetProgressTellsProgressListeners()
        {
            var seen = new List<string>();
            RaldezaStatusBar.ProgressEventHandler h = (p, m) => seen.Add(p + ":" + m);
            RaldezaStatusBar.ProgressEvent += h;
            try
            {
                RaldezaStatusBar.SetProgress(42, "Slicing at 1.0000");
                // A null message concatenates as nothing, so this call is recorded as "100:".
                RaldezaStatusBar.SetProgress(100, null);
            }
            finally
            {
                RaldezaStatusBar.ProgressEvent -= h;
            }
            Assert.Equal(new[] { "42:Slicing at 1.0000", "100:" }, seen);
        }

        // The main window looks each engine progress message up in this table ("Slicing at@l..@"
        // by its preamble, formatted with the length in display units).
        [Fact]
        public void EngineProgressMessagesHaveTexts()
        {
            var rm = RaldezaUtil.GetPucApplicationResources();
            foreach (string msg in new[] { "Reading STL file", "Create toolpaths", "Writing toolpath file", "Sending job", "Sending file" })
                Assert.False(string.IsNullOrEmpty(rm.GetString(msg)), msg);
            Assert.Equal("Slicing at 0.5000", string.Format(rm.GetString("Slicing at"), "0.5000"));
            Assert.Contains("0.5000", string.Format(rm.GetString("Supports at"), "0.5000"));
        }
    }
}

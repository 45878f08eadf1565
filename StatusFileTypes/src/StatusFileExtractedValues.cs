/*
 * Fills the ExtractedStatus keywords with raw values derived from the general, current-job and
 * cassette sections the object holds. The job keywords come from the current job only when the
 * machine is in a building state and that job has a name; otherwise they get fixed empty or zero
 * values, so both branches add the same keywords. Spool material is the sum over the loaded
 * cassette bays of one type. SaveXML calls this first, then builds the queue from these raw
 * values, and only then formats them.
 */
using System;
using System.Globalization;

namespace StatusFileTypes
{
    /// <summary>
    /// The derived values of ExtractedStatus, worked out from the sections the reader found.
    /// </summary>
    public partial class StatusFileExtracted
    {
        /// <summary>
        /// Fills the keywords from the other sections (raw values: times in seconds, amounts as
        /// numbers); ValidateTypedData formats them afterwards. The job values are those of the
        /// current job while the machine is in a building state, otherwise empty or zero.
        /// </summary>
        public void ExtractValues(string sModelerName)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            string state = (_general != null) ? _general.ValueByName("modelerStatus") : "";
            // A missing or empty status becomes "Unknown", so modelerState is never empty.
            if (state.Length == 0) state = "Unknown";

            AddKey("currentModeler", sModelerName);
            AddKey("modelerState", state);
            AddKey("explanationType", (_general != null) ? _general.ValueByName("explanationType") : "");
            AddKey("statusExplanation", (_general != null) ? _general.ValueByName("modelerExplanation") : "");
            AddKey("controllerVersion", (_general != null) ? _general.ValueByName("controllerVersion") : "");
            AddKey("controllerCMBVersion", (_general != null) ? _general.ValueByName("controllerCMBVersion") : "");

            // A current-job section with an empty jobName counts as idle, even in a building
            // state.
            bool active = isBuildingState(state) && _currentjob != null && _currentjob.ValueByName("jobName").Length > 0;
            int serverTime = (_general != null) ? _general.IntValueByName("serverTime") : 0;
            if (active)
            {
                int start = _currentjob.IntValueByName("startTime");
                // Elapsed is 0 when the start is missing or the server clock is not past it; for
                // example, a start of 1000 and a serverTime of 4600 give 3600.
                int elapsed = (start > 0 && serverTime > start) ? serverTime - start : 0;
                int current = _currentjob.IntValueByName("currentLayer");
                int total = _currentjob.IntValueByName("totalLayers");
                int remaining;
                // A timeRemaining that is present is used as given, even 0. Only a missing one is
                // estimated: estimatedBuildTime 5000 with elapsed 3600 gives 1400, and it never
                // goes below 0.
                if (_currentjob.ValueByName("timeRemaining").Length > 0)
                    remaining = _currentjob.IntValueByName("timeRemaining");
                else
                    remaining = Math.Max(_currentjob.IntValueByName("estimatedBuildTime") - elapsed, 0);
                // Integer percentage clamped to 0 through 100. Layer 37 of 150 gives 3700/150 =
                // 24. A total of 0 gives 0 and avoids dividing by zero.
                int progress = (total > 0) ? Math.Min(Math.Max(current * 100 / total, 0), 100) : 0;
                double partTotal = _currentjob.DoubleValueByName("partTotalMatl");
                double supportTotal = _currentjob.DoubleValueByName("supportTotalMatl");

                AddKey("partName", _currentjob.ValueByName("jobName"));
                AddKey("startTimeRaw", start.ToString(inv));
                AddKey("jobProgress", progress.ToString(inv));
                AddKey("jobElapsedTime", ComputeHourMinString(elapsed));
                AddKey("timeRemaining", remaining.ToString(inv));
                AddKey("layer", string.Format(inv, "{0}/{1}", current, total));
                AddKey("modelMatlTotalPart", partTotal.ToString(inv));
                AddKey("supportMatlTotalPart", supportTotal.ToString(inv));
                // Remaining part material is floored at 0 when the consumed amount exceeds the
                // total.
                AddKey("modelMatlRemainingPart", Math.Max(partTotal - _currentjob.DoubleValueByName("partConsumed"), 0).ToString(inv));
                AddKey("supportMatlRemainingPart", Math.Max(supportTotal - _currentjob.DoubleValueByName("supportConsumed"), 0).ToString(inv));
            }
            else
            {
                // These idle defaults match the active branch's keywords, so the row's columns do
                // not depend on the state.
                AddKey("partName", "");
                AddKey("startTimeRaw", "0");
                AddKey("jobProgress", "0");
                AddKey("jobElapsedTime", "");
                AddKey("timeRemaining", "0");
                AddKey("layer", "");
                AddKey("modelMatlTotalPart", "0");
                AddKey("supportMatlTotalPart", "0");
                AddKey("modelMatlRemainingPart", "0");
                AddKey("supportMatlRemainingPart", "0");
            }

            AddKey("modelMaterialName", (_general != null) ? _general.ValueByName("modelMaterial") : "");
            AddKey("supportMaterialName", (_general != null) ? _general.ValueByName("supportMaterial") : "");
            AddKey("modelMatlRemainingSpool", pvtSpoolRemaining("model").ToString(inv));
            AddKey("supportMatlRemainingSpool", pvtSpoolRemaining("support").ToString(inv));
            // the active job is listed first in the queue table
            AddKey("queueIndexAdjust", active ? "1" : "0");
        }

        //  Material left in the loaded bays of one type (model or support).
        private double pvtSpoolRemaining(string type)
        {
            double total = 0.0;
            // With no cassette section, both spool totals are 0.
            if (_cassette == null) return total;
            for (int i = 0; i < _cassette.BayCount; i++)
            {
                // The status is upper-cased and the type compared ignoring case, so bays with "not
                // loaded" or "?" are skipped in any case.
                string status = _cassette.BayValueByName(i, "status").ToUpperInvariant();
                if (string.Equals(_cassette.BayValueByName(i, "type"), type, StringComparison.OrdinalIgnoreCase)
                    && status != "NOT LOADED" && status != "?")
                {
                    total += _cassette.BayDoubleValueByName(i, "remainingMatl");
                }
            }
            return total;
        }
    }
}

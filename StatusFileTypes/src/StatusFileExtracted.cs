/*
 * Builds a combined status record from the other parsed section objects and gives it the same
 * formatting and XML output hooks as those sections. The constructor only stores the six section
 * references. ValidateTypedData formats the keys named in the static keyword arrays.
 * WriteXmlSchema and WriteXmlContent pass the same date-time and float arrays to the shared dump
 * helpers, so the schema and the content agree. StatusFileQueue.PopulateQueue reads values such as
 * queueIndexAdjust, startTimeRaw, timeRemaining and the spool remainders back from this object.
 */
using System;
using System.IO;
using System.Text;

namespace StatusFileTypes
{
    public partial class StatusFileExtracted : StatusFileObject
    {
        private static double QuantumInitialMaterialVolume = 267;

        /// <summary>
        /// Keys formatted as date-times; this array goes to both XML writers, so adding a key here
        /// changes the schema and the content together.
        /// </summary>
        private static readonly string[] _dateTimeKeywords = new string[]
        {
            "startTimeRaw"
        };

        /// <summary>
        /// Used only by ValidateTypedData; the two XML writers below receive the date-time and
        /// float arrays but not this one.
        /// </summary>
        private static readonly string[] _timeKeywords = new string[]
        {
            "timeRemaining"
        };

        /// <summary>
        /// Material quantities written with six decimal places by ValidateTypedData; PopulateQueue
        /// later reads the two RemainingSpool keys as doubles.
        /// </summary>
        private static readonly string[] _floatKeywords = new string[]
        {
            "modelMatlTotalPart",
            "supportMatlTotalPart",
            "modelMatlRemainingPart",
            "supportMatlRemainingPart",
            "modelMatlRemainingSpool",
            "supportMatlRemainingSpool"
        };

        /// <summary>
        /// The section references are stored exactly as passed, null included; nothing in the
        /// constructor checks them.
        /// </summary>
        private StatusFileGeneral _general = null;
        private StatusFileCassette _cassette = null;
        private StatusFilePreviousJob _previousjob = null;
        private StatusFileCurrentJob _currentjob = null;
        private StatusFileQueue _queue = null;
        private StatusFileMachine _machine = null;

        public StatusFileExtracted(StatusFileGeneral genObj,
            StatusFileCassette casObj,
            StatusFilePreviousJob prevjobObj,
            StatusFileCurrentJob curjobObj,
            StatusFileQueue queueObj,
            StatusFileMachine machineObj)
        {
            // completed turns true only after every assignment has run, so if anything throws
            // first, the finally block disposes the half-built object before the exception
            // propagates.
            bool completed = false;
            try
            {
                _general = genObj;
                _cassette = casObj;
                _previousjob = prevjobObj;
                _currentjob = curjobObj;
                _queue = queueObj;
                _machine = machineObj;
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    Dispose();
                }
            }
        }

        //---------------------------------------------------------------------
        //	Formats the date, time and float values.
        //
        override public void ValidateTypedData(string DisplayUnits)
        {
            // Runs the three formatters over their keyword groups; DisplayUnits plays no part
            // here.
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            FormatFloat(_floatKeywords, "F6");
        }

        //---------------------------------------------------------------------
        // Write the schema of the XMLContent(string sElement, StreamWriter wr)
        // method. This will be called by the external code to build the
        // entire schema.
        //
        override public void WriteXmlSchema(StreamWriter iostream)
        {
            // Takes the same keyword arrays as WriteXmlContent, so the schema describes exactly
            // the typed elements that the content writes.
            DumpSchema(this._keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }


        //---------------------------------------------------------------------
        // Write the content of the FileObject to the stream, that will get
        // used to write the XMLfile.
        //
        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, this._keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("extractedStatus");
            sb.AppendLine(base.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Exact, case-sensitive match against seven state strings; any other text, including a
        /// different casing, gives false, and a null argument throws a NullReferenceException.
        /// </summary>
        private bool isBuildingState(string modelerState)
        {
            if (modelerState.Equals("Building") ||
                modelerState.Equals("Pause") ||
                modelerState.Equals("Part Done") ||
                modelerState.Equals("Pending Start") ||
                modelerState.Equals("Auto Changeover") ||
                modelerState.Equals("CoolDown") ||
                modelerState.Equals("Out of Material"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Splits a count of seconds into whole hours and leftover minutes and drops the remaining
        /// seconds: 3725 gives 1 hr 2 min, and 125 gives 2 min. Zero or negative input returns an
        /// empty string, and 1 to 59 seconds gives 0 min.
        /// </summary>
        private string ComputeHourMinString(int seconds)
        {
            string result = "";

            if (seconds > 0)
            {
                int hours = seconds / 3600;
                int mins = (seconds - (hours * 3600)) / 60;

                if (hours <= 0)
                {
                    result = string.Format("{0} min", mins);
                }
                else
                {
                    result = string.Format("{0} hr {1} min", hours, mins);
                }
            }
            return result;
        }

        /// <summary>
        /// This class holds nothing of its own to release, so both paths only forward to the base
        /// class; the empty try keeps the base call inside a finally block.
        /// </summary>
        override protected void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try {
                }
                finally {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    } // end of class StatusFileExtracted
}

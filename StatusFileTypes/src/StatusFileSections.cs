using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace StatusFileTypes
{
    /// <summary>
    /// machineStatus(general): the machine as a whole. Keywords: modelerType, modelerStatus (the
    /// state: Idle, Building, Pause, Part Done, ...), modelerExplanation, explanationType,
    /// serverTime (seconds since 1970), partTip, supportTip, modelMaterial, supportMaterial,
    /// modCount, controllerVersion, controllerCMBVersion, the temperatures
    /// (envelope/part/support Current/SetTemp) and xmlMaterialLicensing.
    /// </summary>
    public class StatusFileGeneral : StatusFileObject
    {
        private static readonly string[] _dateTimeKeywords = new string[] { "serverTime" };

        public StatusFileGeneral(string objBody) : base(objBody)
        {
            ParseKeywordValues();
        }

        override public void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
        }

        override public void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, _dateTimeKeywords, null, null, null, iostream);
        }

        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, null, null, iostream);
        }

        public override string ToString()
        {
            return "machineStatus(general)" + Environment.NewLine + base.ToString();
        }
    }

    /// <summary>
    /// One job record: the current job, the previous job or a queued job. Keywords: jobName,
    /// jobid, owner, producer, comment, pack, submitTime/startTime/endTime (seconds since 1970),
    /// estimatedBuildTime/buildTime/timeRemaining (seconds), currentLayer, totalLayers,
    /// completionStatus, partTip, supportTip, partMatlName, supportMatlName,
    /// partTotalMatl/supportTotalMatl/partConsumed/supportConsumed, partMin/MaxX/Y/Z and
    /// thumbnail (base64).
    /// </summary>
    public class StatusFileJob : StatusFileObject
    {
        private static readonly string[] _dateTimeKeywords = new string[] { "submitTime", "startTime", "endTime" };
        private static readonly string[] _timeKeywords = new string[] { "estimatedBuildTime", "buildTime", "timeRemaining" };
        private static readonly string[] _floatKeywords = new string[]
        {
            "partTotalMatl", "supportTotalMatl", "partConsumed", "supportConsumed",
            "partMinX", "partMinY", "partMinZ", "partMaxX", "partMaxY", "partMaxZ"
        };
        private static readonly string[] _base64Keywords = new string[] { "thumbnail" };

        public StatusFileJob(string objBody) : base(objBody)
        {
            ParseKeywordValues();
        }

        override public void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            FormatFloat(_floatKeywords, "F6");
        }

        override public void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, _base64Keywords, iostream);
        }

        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, _base64Keywords, iostream);
        }
    }

    /// <summary>
    /// machineStatus(currentJob): the job on the machine now (keywords as StatusFileJob).
    /// </summary>
    public class StatusFileCurrentJob : StatusFileJob
    {
        public StatusFileCurrentJob(string objBody) : base(objBody)
        {
        }

        public override string ToString()
        {
            return "machineStatus(currentJob)" + Environment.NewLine + base.ToString();
        }
    }

    /// <summary>
    /// machineStatus(previousJob): the last job the machine ended (keywords as StatusFileJob).
    /// </summary>
    public class StatusFilePreviousJob : StatusFileJob
    {
        public StatusFilePreviousJob(string objBody) : base(objBody)
        {
        }

        public override string ToString()
        {
            return "machineStatus(previousJob)" + Environment.NewLine + base.ToString();
        }
    }

    /// <summary>
    /// One row of the queue table, filled by StatusFileQueue.PopulateQueue from a job record
    /// and the machine's material.
    /// </summary>
    public class StatusFileQueueItem : StatusFileObject
    {
        private static readonly string[] _itemKeywords = new string[]
        {
            "jobName", "jobid", "warning", "owner", "submitTime", "estimatedBuildTime", "completetime",
            "partTip", "supportTip", "partMatlName", "supportMatlName", "partTotalMatl", "supportTotalMatl",
            "remainingPart", "remainingSupport", "pack"
        };
        private static readonly string[] _dateTimeKeywords = new string[] { "submitTime", "completetime" };
        private static readonly string[] _timeKeywords = new string[] { "estimatedBuildTime" };
        private static readonly string[] _floatKeywords = new string[] { "partTotalMatl", "supportTotalMatl", "remainingPart", "remainingSupport" };

        public StatusFileQueueItem() : base()
        {
        }

        public override void InitKeys()
        {
            foreach (string k in _itemKeywords)
            {
                AddKey(k, "");
            }
        }

        override public void ValidateTypedData(string DisplayUnits)
        {
            FormatDateTime(_dateTimeKeywords);
            FormatTime(_timeKeywords);
            FormatFloat(_floatKeywords, "F6");
        }

        override public void WriteXmlSchema(StreamWriter iostream)
        {
            DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }

        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }
    }

    /// <summary>
    /// machineStatus(cassette): the material bays, one record each. Keywords: spool (bay
    /// number), type (model or support), name (material), status (LOADED, NOT LOADED, ...),
    /// initialMatl, remainingMatl, serialNumber, mfgLot, mfgDate and _1stUsageDate (seconds
    /// since 1970). Each bay is one Cassette row, the rows held by one Cassettes element.
    /// </summary>
    public class StatusFileCassette : StatusFileListObject
    {
        private static readonly string[] _dateTimeKeywords = new string[] { "mfgDate", "_1stUsageDate" };
        private static readonly string[] _floatKeywords = new string[] { "initialMatl", "remainingMatl" };

        private class Bay : StatusFileObject
        {
            public Bay(string body) : base(body) { ParseKeywordValues(); }
            public OrderedDictionary Keys { get { return _keys; } }
            public override void ValidateTypedData(string DisplayUnits)
            {
                FormatDateTime(_dateTimeKeywords);
                FormatFloat(_floatKeywords, "F6");
            }
            public override void WriteXmlSchema(StreamWriter iostream)
            {
                DumpSchema(_keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
            }
            public override void WriteXmlContent(string sElement, StreamWriter iostream)
            {
                DumpXmlContent(sElement, _keys, _dateTimeKeywords, null, _floatKeywords, null, iostream);
            }
        }

        private Bay[] _bays;

        public StatusFileCassette(string objBody) : base(objBody)
        {
            _bays = new Bay[_sElementArray.Length];
            for (int i = 0; i < _sElementArray.Length; ++i)
            {
                _bays[i] = new Bay(_sElementArray[i]);
            }
        }

        public int BayCount
        {
            get { return _bays.Length; }
        }

        /// <summary>
        /// The value of a keyword in bay index (0 based).
        /// </summary>
        public string BayValueByName(int index, string name)
        {
            return _bays[index].ValueByName(name);
        }

        public double BayDoubleValueByName(int index, string name)
        {
            return _bays[index].DoubleValueByName(name);
        }

        override public void ValidateTypedData(string DisplayUnits)
        {
            foreach (Bay b in _bays)
                b.ValidateTypedData(DisplayUnits);
        }

        //  The schema holds every keyword any bay has.
        override public void WriteXmlSchema(StreamWriter iostream)
        {
            OrderedDictionary all = new OrderedDictionary();
            foreach (Bay b in _bays)
                foreach (DictionaryEntry de in b.Keys)
                    if (!all.Contains(de.Key)) all.Add(de.Key, "");
            DumpSchema(all, _dateTimeKeywords, null, _floatKeywords, null, iostream);
        }

        override public void WriteXmlContent(string sElement, StreamWriter iostream)
        {
            iostream.WriteLine(string.Format("<{0}>", sElement));
            foreach (Bay b in _bays)
                b.WriteXmlContent("Cassette", iostream);
            iostream.WriteLine(string.Format("</{0}>", sElement));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("machineStatus(cassette)");
            foreach (Bay b in _bays)
                sb.AppendLine(b.ToString());
            return sb.ToString();
        }
    }
}

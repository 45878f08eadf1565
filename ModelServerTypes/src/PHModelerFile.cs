/*
 * Keeps a process-wide list of modeler records, keyed by upper-cased name, that is loaded from and
 * saved to a pipe-delimited DebugA.dat file in a caller-given data directory.
 * ReadPhoneHomeModelerList fills the list, and add, rename, remove and update methods then change
 * it. Remove, rename, UpdatePhoneHomeModelerJobLogHWM and PendingJobLog rewrite the file at once,
 * while AddPhoneHomeModelerListEntry, UpdatePhoneHomeGotModelerStatus and ModelerServerTime change
 * memory only. Query methods decide whether status (over 4 hours old) or a job log (over 7 days
 * old, or flagged pending) is due. Methods catch exceptions and trace them instead of throwing.
 */
using SysDiag = System.Diagnostics;
using IO = System.IO;
namespace ModelServerTypes
{
  /// <summary>
  /// All members are static, so every caller in the process works on the same list.
  /// </summary>
  public class PHModelerFile
  {
    /// <summary>
    /// Keys are ModelerName.ToUpper(), so lookups ignore case and "abc" and "ABC" map to one
    /// record; SortedList keeps the keys ordered, which fixes the order of lines in the written
    /// file.
    /// </summary>
    private static System.Collections.Generic.SortedList<string,PHModelerHWM>  _phoneHomeJobLogModelers = new System.Collections.Generic.SortedList<string, PHModelerHWM>();
    private const string   _phoneHomeFileName = "DebugA.dat";

    /// <summary>
    /// Replaces the in-memory list with the file's contents. Clear runs only after the reader
    /// opens, so a missing file leaves the current list untouched and is only traced.
    /// </summary>
    public static void ReadPhoneHomeModelerList(string strataDataDir)
    {
      try
      {
        IO.StreamReader sr = new IO.StreamReader(IO.Path.Combine(strataDataDir, _phoneHomeFileName));
        _phoneHomeJobLogModelers.Clear();
        string line;
        while ((line = sr.ReadLine()) != null)
        {
          // Each line is parsed by PHModelerHWM; a blank line yields an empty name and is skipped.
          PHModelerHWM modelerHwm = new PHModelerHWM(line);
          string modelerName = modelerHwm.ModelerName;
          if (!modelerName.Equals(""))
          {
            // Add throws on a duplicate upper-cased name, for example lines "abc|..." and
            // "ABC|..."; the catch then ends the load with only the earlier lines in the list.
            _phoneHomeJobLogModelers.Add(modelerName.ToUpper(),modelerHwm);
          }
        }
        sr.Close();

      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile ReadPhoneHomeModelerList Exception strataDataDir: [{0}], message: [{1}]", 
          strataDataDir, ex.Message));
      }
    }

    /// <summary>
    /// An unknown name gives false, and so does a null name, whose ToUpper throws and is caught.
    /// </summary>
    public static bool IsPhoneHomeModeler(string modelerName)
    {
      bool retValue = false;
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          retValue = true;
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile IsPhoneHomeModeler for modeler: [{0}], message: [{1}]'",
          modelerName, ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// Overwrites the whole file (append is false) with one OutputString line per record in key
    /// order; an I/O failure is traced and the in-memory list is not affected.
    /// </summary>
    public static void WritePhoneHomeModelerList(string strataDataDir)
    {
      try
      {
        using (IO.StreamWriter sw = new IO.StreamWriter(IO.Path.Combine(strataDataDir, _phoneHomeFileName), false))
        {
          foreach (System.Collections.Generic.KeyValuePair<string, PHModelerHWM> nvPair in _phoneHomeJobLogModelers)
          {
            // traversing the sorted list, don't change the list in here
            sw.WriteLine(nvPair.Value.OutputString());
          }
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile WritePhoneHomeModelerList Exception message: [{0}]", ex.Message));
      }
    }

    /// <summary>
    /// Empty or unparsable text gives 0, e.g. "abc" gives 0 and "637000" gives 637000; a null input
    /// throws in Equals and also gives 0.
    /// </summary>
    private static long ConvertStringToTicks(string inputString)
    {
      long retValue = 0L;
      try
      {
        if (!inputString.Equals(""))
        {
          retValue = long.Parse(inputString);
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile ConvertStringToTicks Exception; inputStr: [{0}], message: [{1}]",
          inputString, ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// Inserts the prefix from Modeler.SerialNumberPrefixFromInternalType at the front unless that
    /// prefix already occurs anywhere in the serial, ignoring case. With prefix "P", "1234" becomes
    /// "P1234", while "p1234" and "12P4" come back unchanged. An empty prefix or an exception
    /// returns the serial as given.
    /// </summary>
    public static string AdjustSerialNumber(string serialNumber, string modelerType)
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder(serialNumber);
      try
      {
        string prefix = Modeler.SerialNumberPrefixFromInternalType(modelerType);
        if (!prefix.Equals(""))
        {
          if (!serialNumber.ToUpper().Contains(prefix.ToUpper()))
          {
            // prefix not already there, insert it
            sb.Insert(0, prefix);
          }
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile AdjustSerialNumber, empty prefix for type: [{0}]", modelerType));
        }
      
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile AdjustSerialNumber Exception SN: [{0}], ModelerType: [{1}], message: [{2}]", 
          serialNumber, modelerType, ex.Message));
      }

      return sb.ToString();
    }

    /// <summary>
    /// A type qualifies only when its serial-number prefix is exactly one of the six upper-case
    /// strings tested; any other prefix, including an empty one, or an exception gives false.
    /// </summary>
    public static bool AcceptableInternalPHModelerType(string internalModelerType)
    {
      bool retValue = false;
      try
      {
        string prefix = Modeler.SerialNumberPrefixFromInternalType(internalModelerType);
        if (prefix.Equals("P") || prefix.Equals("T") || prefix.Equals("J") || prefix.Equals("Q") || prefix.Equals("K") || prefix.Equals("D"))
        {
          retValue = true;
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile AcceptableInternalModelerType is false, typeString: [{0}]", internalModelerType));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile AcceptableInternalModelerType, typeString: [{0}], message: [{1}]", 
          internalModelerType, ex.Message));
      }
      return retValue;
    }
    
    /// <summary>
    /// Only qualifying types are stored. For a name already present, a new record takes name,
    /// serial, type and IP from the arguments but keeps the old timing values and pending flag, so
    /// the time strings passed in are ignored. A new name takes its times from the strings and
    /// starts pending. The file is not rewritten here.
    /// </summary>
    public static void AddPhoneHomeModelerListEntry(string modelerName, string sn, string modelerType, string ip, 
      string lastGotStatusStr, string lastGotJobLogStr, string jobLogHWM)
    {
      try
      {
        if (AcceptableInternalPHModelerType(modelerType))
        {
          PHModelerHWM phModelerHwm = new PHModelerHWM();
          phModelerHwm.ModelerName = modelerName;
          phModelerHwm.ModelerSN = AdjustSerialNumber(sn, modelerType);
          phModelerHwm.ModelerType = modelerType;
          phModelerHwm.ModelerIP = ip;
          if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
          {
            // modeler may change its IP, en route, but rename alone will not affect the above logic,
            // listen and get job log will work
            phModelerHwm.LastGotStatus = _phoneHomeJobLogModelers[modelerName.ToUpper()].LastGotStatus;
            phModelerHwm.LastGotJobLog = _phoneHomeJobLogModelers[modelerName.ToUpper()].LastGotJobLog;
            phModelerHwm.JobLogHWM = _phoneHomeJobLogModelers[modelerName.ToUpper()].JobLogHWM;
            phModelerHwm.JobLogPending = _phoneHomeJobLogModelers[modelerName.ToUpper()].JobLogPending;
            // replace the old data with the new
            _phoneHomeJobLogModelers[modelerName.ToUpper()] = phModelerHwm;
          }
          else
          {
            // first time for this name, get updated from strings passed in
            phModelerHwm.LastGotStatus = ConvertStringToTicks(lastGotStatusStr);
            phModelerHwm.LastGotJobLog = ConvertStringToTicks(lastGotJobLogStr);
            phModelerHwm.JobLogHWM     = ConvertStringToTicks(jobLogHWM);
            phModelerHwm.JobLogPending = true;  // true forces values to be updated by PhoneHome engine
            _phoneHomeJobLogModelers.Add(modelerName.ToUpper(), phModelerHwm);
          }
        }
        else
        { 
          // given a modeler name and type not acceptable for Phone Home
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile - modeler [{0}] given an unacceptable type: [{1}]", 
            modelerName, modelerType));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile AddPhoneHomeModelerListEntry Exception modelerName: [{0}], SN: [{1}], message: [{2}]",
          modelerName, sn, ex.Message));
      }
    }

    /// <summary>
    /// Removes by upper-cased name and rewrites the file in folder only when an entry was actually
    /// removed.
    /// </summary>
    public static void RemovePhoneHomeModelerListEntry(string modelerName, string folder)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          _phoneHomeJobLogModelers.Remove(modelerName.ToUpper());
          // write out the file
          WritePhoneHomeModelerList(folder);
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile RemovePhoneHomeModelerJobLogHWM modeler not in list, Name: [{0}]",
            modelerName));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile RemovePhoneHomeModelerJobLogHWM Exception modelerName: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
    }

    /// <summary>
    /// Renames an entry by copying the stored fields to a fresh record under the new key, then
    /// rewriting the file. Nothing happens when the old name is absent or the two names differ only
    /// in case. ModelerTimeOffset is not copied, so the renamed record reports that it needs a time
    /// offset again. If the new name already exists, Add throws after the old key was removed, and
    /// the file is not written.
    /// </summary>
    public static void UpdatePhoneHomeModelerListEntry(string oldModelerName, string newModelerName, string modelerType, string ip, string folder)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(oldModelerName.ToUpper()) && !oldModelerName.ToUpper().Equals(newModelerName.ToUpper()))
        {
          PHModelerHWM newModelerHwm = new PHModelerHWM();
          PHModelerHWM oldModelerHwm = _phoneHomeJobLogModelers[oldModelerName.ToUpper()];
          newModelerHwm.ModelerName   = newModelerName; // must have for this method, it's why we are here
          newModelerHwm.ModelerType   = oldModelerHwm.ModelerType;
          newModelerHwm.ModelerIP     = oldModelerHwm.ModelerIP;
          newModelerHwm.ModelerSN     = oldModelerHwm.ModelerSN;
          newModelerHwm.JobLogHWM     = oldModelerHwm.JobLogHWM;
          newModelerHwm.LastGotJobLog = oldModelerHwm.LastGotJobLog;
          newModelerHwm.LastGotStatus = oldModelerHwm.LastGotStatus;
          newModelerHwm.JobLogPending = oldModelerHwm.JobLogPending;
          _phoneHomeJobLogModelers.Remove(oldModelerName.ToUpper());
          _phoneHomeJobLogModelers.Add(newModelerName.ToUpper(), newModelerHwm);
          WritePhoneHomeModelerList(folder);
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile UpdatePhoneHomeModelerListEntry Exception oldmodelerName: [{0}] newName: [{1}], message: [{2}]",
          oldModelerName, newModelerName, ex.Message));
      }
    }
    /// <summary>
    /// Records a finished job-log fetch: LastGotJobLog gets local now, and JobLogHWM is raised only
    /// if the parsed value is larger, so it never moves backwards and unparsable text (parsed as 0)
    /// leaves it alone. The pending flag is cleared and the file rewritten.
    /// </summary>
    public static void UpdatePhoneHomeModelerJobLogHWM(string modelerName, string jobLogHWM, string folder)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          PHModelerHWM phModelerHwm;
          phModelerHwm = _phoneHomeJobLogModelers[modelerName.ToUpper()];
          phModelerHwm.LastGotJobLog = System.DateTime.Now.Ticks;
          long newTicks = ConvertStringToTicks(jobLogHWM);
          if (newTicks > phModelerHwm.JobLogHWM)
          {
            phModelerHwm.JobLogHWM = newTicks;
          }
          phModelerHwm.JobLogPending = false;

          // replace
          _phoneHomeJobLogModelers[modelerName.ToUpper()] = phModelerHwm;
          // write it too
          WritePhoneHomeModelerList(folder);
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile UpdatePhoneHomeModelerJobLogHWM modeler not in list, Name: [{0}]",
            modelerName));
        }

      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile UpdatePhoneHomeModelerJobLogHWM Exception modelerName: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
    }

    /// <summary>
    /// Stamps LastGotStatus with local now in memory only; the new time reaches the file on the
    /// next method that writes it.
    /// </summary>
    public static void UpdatePhoneHomeGotModelerStatus(string modelerName)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          PHModelerHWM phModelerHwm;
          phModelerHwm = _phoneHomeJobLogModelers[modelerName.ToUpper()];
          phModelerHwm.LastGotStatus = System.DateTime.Now.Ticks;

          // replace
          _phoneHomeJobLogModelers[modelerName.ToUpper()] = phModelerHwm;
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile UpdatePhoneHomeGotModelerStatus modeler not in list, Name: [{0}]",
            modelerName));
        }

      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile UpdatePhoneHomeGotModelerStatus Exception modelerName: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
    }

    /// <summary>
    /// True when the last status is more than 4 hours old by the local clock. A record created from
    /// empty time strings has LastGotStatus 0, so the span equals the whole current tick count and
    /// the result is true. An unknown name gives false.
    /// </summary>
    public static bool NeedModelerStatus(string modelerName)
    {
      bool retValue = false;
      const int hoursAllowed = 4;
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          long lastGotStatus = _phoneHomeJobLogModelers[modelerName.ToUpper()].LastGotStatus;
          long ticksAgo = System.DateTime.Now.Ticks - lastGotStatus; // pretty big
          System.TimeSpan tsAgo = new System.TimeSpan(ticksAgo);
          if (tsAgo.TotalHours > hoursAllowed)
          {
            retValue = true;
          }
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedModelerStatus Exception modelerName: [{0}], message: [{1}]",
          modelerName, ex.Message));  
      }
      return retValue;
    }

    /// <summary>
    /// Flags a known modeler so NeedAPendingJobLog and GetModelerWithPendingJobLog find it, and
    /// saves the flag to the file.
    /// </summary>
    public static void PendingJobLog(string modelerName, string strataDataDir)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          _phoneHomeJobLogModelers[modelerName.ToUpper()].JobLogPending = true;
          WritePhoneHomeModelerList(strataDataDir);
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile PendingJobLog modeler: [{0}] not in list", modelerName));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile PendingJobLog Exception, modeler: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
    }

    /// <summary>
    /// Stops at the first pending record; an empty list gives false.
    /// </summary>
    public static bool NeedAPendingJobLog()
    {
      bool retValue = false;
      try
      {
        // Do we need to produce any job logs?
        foreach (System.Collections.Generic.KeyValuePair<string,PHModelerHWM> item in _phoneHomeJobLogModelers)
        {
          if (item.Value.JobLogPending)
          {
            retValue = true;
            break;
          }
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedAPendingJobLog Exception message: [{0}]", ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// Returns the pending record with the smallest LastGotJobLog, with the search bound starting
    /// at TimeSpan.MaxValue ticks; strict less-than means the first in key order wins a tie. The
    /// result is the stored reference itself. With nothing pending, a new blank record with an
    /// empty ModelerName is returned, not null.
    /// </summary>
    public static PHModelerHWM GetModelerWithPendingJobLog()
    {
      PHModelerHWM retValue = new PHModelerHWM();
      try
      {
        // find the oldest pending
        long lastGotJobLog;
        System.TimeSpan tmSpan = System.TimeSpan.MaxValue;
        lastGotJobLog = tmSpan.Ticks;
        foreach (System.Collections.Generic.KeyValuePair<string,PHModelerHWM> item in _phoneHomeJobLogModelers)
        {
          if (item.Value.JobLogPending && item.Value.LastGotJobLog < lastGotJobLog)
          {
            retValue = item.Value;
            lastGotJobLog = item.Value.LastGotJobLog;
          }
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile GetModelerWithPendingJobLog Exception, message: [{0}]", ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// Returns the stored reference, so setting its properties changes the list; an unknown name
    /// gives a new blank record.
    /// </summary>
    public static PHModelerHWM GetPHModelerHWM(string modelerName)
    {
      PHModelerHWM retValue = new PHModelerHWM();
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          retValue = _phoneHomeJobLogModelers[modelerName.ToUpper()];
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile GetPHModelerHWM modeler: [{0}] not in list", modelerName));
        }
      
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile GetPHModelerHWM Exception, modeler: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
      return retValue;  
    }

    /// <summary>
    /// Scans in key order and returns the first record whose IP matches exactly, or a blank record
    /// when none does.
    /// </summary>
    public static PHModelerHWM GetPHModelerHWMFromIP(string modelerIP)
    {
      // If a modeler is discovered with its current IP address
      // but was known from a previous power session with a different IP
      // then it is not aware of all job logs.
      PHModelerHWM retValue = new PHModelerHWM();
      try
      {
        foreach (System.Collections.Generic.KeyValuePair<string,PHModelerHWM> nvPair in _phoneHomeJobLogModelers)
        {
          // There can be more than one modeler with the same IP address, because they have changed,
          // but we will let that be taken care of as they talk to us.
          if (nvPair.Value.ModelerIP.Equals(modelerIP))
          {
            retValue = nvPair.Value;
            break;
          }
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile GetPHModelerHWMFromIP Exception, modelerIP: [{0}], message: [{1}]",
          modelerIP, ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// True when more than 7 days have passed since LastGotJobLog by the local clock; a
    /// LastGotJobLog of 0 gives true.
    /// </summary>
    private static bool NeedJobLogFor(PHModelerHWM phModelerHWM)
    {
      const int daysAllowed = 7;
      bool retValue = false;
      try
      {
        long lastGotJobLog;
        long jobLogHWM;
        lastGotJobLog = phModelerHWM.LastGotJobLog;
        jobLogHWM = phModelerHWM.JobLogHWM;
        long ticksAgo = System.DateTime.Now.Ticks - lastGotJobLog; // pretty big
        System.TimeSpan tsAgo = new System.TimeSpan(ticksAgo);
        if (tsAgo.TotalDays > daysAllowed)
        {
          retValue = true;
        }

      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedJobLogFor Exception message: [{0}]", ex.Message));  
      }
      return retValue;  
    }

    /// <summary>
    /// An unknown name is traced and gives false.
    /// </summary>
    public static bool NeedJobLog(string modelerName)
    {
      bool retValue = false;
      try 
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          PHModelerHWM phModelerHWM = _phoneHomeJobLogModelers[modelerName.ToUpper()];
          retValue = NeedJobLogFor(phModelerHWM);
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedJobLog returning not found modeler: [{0}]", modelerName));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedJobLog Exception modeler: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
      return retValue;
    }

    /// <summary>
    /// True for a known modeler until ModelerTimeOffset has been assigned, since only that setter
    /// raises SetTimeOffset. The offset is not saved to the file, and Add always builds a fresh
    /// record, so every record that is loaded, added or renamed needs it again.
    /// </summary>
    public static bool NeedModelerTimeOffset(string modelerName)
    {
      bool retValue = false;
      try 
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          retValue = !(_phoneHomeJobLogModelers[modelerName.ToUpper()].SetTimeOffset);
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedModelerTimeOffset returning not found modeler: [{0}]", modelerName));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile NeedModelerTimeOffset Exception modeler: [{0}], message: [{1}]",
          modelerName, ex.Message));
      }
      return retValue;
    }
    
    /// <summary>
    /// Stores GetUtcOffset(local now) in hours plus (local now minus parsed modeler time) in hours.
    /// Example: a UTC offset of -5 h, local 10:00 and a modeler time that parses as 12:00 give -5 +
    /// (-2) = -7.0. DateTime.Parse uses the current culture.
    /// </summary>
    public static void ModelerServerTime(string modelerName, string serverTime)
    {
      try
      {
        if (_phoneHomeJobLogModelers.ContainsKey(modelerName.ToUpper()))
        {
          System.DateTime modelerNow;
          System.DateTime localNow = System.DateTime.Now;
          double timeOffset = 0.0;
          try
          {
            modelerNow = System.DateTime.Parse(serverTime);
            System.TimeSpan spanLocalModeler = localNow.Subtract(modelerNow);
            timeOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(localNow).TotalHours + spanLocalModeler.TotalHours;
          }
          catch (System.Exception ex)
          {
            SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile ModelerServerTime Exception trying to determine offset modeler: [{0}], serverTime: [{1}], message: [{2}]",
              modelerName, serverTime, ex.Message));
          }
          // Runs even when parsing failed, so a bad time string stores 0.0 and still marks the
          // offset as set.
          _phoneHomeJobLogModelers[modelerName.ToUpper()].ModelerTimeOffset = timeOffset;
        }
        else
        {
          SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile ModelerServerTime returning not found modeler: [{0}]", modelerName));
        }
      }
      catch (System.Exception ex)
      {
        SysDiag.Trace.WriteLine(string.Format("MS PHModelerFile ModelerServerTime Exception modeler: [{0}], serverTime: [{1}], message: [{2}]",
          modelerName, serverTime, ex.Message));
      }
    }
 }

  /// <summary>
  /// One modeler's record. Its first eight fields round-trip through one pipe-delimited line, while
  /// the time offset and its set flag exist only in memory.
  /// </summary>
  public class PHModelerHWM
  {
    private string   _modelerName;
    private string   _SN;
    private string   _modelerType;
    private string   _IP;
    private long     _lastGotStatus; // PhoneHome ticks
    private long     _lastGotJobLog; // PhoneHome ticks
    private long     _jobLogHWM;     // "real" jobLog ticks
    private bool     _jobLogPending;
    private double   _timeOffset;
    private bool     _setTimeOffset;   
    private const char FieldDelimiter = (char)124; // 124 is vertical bar

    private void initValues()
    {
          _modelerName = "";
          _SN = "";
          _modelerType = "";
          _IP = "";
          _lastGotStatus = 0L;  // PhoneHome ticks
          _lastGotJobLog = 0L;  // PhoneHome ticks
          _jobLogHWM     = 0L;  // "real" jobLog ticks
          _jobLogPending = false;
          _timeOffset = 0.0;
          _setTimeOffset = false;
    }

    public PHModelerHWM()
    {
      initValues();
    }

    /// <summary>
    /// Fields are taken by position 0 to 7, and extra fields are ignored. A short line such as
    /// "A|SN|T|IP" sets the four strings, then throws on index 4; the exception is traced and the
    /// remaining fields keep their defaults. TryParse turns unparsable numbers or booleans into 0
    /// or false.
    /// </summary>
    public PHModelerHWM(string initString)
    {
      initValues();
      if (! initString.Equals(""))
      {
       string[] thisIsIt = initString.Split(new char[] { FieldDelimiter });
       try
       {
        _modelerName = thisIsIt[0];
        _SN          = thisIsIt[1];
        _modelerType = thisIsIt[2];
        _IP          = thisIsIt[3];
        long.TryParse(thisIsIt[4], out _lastGotStatus);  // actually Phone Home ticks
        long.TryParse(thisIsIt[5], out _lastGotJobLog);  // actually Phone Home ticks
        long.TryParse(thisIsIt[6], out _jobLogHWM);
        bool.TryParse(thisIsIt[7], out _jobLogPending);
       }
       catch (System.Exception ex)
       {
        SysDiag.Trace.WriteLine(string.Format("** Exception caught in MSTrace PHModelerHWM message:[{0}]", ex.Message));  
       }
      }
    }

    public string ModelerName
    {
      get { return _modelerName; }
      set { _modelerName = value; }
    }

    public string ModelerSN
    {
      get { return _SN; }
      set { _SN = value; }
    }

    public string ModelerType
    {
      get { return _modelerType; }
      set { _modelerType = value; }
    }

    public string ModelerIP
    {
      get { return _IP; }
      set { _IP = value; }
    }

    // last time we got a modeler status, written to and read from DebugA.dat
    public long LastGotStatus
    {
      get { return _lastGotStatus; }
      set { _lastGotStatus = value; }
    }

    public long LastGotJobLog
    {
      get { return _lastGotJobLog; }
      set { _lastGotJobLog = value; }
    }

    public long JobLogHWM
    {
      get { return _jobLogHWM; }
      set { _jobLogHWM = value; }
    }

    public bool JobLogPending
    {
      get { return _jobLogPending; }
      set { _jobLogPending = value; }
    }

    /// <summary>
    /// Any assignment, 0.0 included, marks the offset as set; only a new record clears the flag.
    /// </summary>
    public double ModelerTimeOffset
    {
      get { return _timeOffset; }
      set { _timeOffset = value;
            _setTimeOffset = true; 
      }
    }

    public bool SetTimeOffset
    {
      get { return _setTimeOffset; }
    }

    /// <summary>
    /// Writes the eight stored fields in the order the string constructor reads them; the pending
    /// flag is written as "True" or "False", which bool.TryParse reads back. A value containing '|'
    /// would shift the later fields on reading.
    /// </summary>
    public string OutputString()
    {
      string retValue;
      retValue = ModelerName    + FieldDelimiter
               + ModelerSN      + FieldDelimiter
               + ModelerType    + FieldDelimiter
               + ModelerIP      + FieldDelimiter
               + LastGotStatus.ToString()  + FieldDelimiter
               + LastGotJobLog.ToString()  + FieldDelimiter
               + JobLogHWM                 + FieldDelimiter
               + JobLogPending.ToString();
      return retValue;
    }
  }
}

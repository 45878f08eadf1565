/*
 * Keeps a registered printer list, read from a modeler.setup file in a versioned data folder, and
 * turns the status files delivered by a polling status source into an observable list of
 * PrinterStatusItem objects. The constructor loads or seeds that list and builds statusList,
 * printerDictionary (printer name to list position) and the per-model name counters. It then
 * attaches msStatus_ModelerStatus and calls Subscribe. Each callback finds the item by name,
 * parses the XML through UpdatePrinterStatusFromFile, adjusts the error and offline timestamps and
 * raises NextStatus. AddPrinter and RemovePrinter stop polling synchronously, edit the list, file
 * and index, then resubscribe.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Data;
using System.Globalization;

using Printers = Telnedex.Printers;
using ServiceTypes = Telnedex.ServiceTypes;
using Units = Telnedex.Units;

using Telnedex.ServiceLayer.GlobalResources;
using Telnedex.ServiceTypes.PrinterStatus;

namespace Telnedex.ServiceLayer.PrinterStatus
{
  /// <summary>
  /// Printer status service provides a list of PrinterStatusItems that contains
  /// detailed and regularly updated status information on all printers in the
  /// user's environment. <para />
  /// 
  /// This service also provides a list of registered printers that can be directly
  /// manipulated (add, remove, edit). Printer status requires that printers supply
  /// this information, which usually involves registration requirements, but can
  /// also require that the user manually enter IP addresses into the registered
  /// printer list before they can be found by Printer Status Service code.
  /// </summary>
  public class PrinterStatusService : IPrinterStatusService
  {
    /// <summary>
    /// Static, so every instance shares it. It is created at SourceLevels.Error, so the Information
    /// events written through it are filtered out unless the application configuration gives this
    /// source a lower level. The Trace.WriteLine calls elsewhere do not pass through this source
    /// and are not filtered by it.
    /// </summary>
    private static TraceSource trace =
      new TraceSource("PrinterStatusService", SourceLevels.Error);

    /// <summary>
    /// Backing value for UnitSystem; items created later take their unit system from their own
    /// constructor, not from this field.
    /// </summary>
    private Units.UnitSystems unitSystem;
    /// <summary>
    /// Used only while BuildPrinterDictionaryAndStatusList fills statusList, so that the additions
    /// run on the dispatcher's thread; a null dispatcher means items are added on the calling
    /// thread.
    /// </summary>
    private System.Windows.Threading.Dispatcher dispatcherForInvoke;
    /// <summary>
    /// Full path of the registered printer file; every successful add or remove rewrites it through
    /// SaveModelerList.
    /// </summary>
    private string modelerSetupFile;
    /// <summary>
    /// Started with a product-specific status DLL name in the constructor and stopped in Shutdown.
    /// </summary>
    private ModelServer.ModelServerWinService msService;
    private string product;
    /// <summary>
    /// The polling source. The constructor sets its SlowInterval, and it raises ModelerStatusEvent.
    /// Subscribe and UnsubscribeSynch bracket every change to the printer list so the callback
    /// never runs in the middle of one.
    /// </summary>
    private ModelServerTypes.IStatus msStatus;
    /// <summary>
    /// Maps printer name to position in statusList. The callback reads statusList[index], so every
    /// insert or removal must rewrite the indices of all entries after the affected position.
    /// </summary>
    private SortedDictionary<string, int> printerDictionary;
    /// <summary>
    /// Keyed by the InternalModel string (ToUnmString of each known type). The value is the highest
    /// number found after an underscore in an existing printer name of that model, and
    /// GeneratePrinterName increments it.
    /// </summary>
    private SortedDictionary<string, int> printerNumberDictionary;
    /// <summary>
    /// Holds a directory, not a file. When non-null, each status file received is copied into it
    /// before being parsed and deleted.
    /// </summary>
    private string statusDumpFile;
    private ObservableCollection<PrinterStatusItem> statusList;
    /// <summary>
    /// Types accepted into statusList; printers of any other InternalModel stay in PrinterList but
    /// get no status item.
    /// </summary>
    private IDictionary<Telnedex.PrinterTypes, string> validPrinterTypes;
    /// <summary>
    /// Hashes job thumbnail bytes; the first four bytes of the SHA-1 digest become the int handed
    /// to SetJobImage alongside the image.
    /// </summary>
    private SHA1CryptoServiceProvider crypto = new SHA1CryptoServiceProvider();

    /// <summary>
    /// Set this property to force the PrinterStatusService to provide status
    /// data in the desired unit system.
    /// </summary>
    public Units.UnitSystems UnitSystem
    {
      get
      {
        return unitSystem;
      }

      set
      {
        // An equal value returns early, so assigning the current unit system touches no items.
        if (value != unitSystem)
        {
          unitSystem = value;

          // statusList is null before the constructor builds it and after Shutdown; in both states
          // only the field changes.
          if (statusList != null)
          {
            foreach (var psi in statusList)
            {
              psi.UnitSystem = value;
            }
          }
        }
      }
    }

    /// <summary>
    /// This is the main public methods for obtaining status, which represents
    /// the array of machines and their statuses.
    /// </summary>
    /// <returns>Array of PrinterStatusItems.</returns>
    public ObservableCollection<PrinterStatusItem> GetPrinterStatus()
    {
      // Returns the live collection the service inserts into and removes from, not a snapshot;
      // after Shutdown this returns null.
      return statusList;
    }

    /// <summary>
    /// Event that indicates the last status result.
    /// </summary>
    public event ServiceTypes.PrinterStatus.NextStatusEventHandler NextStatus;

    /// <summary>
    /// PrinterList is the registered list of printers.
    /// </summary>
    public ModelServerTypes.ModelerSetupCollection PrinterList { get; protected set; }

    /// <summary>
    /// PrinterStatusService constructor.
    /// </summary>
    /// <param name="clientProduct">Corresponding to the ModelServer to PrinterState mapping file.</param>
    /// <param name="statusInterval">Seconds to wait before polling for status again</param>
    /// <param name="singlePrinterInterval">True if the polling applies to only one printer, otherwise it applies to all printers</param>
    /// <param name="minStatusInterval">Minimum number of seconds to wait before polling for status, used in conjunction with singlePrinterInterval==False</param>
    public PrinterStatusService(System.Windows.Threading.Dispatcher dispatcher,
      string clientProduct,
      string version,
      double statusInterval = 5,
      bool singlePrinterInterval = true,
      double minStatusInterval = 0.1)
    {
      // Every failure during setup is written to Trace and rethrown, so the caller never receives
      // a half-built service object.
      try
      {
        // The DumpStatus app setting names a directory for copies of raw status files; when the
        // setting is absent, it reads as null and dumping stays off.
        statusDumpFile = System.Configuration.ConfigurationManager.AppSettings["DumpStatus"];
        if (statusDumpFile == null)
        {
          trace.TraceEvent(TraceEventType.Information, 4, "* PrinterStatusService, read DumpStatus as null");
        }
        else
        {
          trace.TraceEvent(TraceEventType.Information, 4, string.Format("* PrinterStatusService, read DumpStatus as [{0}]", statusDumpFile));
        }

        // An empty value also leaves dumping off. A path whose directory does not exist is reset
        // to null, so msStatus_ModelerStatus never tries to copy into it.
        if (statusDumpFile != null && statusDumpFile.Length > 0)
        {
          System.IO.DirectoryInfo dirOfDump = new System.IO.DirectoryInfo(statusDumpFile);
          if (!dirOfDump.Exists)
          {
            statusDumpFile = null;
          }
          else
          {
            trace.TraceEvent(TraceEventType.Information, 4, string.Format("* PrinterStatusService will DUMP all status to [{0}]", dirOfDump.FullName));
          }
        }

        // Reading this field runs PackUriHelper's type initializer, which registers the pack URI
        // scheme with System.Uri before any URIs are built.
        string packUriResolver = PackUriHelper.UriSchemePack;

        dispatcherForInvoke = dispatcher;
        this.msService = new ModelServer.ModelServerWinService();
        this.product = clientProduct;

        GartaDex.TelnedexApplication telnedexApp;
        // Only the exact updater product string selects the updater status DLL and application
        // paths; any other product string gets the other product's values.
        if (this.product == "Brisavia Updater")
        {
          this.msService.StartStatusDLL("BrisaviaUpdater");
          telnedexApp = GartaDex.TelnedexApplication.FromProduct(GartaDex.TelnedexProducts.BrisaviaUpdater);
        }
        else
        {
          this.msService.StartStatusDLL("PrintWizard");
          telnedexApp = GartaDex.TelnedexApplication.FromProduct(GartaDex.TelnedexProducts.PrintWizard);
        }

        // Each version has its own folder under the application's data parent, so separate
        // versions keep separate printer lists and status data.
        string verPath = System.IO.Path.Combine(telnedexApp.PathToAppDataParent, version);

        this.modelerSetupFile = System.IO.Path.Combine(verPath, "modelers", "modeler.setup");
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* PrinterStatusService using modeler.setup file: [{0}]", this.modelerSetupFile));
        // In updater mode, an existing setup file is deleted before loading, so the list starts
        // empty and is filled by MergeModelerSetupFiles below. A failed delete is only logged.
        if ((this.product == "Brisavia Updater") && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(this.modelerSetupFile)))
        {
          try
          {
            System.IO.File.Delete(this.modelerSetupFile);
          }
          catch (Exception e)
          {
            Trace.WriteLine(string.Format("*** PrinterStatusService: Exception deleting modeler.setup file:  {0}", e.ToString()));
          }
        }

        this.PrinterList = new ModelServerTypes.ModelerSetupCollection(this.modelerSetupFile);
        if (this.PrinterList == null)
        {
          throw new Exception(string.Format("{0} ({1})", Resources.Status_ModelerSetupCorrupt, this.modelerSetupFile));
        }

        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* PrinterStatusService printer list contains {0} printers", this.PrinterList.ModelerList.Count));

        // Traces each registered printer with name, short type, UDN and IP, in list order.
        for (int i = 0; i < this.PrinterList.ModelerList.Count; i ++)
        {
          ModelServerTypes.Modeler o = this.PrinterList.ModelerList.GetByIndex(i);
          trace.TraceEvent(TraceEventType.Information, 4,
            string.Format("{0} ({1}), UDN:{2}, IP:{3}", o.Name, o.ShortDisplayType, o.UDN, o.IPAddress)
            );
        }

        // Outside updater mode, an empty list is seeded with one placeholder modeler at the
        // loopback address and saved at once, so the file exists with one entry from the first
        // run.
        if ((this.PrinterList.ModelersIList.Count == 0) && (this.product != "Brisavia Updater"))
        {
          // If no modelers, create a dummy entry
          this.PrinterList.ModelerList.Add(
            new ModelServerTypes.Modeler { Name = "MyPrinter", InternalModel = "solo", IPAddress = "127.0.0.1" }
            );

          this.PrinterList.SaveModelerList(this.modelerSetupFile);
        }

        this.validPrinterTypes = Telnedex.Printers.PrinterInfo.PrinterTypeList;

        // Trace out the valid printer types
        trace.TraceData(TraceEventType.Information, 4, "* PrinterStatusService, Valid Printer Types: ");
        // Joins the type keys for the trace: keys A, B and C give "A,B,C" once the trailing comma
        // is trimmed.
        StringBuilder sb = new StringBuilder();
        foreach (var kvp in Telnedex.Printers.PrinterInfo.PrinterTypeList)
        {
          sb.AppendFormat("{0},", kvp.Key);
        }
        trace.TraceData(TraceEventType.Information, 4, sb.ToString().TrimEnd(new Char[] {','}));

        if (this.product == "Brisavia Updater")
        {
          // Merging happens before the status list is built, so printers imported from other
          // applications' setup files appear on the first poll.
          MergeModelerSetupFiles(System.IO.Path.Combine(verPath, "modelers"), this.PrinterList, this.validPrinterTypes);
        }

        // Order matters. The status list and name index must exist before msStatus is subscribed,
        // because the callback reads both. The number dictionary is built from the full
        // ModelerList, including printers left out of the status list.
        this.BuildPrinterDictionaryAndStatusList(this.PrinterList.ModelerList, this.validPrinterTypes);
        this.BuildPrinterNumberDictionary();

        this.msStatus = new ModelServer.Status(verPath);

        // With singlePrinterInterval, statusInterval is the gap per printer, but the rate is
        // capped by minStatusInterval. Example: 5 s over 100 printers is 0.05 s, below 0.1, so
        // SlowInterval becomes 0.1 × 100 = 10 s. Over 10 printers it is 0.5 s, so SlowInterval
        // stays 5 s.
        if (singlePrinterInterval)
        {
          if (statusInterval / this.PrinterList.ModelersIList.Count < minStatusInterval)
          {
            this.msStatus.SlowInterval = TimeSpan.FromSeconds(minStatusInterval * this.PrinterList.ModelersIList.Count);
          }
          else
          {
            this.msStatus.SlowInterval = TimeSpan.FromSeconds(statusInterval);
          }
        }
        else
        {
          // Without singlePrinterInterval, the interval grows with printer count and has no
          // minimum: 5 s and 10 printers give 50 s.
          this.msStatus.SlowInterval = TimeSpan.FromSeconds(statusInterval * this.PrinterList.ModelersIList.Count);
        }

        // Register for the 'Next Status' event callback from ModelServerTypes
        this.msStatus.ModelerStatusEvent +=
          new ModelServerTypes.ModelerStatusHandler(this.msStatus_ModelerStatus);

        // Trigger ModelServerTypes to start status gathering
        this.msStatus.Subscribe();
      }
      catch(Exception e)
      {
        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService() - {0}", e.ToString()));
        throw;
      }
    }

    /// <summary>
    /// Called when adding a printer to the Printer Status watchlist.
    /// </summary>
    /// <param name="newIPAddress">Printer IP address.</param>
    /// <param name="errorString">Error reason if this method discovers a reason.</param>
    /// <returns>True if connection is established with printer.</returns>

    public bool AddPrinter(
      IPAddress newIPAddress,
      out string errorString)
    {
      // errorString is empty on success. Every false return carries a resource message, with
      // Status_ErrorDuringAdd as the fallback when no earlier step set one.
      errorString = "";
      string existingName = "";
      bool found = false;

      // Don't allow addition of duplicate IP Address
      for (int i = 0; i < this.PrinterList.ModelerList.Count; i ++ )
      {
        // Duplicates are found by comparing parsed IPAddress values, so two spellings of one
        // address match. This loop runs before the try block, so a stored address that does not
        // parse throws out of AddPrinter.
        if (IPAddress.Parse(this.PrinterList.ModelerList.GetByIndex(i).IPAddress).Equals(newIPAddress))
        {
          found = true;
          existingName = this.PrinterList.ModelerList.GetByIndex(i).Name;
          break;
        }
      }

      if (found)
      {
        // The message names the printer that already owns the address, so the user can find it in
        // the list.
        errorString = string.Format("{0} ({1})", Resources.Status_PrinterAlreadyInList, existingName);
        return false;
      }

      // IP address 0.0.0.0 is reserved for initial entry
      if (newIPAddress.ToString() == "0.0.0.0")
      {
        errorString = Resources.Status_InvalidIP;
        return false;
      }

      // Stays false unless every step through AddToSortedStatusList completes, so an exception
      // anywhere in the try ends in Status_ErrorDuringAdd.
      bool returnBool = false;

      try
      {
        Telnedex.PrinterTypes newType; // Verify printer returns type
        string newSerialNumber;
        // VerifyPrinter contacts the address and reports the type and serial number. Only a true
        // result changes any state; otherwise the list, file and subscription are left as they
        // were.
        if (Telnedex.Printers.PrinterInfo.VerifyPrinter(newIPAddress, out newType, out newSerialNumber))
        {
          // Verified correct printer

          this.msStatus.UnsubscribeSynch();

          // Polling has just been stopped synchronously, so the callback cannot read statusList or
          // printerDictionary while the new entry is being inserted.
          ModelServerTypes.Modeler newPrinter = 
            new ModelServerTypes.Modeler();
          newPrinter.IPAddress = newIPAddress.ToString();
          // ToUnmString gives the same key form that printerNumberDictionary and the image file
          // names use, so later lookups by InternalModel match.
          newPrinter.InternalModel = Telnedex.PrinterTypesExtensions.ToUnmString(newType);
          newPrinter.SerialNumber = newSerialNumber;

          // UDN is built only from a non-empty serial: the type's gender model followed by the
          // serial. Without it, GeneratePrinterName falls back to a numbered name.
          if (newSerialNumber != "")
          {
            newPrinter.UDN = string.Format("{0}{1}", Telnedex.PrinterGender.FromPrinterType(newType).Model, newSerialNumber);
          }

          newPrinter.Name =
            GeneratePrinterName(
              newPrinter.UDN, newPrinter.InternalModel);

          // add newly verified printer to PrinterList.ModelerList collection
          this.PrinterList.ModelerList.Add(newPrinter);

          // The file is saved before the status item exists, so the registered list is persisted
          // even if building the status item then throws.
          this.PrinterList.SaveModelerList(this.modelerSetupFile);

          // Now add newly verified printer to our observable collection for consumers (UI)
          PrinterStatusItem psiNew = CreatePrinterStatusItem(
            newType,
            newPrinter.Name, "", newIPAddress);

          // The new item is inserted by name; msStatus_ModelerStatus finds its modeler by name.
          AddToSortedStatusList(psiNew);

          // Polling resumes only on this path; the verify-failed branch never unsubscribed.
          returnBool = true;
          this.msStatus.Subscribe();
        } // end if (VerifyPrinter(...))
        else
        {
          // could not connect, or invalid printer type -- print some sort of result indicating reason for fail
          errorString = Resources.Status_CantConnectToPrinter;
        }
      }
      catch (Exception exVerifyPrinter) // non-specific meaning not technically part of a VerifyPrinter failure
      {

        // exception while connecting to printer

        Trace.WriteLine(string.Format("*** Exception in PrinterStatusService.AddPrinter. {0}", exVerifyPrinter.ToString()));
      }


      // Covers the exception path, which returns false without setting a message.
      if (!returnBool && errorString == "")
      {
        errorString = Resources.Status_ErrorDuringAdd;
      }
      return returnBool;
    }

    /// <summary>
    /// Removes the printer from the registered printer list and from the status list.
    /// </summary>
    public void RemovePrinter(PrinterStatusItem psi)
    {
      // Halt any real time status in process and not commit all connections
      this.msStatus.UnsubscribeSynch();

      // Remove printer
      this.PrinterList.ModelerList.Remove(psi.Printer.Name);
      // The modeler is removed by name, the same key the status list and index use, and the setup
      // file is rewritten at once.
      this.PrinterList.SaveModelerList(this.modelerSetupFile);

      // Remove from status list
      statusList.Remove(psi);

      // Keep index up-to-date
      printerDictionary.Remove(psi.Printer.Name);
      // Removing from statusList shifts every later item down one position, so all remaining
      // entries are renumbered. With [A, B, C] and B removed, C moves from index 2 to 1.
      for (int i = 0; i < statusList.Count; i++)
        {
          printerDictionary[statusList[i].Printer.Name] = i;
        }

      // Resume status
      this.msStatus.Subscribe();
    }

    /// <summary>
    /// Called before exiting program, to allow the ModelServer to shut down gracefully.
    /// </summary>
    public void Shutdown()
    {
      try
      {
        // Teardown order: the handler is detached first so no callback runs during teardown, then
        // polling is stopped synchronously, the status DLL stopped, and msStatus and PrinterList
        // are disposed and cleared.
        this.msStatus.ModelerStatusEvent -= this.msStatus_ModelerStatus;
        this.msStatus.UnsubscribeSynch();

        this.msService.StopStatusDLL();

        this.msStatus.DoDispose();
        this.msStatus = null;

        this.PrinterList.Dispose();
        this.PrinterList = null;

        this.statusList = null;

        // trace is static, so flushing and closing it here affects every instance of the service.
        trace.Flush();
        trace.Close();
      }
      catch (Exception e)
      {
        // A step that throws skips all later steps. The exception is logged and not rethrown, so
        // program exit goes on.
        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.Shutdown - {0}", e.ToString()));
      }
    }

    /// <summary>
    /// Status that is raised after connect (poll) is complete.
    /// </summary>
    /// <param name="psi">The printer status item that has just connected.</param>
    private void OnNextStatus(PrinterStatusItem psi)
    {
      // Handlers get a null sender and the item passed in; msStatus_ModelerStatus passes the
      // result of psi.DeepCopy() rather than the list entry itself.
      if (this.NextStatus != null)
      {
        this.NextStatus(null, new ServiceTypes.PrinterStatus.NextStatusEventArgs(psi));
      }
    }

    /// <summary>
    /// Called by msStatus for each polled printer. PrinterName keys the lookup, FileName is the XML
    /// status file, and CmdResultLength is passed on, where any nonzero value marks the printer
    /// disconnected. DataCached and Source are not read here. Every exception is caught and traced,
    /// so a bad status file never propagates back into the status source.
    /// </summary>
    private void msStatus_ModelerStatus(
      string PrinterName,
      string FileName,
      string CmdResult,
      int CmdResultLength,
      bool DataCached,
      string Source)
    {
      try
      {
        try
        {
          // The copy must happen before UpdatePrinterStatusFromFile, whose finally block deletes
          // the file. Spaces in the name become hyphens and the timestamp runs down to hundredths
          // of a second, so "Lab One" gives "Lab-One_<yyMMddHHmmssff>.log". Any copy failure is
          // swallowed so parsing still goes ahead.
          if (statusDumpFile != null && statusDumpFile.Length > 0)
          {
            // Make a copy of the file in question
            string tempPath = Path.Combine(statusDumpFile, string.Format("{0}_{1:yyMMddHHmmssff}.log", PrinterName.Replace(" ", "-"), DateTime.Now));
            File.Copy(FileName, tempPath);
          }
        }
        catch
        {

        }

        // Pull cached printer info at this index for editing
        if (this.printerDictionary.ContainsKey(PrinterName))
        {
          // Names absent from the index, such as printers of an unaccepted type or ones already
          // removed, are ignored. The range check skips any index past the end of statusList.
          int index = this.printerDictionary[PrinterName];
          if (index >= 0 && index < this.statusList.Count)
          {
            PrinterStatusItem psi = this.statusList[index];
            // ModelerList also holds the printers skipped by BuildPrinterDictionaryAndStatusList,
            // so its index differs from the status list's; the modeler is looked up by name.
            ModelServerTypes.Modeler modeler = this.PrinterList.ModelerList[PrinterName];

            // The previous status and timestamps are captured because UpdatePrinterStatusFromFile
            // starts by clearing the item.
            Telnedex.PrinterStates prevStatus = psi.Status;
            DateTime? prevErrorOrPauseTime = psi.ErrorOrPauseTime;
            DateTime? prevOfflineTime = psi.OfflineDateTime;

            UpdatePrinterStatusFromFile(psi, FileName, CmdResult, CmdResultLength, modeler);

            // A status change resets both timestamps and sets the matching one to the new
            // StatusDateTime. An unchanged status restores the old values, so the time marks when
            // the state began. Example: Printing then Paused at 10:00 sets ErrorOrPauseTime to
            // 10:00, and it stays 10:00 on later Paused polls. A later switch to OutOfMaterial
            // counts as a change, so the time moves.
            if (prevStatus != psi.Status)
            {
              psi.ErrorOrPauseTime = null;
              psi.OfflineDateTime = null;
              if (psi.Status == Telnedex.PrinterStates.Error || psi.Status == Telnedex.PrinterStates.Paused || psi.Status == Telnedex.PrinterStates.OutOfMaterial)
              {
                psi.ErrorOrPauseTime = psi.StatusDateTime;
              }
              else if (psi.Status == Telnedex.PrinterStates.Disconnected)
              {
                psi.OfflineDateTime = psi.StatusDateTime;
              }
            }
            else
            {
              psi.ErrorOrPauseTime = prevErrorOrPauseTime;
              psi.OfflineDateTime = prevOfflineTime;
            }

            this.OnNextStatus(psi.DeepCopy());
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.msStatus_ModelerStatus.  {0}", ex.ToString()));
      }

    }

    /// <summary>
    /// Linear scan for the first name that compares equal or greater under the culture-sensitive
    /// CompareTo. Inserting B into [A, C] gives index 1, and C moves to index 2.
    /// </summary>
    private void AddToSortedStatusList(PrinterStatusItem psi)
    {
      // insert in a sorted order
      int index = 0;
      for (; index < this.statusList.Count; index++)
      {
        if (this.statusList[index].Printer.Name.CompareTo(psi.Printer.Name) >= 0)
        {
          break;
        }
      }

      this.statusList.Insert(index, psi);
      this.printerDictionary.Add(psi.Printer.Name, index);

      // update indices following new entry - should be a *rare* case (most links poll until users decide to add new printers)
      for (int i = index + 1; i < this.statusList.Count; i++)
      {
        // Every entry after the insertion point shifts up one, so its stored index is rewritten to
        // match its new position.
        printerDictionary[statusList[i].Printer.Name] = i;
      }
    }

    /// <summary>
    /// Builds both structures from scratch in ModelerList order, skipping printers whose
    /// InternalModel is not in validPrinterTypes. Any exception is traced, not rethrown, so the
    /// constructor continues with whatever was built up to that point.
    /// </summary>
    private void BuildPrinterDictionaryAndStatusList(
      ModelServerTypes.ModelersByName printerCollection,
      IDictionary<Telnedex.PrinterTypes, string> validPrinterTypes)
    {
      try
      {
        this.printerDictionary = new SortedDictionary<string, int>();
        this.statusList = new ObservableCollection<PrinterStatusItem>();

        int index = 0;
        for (int i = 0; i < printerCollection.Count; i++)
        {
          ModelServerTypes.Modeler printer = printerCollection.GetByIndex(i);

          // Only add printers we know about
          if (Telnedex.PrinterTypesExtensions.PrinterTypeInDictionary(printer.InternalModel, validPrinterTypes))
          {
            // Only reached for accepted types, so parsing InternalModel into the enum is expected
            // to succeed here.
            Telnedex.PrinterTypes enumPrinterType = Telnedex.PrinterTypesExtensions.Parse(printer.InternalModel);

            PrinterStatusItem psi =
              CreatePrinterStatusItem(enumPrinterType, printer.Name, printer.Location,
                                      IPAddress.Parse(printer.IPAddress));

            // A stored UDN overrides whatever the item constructor set; an empty or null one
            // leaves that value untouched.
            if (!string.IsNullOrEmpty(printer.UDN))
            {
              psi.Printer.UDN = printer.UDN;
            }

            // Invoke adding item to status list if we have a dispatcher passed
            // in, to prevent errors relating to accessing UI elements with a different thread.
            if (this.dispatcherForInvoke != null)
            {
              // Dispatcher.Invoke runs synchronously, so the item is in statusList before its
              // index is recorded below.
              this.dispatcherForInvoke.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => 
                {
                  this.statusList.Add(psi);
                } )
              );
            }
            else
            {
              this.statusList.Add(psi);
            }

            // index counts only accepted printers, so it equals the item's position in statusList.
            // A duplicate name makes Add throw, and the catch ends the build with the printers
            // added so far.
            this.printerDictionary.Add(printer.Name, index++);
          }
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.BuildPrinterDictionaryAndStatusList.  {0}", ex.ToString()));
      }
    }

    private void BuildPrinterNumberDictionary()
    {
      // Every known type starts at 0, so GeneratePrinterName's first numbered name for a model is
      // "_1".
      this.printerNumberDictionary = new SortedDictionary<string, int>();

      foreach (var kvp in Telnedex.Printers.PrinterInfo.PrinterTypeList)
      {
        this.printerNumberDictionary.Add(Telnedex.PrinterTypesExtensions.ToUnmString(kvp.Key), 0);
      }

      for (int i = 0; i < this.PrinterList.ModelerList.Count; i ++)
      {
        ModelServerTypes.Modeler modeler = this.PrinterList.ModelerList.GetByIndex(i);

        // Only the text after the first underscore is parsed, with NumberStyles.None, so signs and
        // spaces are rejected. Names "X_3" and "X_7" of one model leave its counter at 7, while
        // "a_b_3" and "X_2a" are ignored. The prefix before the underscore is not checked against
        // the model.
        int underScoreIndex = modeler.Name.IndexOf('_');
        int cntr;
        if (underScoreIndex >= 0 &&
          int.TryParse(modeler.Name.Substring(underScoreIndex + 1, modeler.Name.Length - (underScoreIndex + 1)), NumberStyles.None, CultureInfo.InvariantCulture, out cntr))
        {
          // A model missing from the type list has no counter; such printers are skipped, as in
          // BuildPrinterDictionaryAndStatusList.
          if (this.printerNumberDictionary.ContainsKey(modeler.InternalModel) && cntr > this.printerNumberDictionary[modeler.InternalModel])
          {
            this.printerNumberDictionary[modeler.InternalModel] = cntr;
          }
        }
      }
    }

    /// <summary>
    /// Static factory shared by startup and AddPrinter. It sets relative image URIs from the type's
    /// ToUnmString (a 64x64 "_offline" icon and a plain 128x128 one) and the build envelope, then
    /// fills the gender's valid and default support styles, interior styles and slice heights.
    /// </summary>
    private static ServiceTypes.PrinterStatus.PrinterStatusItem CreatePrinterStatusItem(
      Telnedex.PrinterTypes printerType,
      string name,
      string location,
      IPAddress ipAddress)
    {
      // call constructor for PrinterStatusItem that sets up some Gender properties if we know printer type
      ServiceTypes.PrinterStatus.PrinterStatusItem psi =
        new ServiceTypes.PrinterStatus.PrinterStatusItem(printerType, name, location, ipAddress)
        {
          ImageSmall = new Uri(string.Format("..\\Images\\Printer States\\64x64\\{0}_offline.png",
            Telnedex.PrinterTypesExtensions.ToUnmString(printerType)), UriKind.Relative),

          ImageNoStatus = new Uri(string.Format("..\\Images\\Printer States\\128x128\\{0}.png",
            Telnedex.PrinterTypesExtensions.ToUnmString(printerType)), UriKind.Relative),
          
          Printer =
          {
            Gender = 
            {
              Envelope = Telnedex.Printers.PrinterInfo.GetBuildEnvelope(printerType)
            }
          }
        };

      // Each of the three blocks follows the same pattern: PrinterInfo returns the available
      // options plus the type's default as an out value, and the factory turns them into items and
      // returns the matching default item through its own out parameter.
      Telnedex.Insight.Interop.SupportTypes enumSupportType;
      IDictionary<Telnedex.Insight.Interop.SupportTypes, string> tempSupportTypes =
        Telnedex.Printers.PrinterInfo.GetSupportTypeList(printerType, out enumSupportType);
      ServiceTypes.PrinterStatus.SupportStyleItem initSupportItem;
      psi.Printer.Gender.ValidSupportStyles = 
        Telnedex.ServiceTypes.PrinterStatus.SupportStyleItemFactory.CreateSupportStyleList(tempSupportTypes, enumSupportType, out initSupportItem);
      psi.Printer.Gender.DefaultSupportStyle = initSupportItem;

      Telnedex.Insight.Interop.PartInteriorStyles enumPartInteriorStyle;
      IDictionary<Telnedex.Insight.Interop.PartInteriorStyles, string> tempPartInteriorStyles =
        Telnedex.Printers.PrinterInfo.GetPartInteriorStyleList(printerType, out enumPartInteriorStyle);
      ServiceTypes.PrinterStatus.PartInteriorStyleItem initInteriorStyleItem;
      psi.Printer.Gender.ValidPartInteriorStyles =
        Telnedex.ServiceTypes.PrinterStatus.PartInteriorStyleItemFactory.CreatePartInteriorStyleList(tempPartInteriorStyles, enumPartInteriorStyle, out initInteriorStyleItem);
      psi.Printer.Gender.DefaultPartInteriorStyle = initInteriorStyleItem;

      float enumLayerThickness;
      ICollection<float> tempSliceHeightList =
        Telnedex.Printers.PrinterInfo.GetSliceHeightList(printerType, out enumLayerThickness);
      ServiceTypes.PrinterStatus.SliceHeightItem initSliceHeightItem;
      psi.Printer.Gender.ValidSliceHeights =
        Telnedex.ServiceTypes.PrinterStatus.SliceHeightItemFactory.CreateSliceHeightList(tempSliceHeightList, enumLayerThickness, out initSliceHeightItem);
      psi.Printer.Gender.DefaultSliceHeight = initSliceHeightItem;

      return psi;
    }

    /// <summary>
    /// Method used to help in debug and tracing.  Dumps the printerDictionary index
    /// mapping and our corresponding printer status list to the trace file.
    /// </summary>
    private void DumpPrinterDictionaryAndStatusList()
    {
      // Traces statusList positions and then the name-to-index pairs, so a mismatch between the
      // two structures shows up side by side.
      trace.TraceEvent(TraceEventType.Information, 4, "=== Telnedex.ServiceLayer.PrinterStatusService dump of StatusList ===");
      trace.TraceEvent(TraceEventType.Information, 4, "== Status list");
      for (int i = 0; i < this.statusList.Count; i ++)
      {
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("{0} - {1}", i, this.statusList[i].Printer.Name));
      }

      trace.TraceEvent(TraceEventType.Information, 4, "== Printer dictionary (look up index by printer name)");
      foreach (var key in this.printerDictionary)
      {
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("{0} - {1}", key.Key, key.Value));
      }

      trace.TraceEvent(TraceEventType.Information, 4, "=================================================================");
    }

    /// <summary>
    /// Generates a printer name from the UDN, or from the model and a running number.
    /// </summary>
    private string GeneratePrinterName(string udn, string internalModel)
    {
      // A non-empty UDN is used as the name unchanged. Otherwise the model's counter is
      // incremented first and used. Example: a counter at 3 becomes 4 and the name is "<gender
      // model>_4". An InternalModel missing from printerNumberDictionary throws
      // KeyNotFoundException, which AddPrinter's catch turns into a failed add.
      string name;

      if (udn != "")
      {
        name = udn;
      }
      else
      {
        ++(this.printerNumberDictionary[internalModel]);

        name =
          string.Format("{0}_{1}",
          Telnedex.PrinterGender.FromPrinterType(Telnedex.PrinterTypesExtensions.Parse(internalModel)).Model,
          this.printerNumberDictionary[internalModel].ToString(CultureInfo.InvariantCulture));
      }

      return name;
    }

    /// <summary>
    /// When in downloader mode, anything stored in AppData needs to be deleted
    /// in case non-UDN Dim printers are still around.
    /// But, we do copy any AppData modeler.setup files into our initial downloader list.
    /// </summary>
    private void MergeModelerSetupFiles(
      string modelerSetupDir,
      ModelServerTypes.ModelerSetupCollection printerList, 
      IDictionary<Telnedex.PrinterTypes, string> validPrinterTypes
      )
    {
      // The ".imported" marker only suppresses the merge for products other than the updater. In
      // updater mode, the merge runs on each start while the setup file is writable.
      bool attemptMerge = true;
      string importMarker = System.IO.Path.Combine(modelerSetupDir, ".imported");

      if (this.product != "Brisavia Updater" && System.IO.File.Exists(importMarker))
      {
        attemptMerge = false;
      }

      try
      {
        // A read-only setup file skips the whole import.
        if (attemptMerge && !new System.IO.FileInfo(System.IO.Path.Combine(modelerSetupDir, "modeler.setup")).IsReadOnly)
        {
          // Looks for the newest setup file left by two other applications under the common
          // application data folder; an empty result means none was found and that source is
          // skipped.
          string FDM_modelerSetup = FindMostRecentModelersetup("Brisavia", "FDMControlCenter");
          if (FDM_modelerSetup != "")
          {
            printerList.MergeFrom(new ModelServerTypes.ModelerSetupCollection(FDM_modelerSetup));
          }

          string DIM_modelerSetup = FindMostRecentModelersetup("Dimension", "CatalystEX");
          if (DIM_modelerSetup != "")
          {
            printerList.MergeFrom(new ModelServerTypes.ModelerSetupCollection(DIM_modelerSetup));
          }

          // The merged list is saved and the marker written only after both merges, so a failure
          // in either leaves no marker.
          printerList.SaveModelerList(System.IO.Path.Combine(modelerSetupDir, "modeler.setup"));

          System.IO.File.CreateText(importMarker);
        }
      }
      catch (Exception)
      {
        // I don't care
      }
    }

    /// <summary>
    /// Scans CommonApplicationData\brand\product for version-named folders and returns the
    /// modeler.setup path of the highest version that has one, or "" if none. Folders compare as
    /// versions, not strings: with "9.5" and "10.1" both holding a file, "10.1" wins.
    /// </summary>
    private string FindMostRecentModelersetup(string brand, string product)
    {
      string programData = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        brand, product);

      string dirModeler = "";
      Version dirVer = new Version("0.0");

      try
      {
        if (System.IO.Directory.Exists(programData))
        {
          string[] allVersions = System.IO.Directory.GetDirectories(programData);

          foreach (string s in allVersions)
          {
            // Strips the parent path plus a backslash, leaving just the folder name, such as
            // "10.1".
            string test = s.Replace(programData + "\\", "");

            // A folder name that is not a version makes the Version constructor throw. The catch
            // then ends the whole scan and the best path found so far is returned.
            Version v = new Version(test);
            if (v > dirVer)
            {
              string modelersFile = System.IO.Path.Combine(programData, test, "modelers", "modeler.setup");
              if (System.IO.File.Exists(modelersFile))
              {
                dirVer = v;
                dirModeler = modelersFile;
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        Console.WriteLine(string.Format("*** Exception in FindMostRecentModelersetup:  {0}", e.Message));
      }

      return dirModeler;
    }

    /// <summary>
    /// Fills psi from one XML status file and deletes the file afterwards. A missing or empty file,
    /// or a nonzero cmdResultLength, leaves the item cleared to its disconnected defaults. A
    /// readable file is loaded into a DataSet whose tables supply status, job, materials,
    /// cassettes, temperatures and queue. Smaller sections have their own try blocks. Any other
    /// failure aborts the rest of the parse through the outer catch, which also skips the icon
    /// update at the end.
    /// </summary>
    private void UpdatePrinterStatusFromFile(
      PrinterStatusItem psi, 
      string xmlFilename, 
      string cmdResult,
      int cmdResultLength,
      ModelServerTypes.Modeler modeler)
    {
      trace.TraceEvent(TraceEventType.Information, 4, string.Format("PW: -> UpdatePrinterStatusFromFile for printer {0}", psi.Printer.Name));

      Stopwatch sw2 = new Stopwatch();
      sw2.Start();

      FileStream fs = null;
      try
      {
        bool isModelerDisconnected = false;

        FileInfo fi = new FileInfo(xmlFilename);
        if (fi == null || !fi.Exists || fi.Length == 0 || cmdResultLength != 0)
        {
          isModelerDisconnected = true;
        }

        // The item is cleared on every poll, so any field not set again below keeps its cleared
        // default.
        psi.ClearAndDefaultDisconnected(isModelerDisconnected);

        psi.StatusDateTime = DateTime.Now;
        if (fi != null && fi.Exists && fi.Length > 0 && cmdResultLength == 0)
        {
          
          System.Data.DataSet dsPrinterStatus = new System.Data.DataSet("Status");

          using (fs = File.OpenRead(xmlFilename))
          {
            // Populate the dataset with the XML file contents.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            // DTDs are ignored and no resolver is set, so the reader fetches nothing outside the
            // file. XmlReadMode.Auto infers the tables and columns from the file.
            dsPrinterStatus.ReadXml(XmlReader.Create(fs, readerSettings), XmlReadMode.Auto);

            // The ExtractedStatus, General and MachineStatusCurrentJob tables are all required; a
            // missing one throws, and the outer catch abandons this file.
            DataRow dr = dsPrinterStatus.Tables["ExtractedStatus"].Rows[0];
            DataRow genderRow = dsPrinterStatus.Tables["General"].Rows[0];
            DataRow currentJobRow = dsPrinterStatus.Tables["MachineStatusCurrentJob"].Rows[0];
            // For this model, once a part is done, the previous-job table is read as the current
            // job, so the finished job stays visible.
            if (psi.Printer.Gender.Model == "maxum" && (string)dr["modelerState"] == "Part Done")
            {
              currentJobRow = dsPrinterStatus.Tables["MachineStatusPreviousJob"].Rows[0];
            }

            DataRow soloTable = null;
            // add parsing of solo table for either solo or prodigy/signature
            if(dsPrinterStatus.Tables["solo"] != null )
            {
              // The solo table's serial is set first; a product table with its own serial column
              // overwrites it below.
              soloTable = dsPrinterStatus.Tables["solo"].Rows[0];

              psi.Printer.SerialNumber = (string)soloTable["productSerialNumber"];
            }


            // The comparison is case-insensitive. When the file itself reports disconnected, only
            // the solo serial and the icons are updated.
            if (((string)dr["modelerState"]).ToLower() != "disconnected")
            {
              DataRow productTable = null;
              // The product table is the table named by General's modelerType value, falling back
              // to a "Mariner" table; with neither, every product-table field below is skipped.
              if( dsPrinterStatus.Tables[genderRow["modelerType"].ToString()] != null )
              {
                productTable = dsPrinterStatus.Tables[genderRow["modelerType"].ToString()].Rows[0];
              }
              else if (dsPrinterStatus.Tables["Mariner"] != null)
              {
                productTable = dsPrinterStatus.Tables["Mariner"].Rows[0];
              }

              // Status, explanation and job name share one try, so a missing column leaves the
              // later ones of these four unset while parsing continues.
              try
              {
                psi.SetStatus((string)dr["modelerState"]);
                psi.StatusExplanation = (string)dr["statusExplanation"];
                psi.ExplanationType = (string)dr["explanationType"];

                psi.JobName = (string)dr["partName"];
              }
              catch (Exception e)
              {
                Trace.WriteLine(string.Format("*** PW: Exception:  {0} | {1} | {2}", e.Message, e.Source, e.StackTrace));
              }

              if (
                psi.Printer.Gender.Model == "900mc" || psi.Printer.Gender.Model == "f900" ||
                psi.Printer.Gender.Model == "tarpon1" ||
                psi.Printer.Gender.Model == "400mcl" || psi.Printer.Gender.Model == "400mcs" ||
                psi.Printer.Gender.Model == "360mcl" || psi.Printer.Gender.Model == "360mcs" ||
                psi.Printer.Gender.Model == "telnedex2" || 
                psi.Printer.Gender.Model == "telnedex4" || 
                psi.Printer.Gender.Model == "telnedex7" ||
                psi.Printer.Gender.Model == "mojo" || 
                psi.Printer.Gender.Model.Contains("vantage") ||
                psi.Printer.Gender.Model.Contains("titan") ||
                psi.Printer.Gender.Model == "maxum" ||
                psi.Printer.Gender.Model == "dorado1" || psi.Printer.Gender.Model == "dorado2" ||
                psi.Printer.Gender.Model == "dorado3" || psi.Printer.Gender.Model == "dorado4" ||
                psi.Printer.Gender.Model == "dorado5" || psi.Printer.Gender.Model == "dorado6")
              {
                // These models carry the controller version in ExtractedStatus; all others take
                // productVersion from the product table when that column exists.
                psi.CurrentControllerVersion = (string)dr["controllerVersion"];
              }
              else if (productTable != null && productTable.Table.Columns.Contains("productVersion"))
              {
                psi.CurrentControllerVersion = (string)productTable["productVersion"];
              }

              if (productTable != null && productTable.Table.Columns.Contains("productSerialNumber"))
                psi.Printer.SerialNumber = (string)productTable["productSerialNumber"];

              if (productTable != null)
              {
                try
                {
                  if (productTable.Table.Columns.Contains("materials"))
                  {
                    string matls = (string)productTable["materials"];
                    if (! string.IsNullOrEmpty(matls))
                    {
                      // Spaces become comma separators after trimming: " A B " gives "A, B", while
                      // a double space gives an empty entry, as in "A, , B".
                      psi.Printer.Materials = matls.Trim().Replace(" ", ", ");
                    }
                  }
                }
                catch (Exception e)
                {
                  Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading materials field from gender row for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
                }
              }

              if (genderRow != null && genderRow.Table.Columns.Contains("serverTime"))
              {
                try
                {
                  // A DBNull value fails the cast and is caught below. The server's clock value is
                  // kept as is and only relabelled Local, with no time-zone conversion.
                  DateTime? serverTime = (DateTime?)genderRow["serverTime"];
                  if (serverTime.HasValue)
                  {
                    DateTime localTime = new DateTime(serverTime.Value.Ticks, DateTimeKind.Local);
                    psi.PrinterSystemTime = localTime;
                  }
                }
                catch (Exception e)
                {
                  Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing serverTime field for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
                }
              }

				// The image hash is taken over the raw thumbnail bytes. A job name with no
				// thumbnail column, or with empty bytes, leaves JobImage as it is; only an empty
				// job name clears it.
				if (psi.JobName != "" && currentJobRow != null)
				{
					if (currentJobRow.Table.Columns.Contains("thumbnail"))
					{
						Byte[] thumbArray = (Byte[])currentJobRow["thumbnail"];
						int thumbhash = 0;
						if (thumbArray != null && thumbArray.Length != 0)
						{
							thumbhash = BitConverter.ToInt32(crypto.ComputeHash(thumbArray), 0);
							psi.SetJobImage(Telnedex.Media3D.PackThumbnailGenerator3D.CMBThumbFromCompressedBase64(512, 512, thumbArray), thumbhash);
						}
					}
				}
				else
				{
					psi.JobImage = null;
				}

              // Spool figures come as floats and are widened to double.
              psi.ModelMaterialRemaining = Convert.ToDouble((float)dr["modelMatlRemainingSpool"]);
              psi.SupportMaterialRemaining = Convert.ToDouble((float)dr["supportMatlRemainingSpool"]);

              // These are not fatal. We can still print OOM without these being fatal.
              if (psi.Status == Telnedex.PrinterStates.Paused)
              {
                // A paused printer with either spool at exactly 0 is reported as out of material.
                // Both figures are read before this check, so the status is known when the
                // callback compares it with the previous one.
                if (psi.ModelMaterialRemaining == 0.0 || psi.SupportMaterialRemaining == 0.0)
                {
                  psi.Status = Telnedex.PrinterStates.OutOfMaterial;
                }
              }

              psi.ModelMaterialRemainingPart = Convert.ToDouble((float)dr["modelMatlRemainingPart"]);
              psi.SupportMaterialRemainingPart = Convert.ToDouble((float)dr["supportMatlRemainingPart"]);

              // Only ever set to true here; the flag is raised when either the model or support
              // amount the part still needs exceeds what remains on the spool.
              if (psi.ModelMaterialRemainingPart > psi.ModelMaterialRemaining || psi.SupportMaterialRemainingPart > psi.SupportMaterialRemaining)
              {
                psi.WillRunOut = true;
              }

              // There's no corresponding bool 'show' value in the udp stream, it gets calculated
              // based on the will-run-out value.
              psi.OOMWarningImage = new Uri("..\\Images\\OOMWarningImage-24x24.png",
                          UriKind.Relative);

              // A non-integer jobProgress throws and aborts the rest of the parse through the
              // outer catch.
              psi.PctComplete = Int32.Parse((string)dr["jobProgress"], CultureInfo.InvariantCulture);
              if (psi.Status == Telnedex.PrinterStates.OutOfMaterial)
              {
                // Always trace this one
                Trace.WriteLine(string.Format("PW: UpdatePrinterStatusFromFile, Printer {0} OOM, JobName={1}, jobProgress={2}", modeler.Name, psi.JobName, psi.PctComplete.ToString(CultureInfo.InvariantCulture)));
              }

              // Maybe we shouldn't do this here - this is a hack I think - should probably be provided by printer
              string timeString = (string)dr["timeRemaining"];
              // Parsed as "hours:minutes": "3:45" gives 3 h 45 min. TimeSpan normalizes minutes
              // over 59, so "1:75" gives 2 h 15 min. A value without a colon leaves TimeRemaining
              // as it was after clearing.
              if (timeString != null && timeString != "" && timeString.Contains(':'))
              {
                try
                {
                  string[] hoursAndMinutes = timeString.Split(':');
                  int hours = int.Parse(hoursAndMinutes[0], CultureInfo.InvariantCulture);
                  int minutes = int.Parse(hoursAndMinutes[1], CultureInfo.InvariantCulture);
                  psi.TimeRemaining = new TimeSpan(hours, minutes, 0);
                }
                catch (Exception e)
                {
                  Trace.WriteLine(string.Format("*** PW: Exception in UpdatePrinterStatusFromFile, parsing timeRemaining for printer {0}, timeRemaining {1}.  {2}", psi.Printer.Name, timeString, e.ToString()));
                }
              }

              // Totals add up the positive initialMatl values per material kind. The previous
              // values hold the last positive value seen, and the missing counters count cassettes
              // whose initialMatl is zero or below; these feed the capacity estimate after the
              // loop.
              double totalModelMaterial = 0.0;
              double totalModelCassetteMaterial = 0.0;
              double previousCassetteModelInitialMaterial = 0.0;

              double totalSupportMaterial = 0.0;
              double totalSupportCassetteMaterial = 0.0;
              double previousCassetteSupportInitialMaterial = 0.0;

              int modelCassettesMissingInitialValue = 0;
              int supportCassettesMissingInitialValue = 0;

              // A missing Cassette table throws here, so the outer catch abandons this file.
              int numberOfCassettes = dsPrinterStatus.Tables["Cassette"].Rows.Count;

              string activeModelMaterialName = "";
              string activeModelMaterialStatus = "";
              string activeSupportMaterialName = "";
              string activeSupportMaterialStatus = "";

              bool validCassetteCount = true;
              // Only 2 or 4 cassette rows are accepted. Any other count leaves no cassettes, no
              // bay configuration and empty material names, so the capacities fall back to 100
              // below.
              switch (numberOfCassettes)
              {
                case 2:
                case 4:
                  break;
                default:
                  Trace.WriteLine(string.Format("*** PW: ERROR: Unexpected # cassettes -- {0}", numberOfCassettes));
                  validCassetteCount = false;
                  break;
              }

              if (validCassetteCount)
              {
                // The bay configuration depends on both the printer type and the accepted cassette
                // count.
                psi.MaterialBayConfig = Telnedex.MaterialBayConfigurationExtensions.Parse(psi.Printer.Gender.Type, numberOfCassettes);

                for (int r = 0; r < dsPrinterStatus.Tables["Cassette"].Rows.Count; r++)
                {
                  try
                  {
                    double cassInitialMatl = 0.0;

                    StringBuilder verboseMsg = new StringBuilder(string.Format("MATL:   Mod [{0}/{1}], ", modeler.Name, modeler.InternalModel));
                    DataRow dr4 = dsPrinterStatus.Tables["Cassette"].Rows[r];

                    int cassNum;
                    // The cassette number comes from the spool column when present, otherwise from
                    // the row position, starting at 0.
                    if (dr4.Table.Columns.Contains("spool"))
                    {
                      cassNum = System.Convert.ToInt32((string)dr4["spool"]);
                    }
                    else
                    {
                      cassNum = r;
                    }
                    ServiceTypes.PrinterStatus.CassetteItem cassette =
                      new ServiceTypes.PrinterStatus.CassetteItem(cassNum,
                        Telnedex.CassetteStatusExtensions.Parse((string)dr4["status"]), numberOfCassettes);

                    if (dr4.Table.Columns.Contains("status"))
                    {
                      verboseMsg.AppendFormat("#{0}-{1}/", r.ToString(CultureInfo.InvariantCulture), dr4["status"]);
                    }
                    else
                    {
                      verboseMsg.AppendFormat("#{0}-NoStatus/", r.ToString(CultureInfo.InvariantCulture));
                    }

                    if (dr4.Table.Columns.Contains("name"))
                    {
                      verboseMsg.AppendFormat("{0}/", dr4["name"]);
                    }
                    else
                    {
                      verboseMsg.Append("NoName/");
                    }

                    if (dr4.Table.Columns.Contains("initialMatl"))
                    {
                      verboseMsg.AppendFormat("{0}/", ((float)dr4["initialMatl"]).ToString(CultureInfo.InvariantCulture));
                      cassInitialMatl = System.Convert.ToDouble((float)dr4["initialMatl"]);
                      // Cassettes of any material type other than Support count toward the model
                      // totals.
                      if (cassInitialMatl > 0.0)
                      {
                        if (cassette.MaterialType != ServiceTypes.PrinterStatus.MaterialTypes.Support)
                        {
                          totalModelCassetteMaterial += cassInitialMatl;
                          previousCassetteModelInitialMaterial = cassInitialMatl;
                        }
                        else
                        {
                          totalSupportCassetteMaterial += cassInitialMatl;
                          previousCassetteSupportInitialMaterial = cassInitialMatl;
                        }
                      }
                      else
                      {
                        if (cassette.MaterialType != ServiceTypes.PrinterStatus.MaterialTypes.Support)
                        {
                          modelCassettesMissingInitialValue++;
                        }
                        else
                        {
                          supportCassettesMissingInitialValue++;
                        }
                      }
                    }
                    else
                    {
                      verboseMsg.Append("NoInitialMatl/");
                    }

                    if (dr4.Table.Columns.Contains("remainingMatl"))
                    {
                      verboseMsg.AppendFormat("{0}", ((float)dr4["remainingMatl"]).ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                      verboseMsg.Append("NoRemaining");
                    }

                    trace.TraceEvent(TraceEventType.Information, 4, verboseMsg.ToString());

                    // figure out which model/support cassette has active/loaded status and which do not

                    string currentCassetteStatus = ((string)dr4["status"]).ToLower();
                    // Picks one active material per kind. The first named cassette is taken, and a
                    // later one replaces it only when its status is better. "not loaded" yields to
                    // "loaded" or "active", and "loaded" yields to "active". Example: "not loaded"
                    // A, then "active" B, then "loaded" C gives B, with status "active".
                    string currentCassetteMaterialName = (string)dr4["name"];
                    if (cassette.MaterialType == ServiceTypes.PrinterStatus.MaterialTypes.Support)
                    {
                      // Update active support material
                      if (activeSupportMaterialName == "" && !string.IsNullOrEmpty(currentCassetteMaterialName))
                      {
                        activeSupportMaterialName = currentCassetteMaterialName;
                        activeSupportMaterialStatus = currentCassetteStatus;
                      }
                      else if (!string.IsNullOrEmpty(currentCassetteMaterialName) && activeSupportMaterialStatus == "not loaded" &&
                        (currentCassetteStatus == "loaded" || currentCassetteStatus == "active"))
                      {
                        activeSupportMaterialName = currentCassetteMaterialName;
                        activeSupportMaterialStatus = currentCassetteStatus;
                      }
                      else if (!string.IsNullOrEmpty(currentCassetteMaterialName) && activeSupportMaterialStatus == "loaded" &&
                        currentCassetteStatus == "active")
                      {
                        activeSupportMaterialName = currentCassetteMaterialName;
                        activeSupportMaterialStatus = currentCassetteStatus;
                      }
                    }
                    else
                    {
                      // Update active model material
                      if (activeModelMaterialName == "" && !string.IsNullOrEmpty(currentCassetteMaterialName))
                      {
                        activeModelMaterialName = currentCassetteMaterialName;
                        activeModelMaterialStatus = currentCassetteStatus;
                      }
                      else if (!string.IsNullOrEmpty(currentCassetteMaterialName) && activeModelMaterialStatus == "not loaded" &&
                        (currentCassetteStatus == "loaded" || currentCassetteStatus == "active"))
                      {
                        activeModelMaterialName = currentCassetteMaterialName;
                        activeModelMaterialStatus = currentCassetteStatus;
                      }
                      else if (!string.IsNullOrEmpty(currentCassetteMaterialName) && activeModelMaterialStatus == "loaded" &&
                        currentCassetteStatus == "active")
                      {
                        activeModelMaterialName = currentCassetteMaterialName;
                        activeModelMaterialStatus = currentCassetteStatus;
                      }
                    }

                    cassette.Name = (string)dr4["name"];
                    cassette.InitialMaterial = Convert.ToDouble((float)dr4["initialMatl"]);
                    cassette.RemainingMaterial = Convert.ToDouble((float)dr4["remainingMatl"]);

                    // As with serverTime, the ticks are kept and only relabelled Local; a DBNull
                    // value throws into the per-cassette catch.
                    DateTime? utcTime = (DateTime?)dr4["mfgDate"];  // convert to local time
                    if (utcTime.HasValue)
                    {
                      DateTime localTime = new DateTime(utcTime.Value.Ticks, DateTimeKind.Local);
                      cassette.ManufacDate = localTime;
                    }

                    cassette.ManufacLot = (string)dr4["mfgLot"];
                    cassette.SerialNumber = (string)dr4["serialNumber"];

                    if (dr4.Table.Columns.Contains("_1stUsageDate"))
                    {
                      DateTime? utcTime2 = (DateTime?)dr4["_1stUsageDate"];
                      if (utcTime2.HasValue)
                      {
                        DateTime localTime2 = new DateTime(utcTime2.Value.Ticks, DateTimeKind.Local);
                        cassette.FirstUsageDate = localTime2;
                      }
                    }

                    cassette.ValidateStatus();

                    // The cassette is added only if every field above was read. A throw in this
                    // row skips the cassette entirely, but any totals and active names it already
                    // updated stay.
                    psi.Cassettes.Add(cassette);
                    trace.TraceEvent(TraceEventType.Information, 4, string.Format("PW: UPSFF - Cassette {2} for {0}: {1}", psi.Printer.Name, cassette, r));
                  }
                  catch (Exception e)
                  {
                    Trace.WriteLine(string.Format("*** Exception in PrinterStatusService.UpdatePrinterStatusFromFile while processing Casette {0} tag for printer {1}. {2}",
                      r, psi.Printer.Name, e.ToString()));
                  }
                }

                trace.TraceEvent(TraceEventType.Information, 4, 
                  string.Format("MATL:   Mod [{0}/{1}] PredomModel={2}({4}), PredomSupport={3}({5})", 
                  modeler.Name, modeler.InternalModel, activeModelMaterialName, activeSupportMaterialName,
                  activeModelMaterialStatus, activeSupportMaterialStatus));
              }

              // Stays empty when no cassette of that kind had a name or the cassette count was
              // rejected.
              psi.ModelMaterialType = activeModelMaterialName;
              psi.SupportMaterialType = activeSupportMaterialName;

              // The capacity is initialized to total cassette
              // capacity.  If we are missing any cassette initial material values,
              // hack the total, but hopefully this doesn't happen, just a belt wearing
              // suspenders setup.

              psi.ModelMaterialCapacity = totalModelCassetteMaterial;
              psi.SupportMaterialCapacity = totalSupportCassetteMaterial;

              // Each cassette missing its initial value is counted as holding the last known
              // value. Example: model cassettes of 92.3 and 0 give 92.3 + 1 × 92.3 = 184.6. With
              // no positive value at all, capacity becomes 100.
              if (modelCassettesMissingInitialValue > 0)
              {
                if (previousCassetteModelInitialMaterial <= 0.0) // ERROR
                {
                  if (psi.ModelMaterialRemaining > 0.0)
                  {
                    Trace.WriteLine(string.Format("*** ERROR: We have {0} cu in ModelMaterialRemaining, but no Initial model material values found for {1}", psi.ModelMaterialRemaining, modeler.Name));
                  }

                  psi.ModelMaterialCapacity = 100.0;  // something reasonable
                }
                else
                {
                  psi.ModelMaterialCapacity +=
                    (modelCassettesMissingInitialValue * previousCassetteModelInitialMaterial);
                }
              }

              if (supportCassettesMissingInitialValue > 0)
              {
                if (previousCassetteSupportInitialMaterial <= 0.0) // ERROR
                {
                  if (psi.SupportMaterialRemaining > 0.0)
                  {
                    Trace.WriteLine(string.Format("*** ERROR: We have {0} cu in SupportMaterialRemaining, but no Initial support material values found for {1}", psi.SupportMaterialRemaining, modeler.Name));
                  }

                  psi.SupportMaterialCapacity = 100.0;
                }
                else
                {
                  psi.SupportMaterialCapacity +=
                    (supportCassettesMissingInitialValue * previousCassetteSupportInitialMaterial);
                }
              }

              // A kind with zero capacity borrows the other kind's capacity. Model 0 and support
              // 92.3 gives model 92.3; only when both are zero does each become 100.
              if (psi.ModelMaterialCapacity == 0.0 && psi.SupportMaterialCapacity > 0.0)
              {
                psi.ModelMaterialCapacity = psi.SupportMaterialCapacity; // fixes solo/fortus nulls in UI
              }

              if (psi.SupportMaterialCapacity == 0.0 && psi.ModelMaterialCapacity > 0.0)
              {
                psi.SupportMaterialCapacity = psi.ModelMaterialCapacity; // fixes solo/fortus nulls in UI
              }

              if (psi.ModelMaterialCapacity == 0.0)
              {
                psi.ModelMaterialCapacity = 100.0;
              }

              if (psi.SupportMaterialCapacity == 0.0)
              {
                psi.SupportMaterialCapacity = 100.0;
              }

              if (productTable != null && productTable.Table.Columns.Contains("modelTipOdometer"))
              {
                try
                {
                  // The cassette figures and the two tip odometers share one try, so if the model
                  // value fails, the support value is not read either.
                  Single odom = (Single)productTable["modelTipOdometer"];
                  psi.ModelTipOdometerCubicInches = (double)odom;

                  Single odom2 = (Single)productTable["supportTipOdometer"];
                  psi.SupportTipOdometerCubicInches = (double)odom2;
                }
                catch (Exception e)
                {
                  Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing model/support odometers (cu in) for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
                }
              }

              try
              {
                if (productTable != null && productTable.Table.Columns.Contains("buildTimeOdometer"))
                {
                  // Integer division by 60 truncates: "3599" gives 59. A failure in the first
                  // odometer skips the second, since both share one try.
                  psi.BuildTimeOdometerMinutes = Convert.ToInt32((string)productTable["buildTimeOdometer"]) / 60;
                }

                if (productTable != null && productTable.Table.Columns.Contains("tipTimeOdometer"))
                {
                  psi.TipOdometerMinutes = Convert.ToInt32((string)productTable["tipTimeOdometer"]) / 60;
                }
              }
              catch (Exception e)
              {
                Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing time-based odometers for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
              }

              try
              {
                // Tips come from General; CheckForPendingStartWarnings compares them with the next
                // queued job.
                if (genderRow != null && genderRow.Table.Columns.Contains("partTip"))
                {
                  psi.ModelTip = (string)genderRow["partTip"];
                }

                if (genderRow != null && genderRow.Table.Columns.Contains("supportTip"))
                {
                  psi.SupportTip = (string)genderRow["supportTip"];
                }
              }
              catch (Exception e)
              {
                Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing model/support tip fields for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
              }

              // All six temperature fields share one try, so the first unparsable value leaves the
              // remaining ones unset.
              if (genderRow != null)
              {
                try
                {
                  if (genderRow.Table.Columns.Contains("envelopeCurrentTemp"))
                  {
                    psi.EnvelopeTemp = Convert.ToDouble((string)genderRow["envelopeCurrentTemp"]);
                  }

                  if (genderRow.Table.Columns.Contains("envelopeSetTemp"))
                  {
                    psi.EnvelopeSetpoint = Convert.ToDouble((string)genderRow["envelopeSetTemp"]);
                  }

                  if (genderRow.Table.Columns.Contains("partCurrentTemp"))
                  {
                    psi.ModelHeadTemp = Convert.ToDouble((string)genderRow["partCurrentTemp"]);
                  }

                  if (genderRow.Table.Columns.Contains("partSetTemp"))
                  {
                    psi.ModelHeadSetpoint = Convert.ToDouble((string)genderRow["partSetTemp"]);
                  }

                  if (genderRow.Table.Columns.Contains("supportCurrentTemp"))
                  {
                    psi.SupportHeadTemp = Convert.ToDouble((string)genderRow["supportCurrentTemp"]);
                  }

                  if (genderRow.Table.Columns.Contains("supportSetTemp"))
                  {
                    psi.SupportHeadSetpoint = Convert.ToDouble((string)genderRow["supportSetTemp"]);
                  }
                }
                catch (Exception e)
                {
                  Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile, reading/parsing temperature fields for printer {0}.  {1}", psi.Printer.Name, e.ToString()));
                }
              }

              // A job row needs a non-empty jobName to produce CurrentJob; otherwise CurrentJob
              // keeps its cleared state.
              if (currentJobRow != null && currentJobRow.Table.Columns.Contains("jobName") && 
                !string.IsNullOrEmpty((string)currentJobRow["jobName"]))
              {
                // pull out data from MachineStatusCurrentJob
                string jobName = (string)currentJobRow["jobName"];

                // submitTime is cast without a DBNull check, so a null value throws into the outer
                // catch.
                DateTime submitTimeDataType = (DateTime)currentJobRow["submitTime"];
                DateTime localTime = new DateTime(submitTimeDataType.Ticks, DateTimeKind.Local);

                string estBuildTimeInHoursAndMinutes = (string)currentJobRow["estimatedBuildTime"];
                int estBuildTimeInMinutes = 0;
                // "hours:minutes" becomes total minutes: "2:30" gives 150. Without a colon, the
                // estimate stays 0 and an error is traced.
                if (!string.IsNullOrEmpty(estBuildTimeInHoursAndMinutes) && estBuildTimeInHoursAndMinutes.Contains(':'))
                {
                  try
                  {
                    string[] hoursAndMinutes = estBuildTimeInHoursAndMinutes.Split(':');
                    int hours = int.Parse(hoursAndMinutes[0], CultureInfo.InvariantCulture);
                    int minutes = int.Parse(hoursAndMinutes[1], CultureInfo.InvariantCulture);
                    estBuildTimeInMinutes = 60 * hours + minutes;
                  }
                  catch (Exception e)
                  {
                    Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing estimatedBuildTime.  {1}", psi.Printer.Name, e.ToString()));
                  }
                }
                else
                {
                  Trace.WriteLine(
                    string.Format("*** PW: Error in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  estimatedBuildTime field null or empty",
                      psi.Printer.Name));
                }

                double modelMatl    = System.Convert.ToDouble( (float)currentJobRow["partTotalMatl"] );

                double supportMatl  = System.Convert.ToDouble( (float)currentJobRow["supportTotalMatl"] );
                string modelName    = (string)currentJobRow["partMatlName"];
                string supportName  = (string)currentJobRow["supportMatlName"];

                string modelTip     = (string)currentJobRow["partTip"];
                // The support tip is normalized before the job is built, so tip comparisons use
                // the adjusted name.
                string supportTip   = FixSupportTipName((string)currentJobRow["supportTip"], supportName, psi.Printer.Gender.Type);

                psi.CurrentJob = new ServiceTypes.PrinterStatus.JobItem(jobName, localTime, estBuildTimeInMinutes,
                                                 modelMatl, supportMatl, modelTip, supportTip,
                                                 modelName, supportName);

                if (currentJobRow.Table.Columns.Contains("owner"))
                {
                  psi.CurrentJob.Owner = (string)currentJobRow["owner"];
                }

                if (currentJobRow.Table.Columns.Contains("pack"))
                {
                  psi.CurrentJob.PackList = (string)currentJobRow["pack"];
                }

                if (currentJobRow.Table.Columns.Contains("comment"))
                {
                  psi.CurrentJob.Comment = (string)currentJobRow["comment"];
                }

                if (currentJobRow.Table.Columns.Contains("totalLayers"))
                {
                  psi.CurrentJob.TotalLayers = Convert.ToInt16((string)currentJobRow["totalLayers"]);
                }

                if (currentJobRow.Table.Columns.Contains("producer"))
                {
                  psi.CurrentJob.WrittenBy = (string)currentJobRow["producer"];
                }

                if (currentJobRow.Table.Columns.Contains("partMinX"))
                {
                  psi.CurrentJob.MinX = Convert.ToDouble((float)currentJobRow["partMinX"]);
                  psi.CurrentJob.MinY = Convert.ToDouble((float)currentJobRow["partMinY"]);
                  psi.CurrentJob.MinZ = Convert.ToDouble((float)currentJobRow["partMinZ"]);
                  psi.CurrentJob.MaxX = Convert.ToDouble((float)currentJobRow["partMaxX"]);
                  psi.CurrentJob.MaxY = Convert.ToDouble((float)currentJobRow["partMaxY"]);
                  psi.CurrentJob.MaxZ = Convert.ToDouble((float)currentJobRow["partMaxZ"]);
                }

                // There has to be a better way to deal with DBNulls
                if (currentJobRow.Table.Columns.Contains("startTime") &&
                  currentJobRow.Table.Columns.Contains("buildTime"))
                {
                  // StartDateTime is only set once the job reports a non-empty buildTime, so a job
                  // that has not begun gets no start time.
                  if (!string.IsNullOrEmpty((string)currentJobRow["buildTime"]))
                  {
                    DateTime? startTimeDataType = (DateTime?)currentJobRow["startTime"];
                    if (startTimeDataType.HasValue)
                    {
                      DateTime localTime2 = new DateTime(startTimeDataType.Value.Ticks, DateTimeKind.Local);
                      psi.CurrentJob.StartDateTime = localTime2;
                    }
                  }
                }

                if (currentJobRow.Table.Columns.Contains("endTime") &&
                  currentJobRow.Table.Columns.Contains("completionStatus"))
                {
                  // An end time is taken only for the completion statuses "Success" and "User
                  // abort".
                  if ((string)currentJobRow["completionStatus"] == "Success" ||
                    (string)currentJobRow["completionStatus"] == "User abort")
                  {
                    DateTime? endTimeDataType = (DateTime?)currentJobRow["endTime"];
                    if (endTimeDataType.HasValue)
                    {
                      DateTime localTime2 = new DateTime(endTimeDataType.Value.Ticks, DateTimeKind.Local);
                      psi.CurrentJob.CompletionDateTime = localTime2;
                    }
                  }
                }

                if (currentJobRow.Table.Columns.Contains("completionStatus"))
                {
                  psi.CurrentJob.CompletionStatus = (string)currentJobRow["completionStatus"];
                }

                // The same "hours:minutes" parsing as the estimate; a value without a colon sets
                // elapsed time to 0 explicitly.
                if (currentJobRow.Table.Columns.Contains("buildTime"))
                {
                  string elapsedBuildTimeInHoursAndMinutes = (string)currentJobRow["buildTime"];
                  int elapsedBuildTimeInMinutes = 0;
                  if (!string.IsNullOrEmpty(elapsedBuildTimeInHoursAndMinutes) &&
                    elapsedBuildTimeInHoursAndMinutes.Contains(':'))
                  {
                    try
                    {
                      string[] hoursAndMinutes2 = elapsedBuildTimeInHoursAndMinutes.Split(':');
                      int hours = int.Parse(hoursAndMinutes2[0], CultureInfo.InvariantCulture);
                      int minutes = int.Parse(hoursAndMinutes2[1], CultureInfo.InvariantCulture);
                      elapsedBuildTimeInMinutes = 60 * hours + minutes;
                      psi.CurrentJob.ElapsedBuildTimeMins = elapsedBuildTimeInMinutes;
                    }
                    catch (Exception e)
                    {
                      Trace.WriteLine(
                        string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing buildTime.  {1}",
                          psi.Printer.Name, e.ToString()));
                    }
                  }
                  else
                  {
                    psi.CurrentJob.ElapsedBuildTimeMins = 0;
                  }
                }

                if (currentJobRow.Table.Columns.Contains("partConsumed"))
                {
                  psi.CurrentJob.ModelMaterialConsumed = Convert.ToDouble((float)currentJobRow["partConsumed"]);
                }

                if (currentJobRow.Table.Columns.Contains("supportConsumed"))
                {
                  psi.CurrentJob.SupportMaterialConsumed = Convert.ToDouble((float)currentJobRow["supportConsumed"]);
                }

                if (currentJobRow.Table.Columns.Contains("currentLayer"))
                {
                  psi.CurrentJob.CurrentLayer = Convert.ToInt32((string)currentJobRow["currentLayer"]);
                }

                #region Handle Printer Warning States

                // No out-of-material warning when the active cassette alone covers the job's
                // remaining need, or when the total covers it and the cassettes' materials match.
                // Example: active 10, total 50, needed 30, match true gives no warning; with match
                // false, the warning is raised.
                psi.CurrentJob.ModelOOMWarning = 
                  !(
                    (psi.ActiveModelMaterialRemaining >= psi.CurrentJob.ModelMaterialRemaining) ||
                    (psi.ModelMaterialRemaining >= psi.CurrentJob.ModelMaterialRemaining && psi.ModelCassettesMaterialMatch)
                  );

                psi.CurrentJob.SupportOOMWarning =
                  !(
                    (psi.ActiveSupportMaterialRemaining >= psi.CurrentJob.SupportMaterialRemaining) ||
                    (psi.SupportMaterialRemaining >= psi.CurrentJob.SupportMaterialRemaining && psi.SupportCassettesMaterialMatch)
                  );

                // Changeover is expected when the job needs more than the active cassette holds,
                // that cassette is not empty, and the cassettes' materials match. With active 10,
                // needed 30 and a match, this is true.
                psi.CurrentJob.ModelWillAutoChangeover =
                  (
                    psi.CurrentJob.ModelMaterialRemaining > 0.0 &&
                    psi.CurrentJob.ModelMaterialRemaining > psi.ActiveModelMaterialRemaining &&
                    psi.ActiveModelMaterialRemaining > 0.0 &&
                    psi.ModelCassettesMaterialMatch
                  ) ? true : false;

                psi.CurrentJob.SupportWillAutoChangeover =
                  (
                    psi.CurrentJob.SupportMaterialRemaining > 0.0 &&
                    psi.CurrentJob.SupportMaterialRemaining > psi.ActiveSupportMaterialRemaining &&
                    psi.ActiveSupportMaterialRemaining > 0.0 &&
                    psi.SupportCassettesMaterialMatch
                  ) ? true : false;

                // A lot mismatch only matters when a changeover is expected.
                psi.CurrentJob.ModelLotMismatchWarning =
                  (
                    psi.CurrentJob.ModelWillAutoChangeover &&
                    !psi.ModelCassettesMaterialAndLotMatch
                  ) ? true : false;

                psi.CurrentJob.SupportLotMismatchWarning =
                  (
                    psi.CurrentJob.SupportWillAutoChangeover &&
                    !psi.SupportCassettesMaterialAndLotMatch
                  ) ? true : false;

                // Raised when the job will change cassettes and still runs short overall.
                psi.CurrentJob.ModelOOMNextCartWarning =
                  (
                    psi.CurrentJob.ModelOOMWarning && psi.CurrentJob.ModelWillAutoChangeover
                  ) ? true : false;

                psi.CurrentJob.SupportOOMNextCartWarning =
                  (
                    psi.CurrentJob.SupportOOMWarning && psi.CurrentJob.SupportWillAutoChangeover
                  ) ? true : false;

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * ModelOOMWarning for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.ModelOOMWarning));

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * SupportOOMWarning for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.SupportOOMWarning));

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * ModelWillAutoChangeover for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.ModelWillAutoChangeover));

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * SupportWillAutoChangeover for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.SupportWillAutoChangeover));

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * ModelLotMismatchWarning for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.ModelLotMismatchWarning));

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("  * SupportLotMismatchWarning for {0} = {1}", 
                  psi.Printer.Name, psi.CurrentJob.SupportLotMismatchWarning));


                #endregion

                trace.TraceEvent(TraceEventType.Information, 4, string.Format("PW: UPSFF - CurrentJob for {0}: {1}", psi.Printer.Name, psi.CurrentJob));
              }

              // Queue rows without a jobName are skipped, but QueueIndex still follows the row
              // position, so numbers may have gaps.
              if (dsPrinterStatus.Tables["QueueItem"] != null)
              {
                for (int i = 0; i < dsPrinterStatus.Tables["QueueItem"].Rows.Count; i++)
                {
                  DataRow queueJobRow = dsPrinterStatus.Tables["QueueItem"].Rows[i];
                  if (queueJobRow != null && queueJobRow.Table.Columns.Contains("jobName") &&
                    !string.IsNullOrEmpty((string)queueJobRow["jobName"]))
                  {
                    // pull out data from MachineStatusQueueItems
                    string jobName = (string)queueJobRow["jobName"];

                    DateTime submitTimeDataType = (DateTime)queueJobRow["submitTime"];
                    DateTime localTime = new DateTime(submitTimeDataType.Ticks, DateTimeKind.Local);

                    string estBuildTimeInHoursAndMinutes = (string)queueJobRow["estimatedBuildTime"];
                    int estBuildTimeInMinutes = 0;
                    if (!string.IsNullOrEmpty(estBuildTimeInHoursAndMinutes) && estBuildTimeInHoursAndMinutes.Contains(':'))
                    {
                      try
                      {
                        string[] hoursAndMinutes = estBuildTimeInHoursAndMinutes.Split(':');
                        int hours = int.Parse(hoursAndMinutes[0], CultureInfo.InvariantCulture);
                        int minutes = int.Parse(hoursAndMinutes[1], CultureInfo.InvariantCulture);
                        estBuildTimeInMinutes = 60 * hours + minutes;
                      }
                      catch (Exception e)
                      {
                        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  Error while parsing estimatedBuildTime (queueItem {2}).  {1}", psi.Printer.Name, e.ToString(), i));
                      }
                    }
                    else
                    {
                      Trace.WriteLine(string.Format("*** PW: Error in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  estimatedBuildTime field null or empty (queueItem {1})", psi.Printer.Name, i));
                    }

                    double modelMatl    = System.Convert.ToDouble( (float)queueJobRow["partTotalMatl"] );

                    double supportMatl  = System.Convert.ToDouble( (float)queueJobRow["supportTotalMatl"] );
                    string modelName    = (string)queueJobRow["partMatlName"];
                    string supportName  = (string)queueJobRow["supportMatlName"];

                    string modelTip     = (string)queueJobRow["partTip"];
                    string supportTip   = FixSupportTipName((string)queueJobRow["supportTip"], supportName, psi.Printer.Gender.Type);

                    ServiceTypes.PrinterStatus.JobItem job = 
                      new ServiceTypes.PrinterStatus.JobItem(jobName, localTime, estBuildTimeInMinutes,
                                               modelMatl, supportMatl, modelTip, supportTip,
                                               modelName, supportName);
                    psi.Queue.Add(job);
                    // QueueIndex is 1-based: the first queue row gets 1.
                    job.QueueIndex = (short)(i + 1);

                    // owner and pack are read with no column check; a missing column throws into
                    // the outer catch.
                    job.Owner = (string)queueJobRow["owner"];

                    job.PackList = (string)queueJobRow["pack"];

                    trace.TraceEvent(TraceEventType.Information, 4, string.Format("PW: UPSFF - QueueItem {0} for {1}: {2}", i, psi.Printer.Name, job));
                  }
                }
              }

              // Reset these here, they get set in CheckForPendingStartWarnings.
              psi.ChangeModelMaterialWarning = false;
              // The four change warnings are cleared on every parsed status and are set again only
              // for a printer in PendingStart.
              psi.ChangeModelTipWarning = false;
              psi.ChangeSupportMaterialWarning = false;
              psi.ChangeSupportTipWarning = false;

              if (psi.Status == Telnedex.PrinterStates.PendingStart)
              {
                // Call CheckForPendingStartWarnings()
                this.CheckForPendingStartWarnings(psi);
              }
            }
          }

          // Icons are named from InternalModel plus the status suffix, in the same folders
          // CreatePrinterStatusItem uses. They run only for a readable file and only if nothing
          // above threw.
          psi.Image = new Uri(string.Format("..\\Images\\Printer States\\128x128\\{0}_{1}.png", modeler.InternalModel, 
            Telnedex.PrinterStatesExtensions.IconSuffix(psi.Status)), UriKind.Relative);
         
          psi.ImageSmall = new Uri(string.Format("..\\Images\\Printer States\\64x64\\{0}_{1}.png", modeler.InternalModel, 
            Telnedex.PrinterStatesExtensions.IconSuffix(psi.Status)), UriKind.Relative);
          
        } // end if FileExists
      }
      catch (Exception e)
      {
        Trace.WriteLine(string.Format("*** PW: Exception in PrinterStatusService.UpdatePrinterStatusFromFile for printer {0}.  {1}", 
          psi.Printer.Name, e.ToString()));
      }
      finally
      {
        // The status file is deleted on every path, including failures, unless its name contains
        // "DBGStatus"; that is why any dump copy must already have been made.
        if (xmlFilename.Length > 0 && System.IO.File.Exists(xmlFilename) && xmlFilename.IndexOf("DBGStatus", 0) < 0)
        {
          System.IO.File.Delete(xmlFilename);
        }
      }

      // The elapsed time covers parsing and the delete, and is traced with the printer name.
      sw2.Stop();
      trace.TraceEvent(TraceEventType.Information, 4, string.Format("PW: <- UpdatePrinterStatusFromFile for printer {0}, took {1} ms", psi.Printer.Name, sw2.ElapsedMilliseconds));
    }

    /// <summary>
    /// Compares the printer's current tips and materials with the first queued job and raises the
    /// matching Change flags. It needs PendingStart and a non-empty queue; otherwise it traces an
    /// error and sets nothing.
    /// </summary>
    private void CheckForPendingStartWarnings(PrinterStatusItem psi)
    {
      if (psi.Status != Telnedex.PrinterStates.PendingStart ||
        ((psi.Queue == null) || (psi.Queue.Count == 0)))
      {
        // Data is jacked. The printer is ready but there
        // is no job queued? The printer hid the last part off the queue
        // it may have completed instantly, or
        // something else is going on...  Either way, it's not good
        // data for checking for pending start warnings.
        Trace.WriteLine(string.Format("*** ERROR in PrinterStatusService.CheckForPendingStartWarnings, unexpected data.  Printer {0}", psi.Printer.Name));
        return;
      }

      ServiceTypes.PrinterStatus.JobItem nextJob = psi.Queue[0];

      // Model tips compare as exact strings; support tips go through
      // MachineSupportTipMatchesJobSupportTip.
      if (nextJob.ModelTip != psi.ModelTip)
      {
        psi.ChangeModelTipWarning = true;
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* (PrinterStatusService.CheckForPendingStartWarnings) modelTip {0} != next job modelTip {1}",
          psi.ModelTip, nextJob.ModelTip));
      }

      if (!ServiceTypes.ServiceLayerExtensions.MachineSupportTipMatchesJobSupportTip(psi.SupportTip, nextJob.SupportTip))
      {
        psi.ChangeSupportTipWarning = true;
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* (PrinterStatusService.CheckForPendingStartWarnings) supportTip {0} != next job supportTip {1}",
          psi.SupportTip, nextJob.SupportTip));
      }

      // A job with no material named skips the material check for that kind.
      if (!string.IsNullOrEmpty(nextJob.ModelMaterial) &&
        !ServiceTypes.ServiceLayerExtensions.MachineModelMaterialMatchesJobModelMaterial(psi.ModelMaterialType, nextJob.ModelMaterial))
      {
        psi.ChangeModelMaterialWarning = true;
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* (PrinterStatusService.CheckForPendingStartWarnings) modelMaterialType {0} != next job modelMaterialType {1}",
          psi.ModelMaterialType, nextJob.ModelMaterial));
      }

      if (!string.IsNullOrEmpty(nextJob.SupportMaterial) &&
        !ServiceTypes.ServiceLayerExtensions.MachineSupportMaterialMatchesJobSupportMaterial(psi.SupportMaterialType, nextJob.SupportMaterial))
      {
        psi.ChangeSupportMaterialWarning = true;
        trace.TraceEvent(TraceEventType.Information, 4, string.Format("* (PrinterStatusService.CheckForPendingStartWarnings) supportMaterialType {0} != next job supportMaterialType {1}",
          psi.SupportMaterialType, nextJob.SupportMaterial));
      }

      // A material change implies a tip change, so the tip flag is forced on even when the tip
      // names matched.
      if (psi.ChangeModelMaterialWarning)
      {
        psi.ChangeModelTipWarning = true;
      }

      if (psi.ChangeSupportMaterialWarning)
      {
        psi.ChangeSupportTipWarning = true;
      }
    }

    /// <summary>
    /// A three-character support tip on F900, F9002, F360MC or F360MC2 gets a code for the support
    /// material appended. "sr-90" in any case gives tip + "SR90". Unlisted materials, other printer
    /// types and tips of other lengths come back unchanged.
    /// </summary>
    private string FixSupportTipName(string supportTip, string supportMaterial, Telnedex.PrinterTypes printerType)
    {
      string newSupportTip = supportTip;

      if (supportTip.Length == 3)  // "000" are too may
      {
        if (printerType == Telnedex.PrinterTypes.F900 ||
          printerType == Telnedex.PrinterTypes.F9002 ||
          printerType == Telnedex.PrinterTypes.F360MC ||
          printerType == Telnedex.PrinterTypes.F360MC2)
        {
          // Materials are matched after lowercasing, so "SR-90" and "sr-90" both give the SR90
          // suffix.
          switch (supportMaterial.ToLower())
          {
            case "sr20":
              newSupportTip += "SR20";
              break;
            case "sr30":
              newSupportTip += "SR30";
              break;
            case "sr-90":
              newSupportTip += "SR90";
              break;
            case "sr-100":
              newSupportTip += "SR100";
              break;
            case "sr-110":
              newSupportTip += "SR110";
              break;
          }
        }
      }

      trace.TraceEvent(TraceEventType.Information, 4,
        string.Format("* FixSupportTipName.  In={0}, Out={1}, supportMaterial={2}", supportTip, newSupportTip, supportMaterial));

      return newSupportTip;
    }
  }
}

/*
 * Records a print operation's processing history in two background steps. StartProcHist builds a
 * history record from the print options, printer, parts and packs, and keeps it in a static field.
 * FinishProcHist later fills in the outcome and per-pack results, saves the record as XML, and
 * returns an event the caller can wait on. A static mutex keeps the two steps from running at
 * once, and the debug flag passed to the start call is reused when saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;

using Telnedex.Jobs;
using Telnedex.ProcessingHistory;
using GartaDex;


namespace Telnedex.Jobs.ProcessingHistory {
	public static class JobProcHistory {
		/// <summary>
		/// Overwritten by each StartProcHist call and read only when the finish step saves, so the
		/// flag from the latest start applies.
		/// </summary>
		private static bool doDebug = true;
		/// <summary>
		/// Shared by both worker methods so that a start and a finish never touch phPrintOperation
		/// at the same time.
		/// </summary>
		private static System.Threading.Mutex mut = new System.Threading.Mutex();
		/// <summary>
		/// Set by the start worker and read by the finish worker; it stays null until a start
		/// worker has run.
		/// </summary>
		private static ProcHistPrintOperation phPrintOperation = null;

		public static void StartProcHist(PrintOptions printOptions, Printer printer, List<ProcHistPart> phParts, List<ProcHistPack> phPacks, bool doDebug) {
			JobProcHistory.doDebug = doDebug;
			// Returns at once; the record is built on a pool thread, so it may not exist yet when
			// this method returns.
			var bw = new BackgroundWorker();
			bw.DoWork += bwStartProcHist_DoWork;
			bw.RunWorkerAsync(new StartProcHistWork(printOptions, printer, phParts, phPacks));
		}

		public static AutoResetEvent FinishProcHist(JobProcessingStates finalState, List<JobProgressInfo> jobProgressList, int numJobs, OperationProgressInfo operationProgress, string errorString) {
			var bw = new BackgroundWorker();
			bw.DoWork += bwFinishProcHist_DoWork;
			// Set by the worker once it finishes, even if saving fails, so a caller can block on
			// it with WaitOne.
			AutoResetEvent doneEvent = new AutoResetEvent(false);
			bw.RunWorkerAsync(new FinishProcHistWork(finalState, jobProgressList, numJobs, operationProgress, errorString, doneEvent));
			return doneEvent;
		}

		private static void PopulatePrinter(ProcHistPrinter histPrinter, Printer printer) {
			histPrinter.Name = printer.Name;
			histPrinter.Location = printer.Location;
			// The IP address is stored as its string form.
			histPrinter.IPAddress = printer.IPAddress.ToString();
			histPrinter.UDN = printer.UDN;
			histPrinter.SerialNumber = printer.SerialNumber;
			histPrinter.Gender = printer.Gender.Model;
			histPrinter.BEnvDepth = printer.Gender.Envelope.Depth;
			histPrinter.BEnvHeight = printer.Gender.Envelope.Height;
			histPrinter.BEnvWidth = printer.Gender.Envelope.Width;
		}

		private static void bwStartProcHist_DoWork(object sender, DoWorkEventArgs e) {
			try {
				// WaitOne and ReleaseMutex run on the same worker thread, as a Mutex requires of
				// its owner.
				mut.WaitOne();
				StartProcHistWork workInfo = (StartProcHistWork)e.Argument;
				ProcHistPrintOperation newHist = ProcHistoryFactory.CreateOperation(workInfo.PrintOptions.SupportType.ToString(), workInfo.PrintOptions.PartInterior.ToString(), workInfo.PrintOptions.SliceHeight, workInfo.Printer.Gender.Envelope.GutterX, workInfo.Printer.Gender.Envelope.GutterY);
				PopulatePrinter(newHist.Printer, workInfo.Printer);
				newHist.Parts = workInfo.Parts;
				newHist.Packs = workInfo.Packs;
				// Assigned only after the record is fully populated, and it replaces any earlier
				// record.
				phPrintOperation = newHist;
			} finally {
				mut.ReleaseMutex();
			}
		}

		private static void bwFinishProcHist_DoWork(object sender, DoWorkEventArgs e) {
			try {
				mut.WaitOne();
				FinishProcHistWork workInfo = (FinishProcHistWork)e.Argument;
				// This inner try makes sure DoneEvent is set even if updating or saving throws, so
				// waiters are not left blocked; the outer finally then releases the mutex.
				try {
					JobProcessingStates finalState = workInfo.FinalState;
					List<JobProgressInfo> jobProgressList = workInfo.JobProgressList;
					int numJobs = workInfo.NumJobs;
					OperationProgressInfo operationProgress = workInfo.OperationProgress;

					phPrintOperation.LastOperation = operationProgress.Operation.ToString();
					phPrintOperation.LastOperationProgress = operationProgress.Message;
					phPrintOperation.OperationResult = finalState.ToString();
					phPrintOperation.ErrorString = workInfo.ErrorString;
					// Packs and jobProgressList are matched by index, so both need at least
					// numJobs entries in the same order.
					for (int i = 0; i < numJobs; i++) {
						ProcHistPack currentProcHistPack = phPrintOperation.Packs[i];
						currentProcHistPack.Processed = jobProgressList[i].Processed;
						if (currentProcHistPack.Processed) { //if not processed, doesn't have estimated build time/vol's
							currentProcHistPack.EstBuildTime = jobProgressList[i].EstimatedBuildTime.ToString("c");
							currentProcHistPack.EstModelMatlVolume = jobProgressList[i].EstimatedModelMaterialVolume;
							currentProcHistPack.EstSupportMatlVolume = jobProgressList[i].EstimatedSupportMaterialVolume;
						}
						// Sent is copied whether or not the pack was processed.
						currentProcHistPack.Sent = jobProgressList[i].Sent;
					}

					TelnedexApplication application = TelnedexApplication.FromProduct(TelnedexProducts.Genesis);
					Version version = Assembly.GetEntryAssembly().GetName().Version;
					string genesisVersionFolder = Path.Combine(application.PathToAppDataParent, string.Format("{0}.{1}", version.Major, version.Minor));

					// The XML goes to a history subfolder of that version folder, for example
					// <parent>/3.2/history.
					phPrintOperation.SaveToXML(Path.Combine(genesisVersionFolder, "history"), genesisVersionFolder, doDebug);
				} finally {
					workInfo.DoneEvent.Set();
				}
			} finally {
				mut.ReleaseMutex();
			}
		}
	}

	/// <summary>
	/// Carries the start arguments to the worker through the single argument of RunWorkerAsync.
	/// </summary>
	internal class StartProcHistWork {
		public PrintOptions PrintOptions { get; set; }
		public Printer Printer { get; set; }
		public List<ProcHistPart> Parts { get; set; }
		public List<ProcHistPack> Packs { get; set; }

		public StartProcHistWork(PrintOptions printOptions, Printer printer, List<ProcHistPart> phParts, List<ProcHistPack> phPacks) {
			this.PrintOptions = printOptions;
			this.Printer = printer;
			this.Parts = phParts;
			this.Packs = phPacks;
		}
	}

	/// <summary>
	/// Carries the finish arguments to the worker, including the event the worker sets when it is
	/// done.
	/// </summary>
	internal class FinishProcHistWork {
		public JobProcessingStates FinalState { get; set; }
		public List<JobProgressInfo> JobProgressList { get; set; }
		public int NumJobs { get; set; }
		public OperationProgressInfo OperationProgress { get; set; }
		public string ErrorString { get; set; }
		public AutoResetEvent DoneEvent { get; set; }

		public FinishProcHistWork(JobProcessingStates finalState, List<JobProgressInfo> jobProgressList, int numJobs, OperationProgressInfo operationProgress, string errorString, AutoResetEvent doneEvent) {
			this.FinalState = finalState;
			this.JobProgressList = jobProgressList;
			this.NumJobs = numJobs;
			this.OperationProgress = operationProgress;
			this.ErrorString = errorString;
			this.DoneEvent = doneEvent;
		}
	}
}

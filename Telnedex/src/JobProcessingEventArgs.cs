/*
 * Event argument types that carry job-processing progress, errors, aborts, start and completion to
 * handlers. Each type holds readonly fields that are set once in its constructor. The error,
 * aborted and completed arguments also carry an AutoResetEvent supplied by whoever raises the
 * event, and the arguments only pass it along.
 */
using System;
using System.Collections.Generic;

namespace Telnedex
{
   public class JobProcessingEventArgs : EventArgs
   {
      public readonly JobProgressInfo JobProgress;

      public JobProcessingEventArgs(JobProgressInfo jobProgress)
      {
         this.JobProgress = jobProgress;
      }
   }

   public class OperationProgressEventArgs : EventArgs
   {
      public readonly OperationProgressInfo OperationProgress;

      public OperationProgressEventArgs(OperationProgressInfo operationProgress)
      {
         this.OperationProgress = operationProgress;
      }
   }

   public class ProcessingErrorEventArgs : EventArgs
   {
      public readonly JobOperations Operation;
      public readonly Exception Error;
      public readonly bool Recoverable;
      /// <summary>
      /// The readonly field fixes which event object is referenced, not its signaled state, and the
      /// handlers and the raiser share that same instance.
      /// </summary>
      public readonly System.Threading.AutoResetEvent DoneEvent;

      public ProcessingErrorEventArgs(JobOperations operation, Exception error, 
         bool recoverable, System.Threading.AutoResetEvent doneEvent)
      {
         this.Operation = operation;
         this.Error = error;
         this.Recoverable = recoverable;
         this.DoneEvent = doneEvent;
      }
   }

   public class ProcessingAbortedEventArgs : EventArgs
   {
      public readonly System.Threading.AutoResetEvent DoneEvent;

      public ProcessingAbortedEventArgs(System.Threading.AutoResetEvent doneEvent)
      {
         this.DoneEvent = doneEvent;
      }
   }

   public class ProcessingStartedEventArgs : EventArgs
   {
      /// <summary>
      /// The list reference is stored as given, so later changes to that list are visible through
      /// these arguments.
      /// </summary>
      public readonly List<JobProgressInfo> JobList;
      public readonly Printer Printer;

      public ProcessingStartedEventArgs(List<JobProgressInfo> jobList, Printer printer)
      {
         this.JobList = jobList;
         this.Printer = printer;
      }
   }

   public class ProcessingCompletedEventArgs : EventArgs
   {
      public readonly System.Threading.AutoResetEvent DoneEvent;

      public ProcessingCompletedEventArgs(System.Threading.AutoResetEvent doneEvent)
      {
         this.DoneEvent = doneEvent;
      }
   }
}

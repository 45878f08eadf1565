using System;

namespace Telnedex
{
   /// <summary>
   /// Where a job stands in a processing run
   /// </summary>
   public enum JobProcessingStates
   {
      NotYetProcessed, Completed, Cancelled, Error
   }

   /// <summary>
   /// State and results of one job of a processing run, handed to the client with the job events
   /// </summary>
   public class JobProgressInfo
   {
      public string JobName { get; set; }
      public string JobNameBase { get; set; }
      public int JobNumber { get; set; }
      public int NumJobs { get; set; }
      public string STLFilename { get; set; }
      public string CMBFilename { get; set; }
      public TimeSpan EstimatedBuildTime { get; set; }
      public double EstimatedModelMaterialVolume { get; set; }
      public double EstimatedSupportMaterialVolume { get; set; }
      public Exception Error { get; set; }
      public JobOperations ErrorDuringOperation { get; set; }
      public JobProcessingStates ProcessingState { get; set; }
      public bool Processed { get; set; }
      public bool Sent { get; set; }
   }

   /// <summary>
   /// State of the operation being performed on the current job, and the completion
   /// percentages of that operation, of the job and of the whole run
   /// </summary>
   public class OperationProgressInfo
   {
      public JobOperations Operation { get; set; }
      public string OperationLabel { get; set; }
      public string Message { get; set; }
      public double OperationPctCompl { get; set; }
      public double JobPctCompl { get; set; }
      public double TotalPctCompl { get; set; }
   }

   public delegate void ProcessingStartedEventHandler(object sender, ProcessingStartedEventArgs e);
   public delegate void ProcessingCompletedEventHandler(object sender, ProcessingCompletedEventArgs e);
   public delegate void ProcessingAbortedEventHandler(object sender, ProcessingAbortedEventArgs e);
   public delegate void ProcessingErrorEventHandler(object sender, ProcessingErrorEventArgs e);
   public delegate void JobProcessingEventHandler(object sender, JobProcessingEventArgs e);
   public delegate void OperationProgressEventHandler(object sender, OperationProgressEventArgs e);
}

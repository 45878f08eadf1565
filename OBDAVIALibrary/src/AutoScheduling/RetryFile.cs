/*
 * Persists and reloads a job's retry entry: one constructor reads a file's whole text into a
 * RetryEntry, and the other writes an entry's OutputEntry to a file named after the job and
 * creates a matching per-order folder. Both constructors publish errors instead of throwing, and
 * ContainedRetryEntry stays null when the read, the parse or the write fails.
 */
using System;
using System.IO;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.Library.AutoScheduling
{
    public class RetryFile
    {
       public RetryEntry ContainedRetryEntry { get; set; }

       public RetryFile(string fullPathName)
       {
           try
           {
               StreamReader sr = new StreamReader(fullPathName);
               string content = sr.ReadToEnd();
               sr.Close();
               ContainedRetryEntry = new RetryEntry(content);
           }
           catch (Exception e)
           {
               ExceptionManager.Publish(e);
           }
       }

       private void CreateRetryFolderForOrder(RetryEntry retryEntry)
       {
           try
           {
               string path = string.Format("{0}\\{1}\\{2}",
                                           AutoSchedulingAppSettings.Instance.AutomationRetriesFolder,
                                           retryEntry.OrderFolder,
                                           retryEntry.JobName);
               
               if (!Directory.Exists(path))
               {
                   Directory.CreateDirectory(path);
               }
           }
           catch(Exception e)
           {
               ExceptionManager.Publish(e);
           }
       }

       public RetryFile(RetryEntry retryEntry)
       {
           try
           {
               // File.WriteAllText replaces an existing retry file for the same job name; if this
               // write throws, the folder is not created and the entry is not stored.
               File.WriteAllText(string.Format("{0}\\{1}.retry", AutoSchedulingAppSettings.Instance.AutomationRetriesFolder, retryEntry.JobName), retryEntry.OutputEntry);
               // Folder errors are caught inside CreateRetryFolderForOrder, so the entry is still
               // stored once the file has been written.
               CreateRetryFolderForOrder(retryEntry);
               ContainedRetryEntry = retryEntry;
           }
           catch (Exception e)
           {
               ExceptionManager.Publish(e);
           }
       }
    }
}

/*
 * Loads one order folder into a list of automatable items: the constructor waits until the folder
 * stops changing, then reads each XML item file in name order and keeps an item only when its file
 * reports Automatable. Failures are published to ExceptionManager rather than thrown, so a caller
 * always gets an object whose list may be partial or empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBDAVIA.Utilities.ErrorHandling;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library.AutoScheduling
{
    public class RedEyeOrder
    {
          private List<RedEyeOrderItem> automatableItems = new List<RedEyeOrderItem>();

          public List<RedEyeOrderItem> AutomatableItems
          {
              get { return automatableItems; }
          }

          /// <summary>
          /// Polls once per second and stops at the first poll where LastWriteTime equals the
          /// previous reading, or after as many polls as the AutomationMaxTimeForFolderCopy
          /// setting; with a setting of 300 and a folder still changing, it returns after about 300
          /// seconds. It always sleeps at least once.
          /// </summary>
          private void WaitOnDirectory(DirectoryInfo di)
          {
              bool keepWaiting = true;
              int timer = 0;
              DateTime lastWritten = di.LastWriteTime;
              int maxTimerMinues = AutoSchedulingAppSettings.Instance.AutomationMaxTimeForFolderCopy;

              while (keepWaiting)
              {
                  System.Threading.Thread.Sleep(1000);
                  timer = timer + 1; // increment timer by one second

                  // Refresh is needed because DirectoryInfo caches its attributes; without it
                  // LastWriteTime would never change and the wait would end after one second.
                  di.Refresh();

                  if (lastWritten.Equals(di.LastWriteTime) || timer >= maxTimerMinues)
                  {
                      keepWaiting = false; // folder write time has not changed allow processing to move forward
                  }
                  else
                  {
                      lastWritten = di.LastWriteTime; // log new last write time and continue waiting
                  }
              }
          } 

          public RedEyeOrder(string folderPath)
          {

              try
              {
                  if (Directory.Exists(folderPath))
                  {
                      DirectoryInfo di = new DirectoryInfo(folderPath);

                      WaitOnDirectory(di);

                      // we sort on the file name as this is likely the order they were passed to us in from Red Eye.
                      foreach (FileSystemInfo file in di.GetFileSystemInfos("*.xml").OrderBy(f => f.Name))
                      {
                          // This construction sits outside the inner try, so a missing or
                          // unparsable item file ends the whole loop through the outer catch, and
                          // items already added stay in the list.
                          RedEyeOrderItemXMLFile queuedOrderItemFile = new RedEyeOrderItemXMLFile(file.FullName);
                          if (queuedOrderItemFile.Automatable)
                          {
                              try
                              {
                                  automatableItems.Add(new RedEyeOrderItem(queuedOrderItemFile));
                              }
                              catch (Exception exc)
                              {
                                  ExceptionManager.Publish(exc);
                                  // swallow, log it
                              }
                          }
                      }
                  }
                  else
                  {
                      throw new Exception(String.Format("Attempted lookup for RedEye order folder [{0}] failed; folder not found", folderPath));
                  }
              }
              catch (Exception exc)
              {
                  ExceptionManager.Publish(exc);
              }
          }      
    }
}

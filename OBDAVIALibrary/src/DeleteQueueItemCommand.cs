/*
 * Deletes one job from a remote queue through a native client call and logs the outcome at debug
 * level; a nonzero return is logged as a failure but does not throw.
 */
using System;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Interop;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Utilities;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class DeleteQueueItemCommand : CommandBase<DeleteQueueItemCommand>
  {
    string ipAddress;
    int jobID;
    string jobOwner;
    int modCount;

    public DeleteQueueItemCommand(string ipAddress, string jobowner, string jobID, int modCount)
    {
      this.ipAddress = ipAddress;
      // Parsed at construction, so a non-numeric job ID throws here, before the command ever runs.
      this.jobID = int.Parse(jobID);
      this.jobOwner = jobowner;
      this.modCount = modCount;
    }

    protected override void DataPortal_Execute()
    {
      int result = 0;
      result = SpdqDll.ClientQueueDeleteItem(this.ipAddress, this.jobOwner, this.jobID, this.modCount);
      string msg = "DeleteQueueItem" + ((result == 0) ? " success: " : " fail: ") + this.ipAddress + ", " + this.jobID;
      Log.Write(Utilities.Logging.LogLevel.DEBUG, msg);
    }
  }
}

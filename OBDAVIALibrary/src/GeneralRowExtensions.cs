using System;
using ModelServer.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// elapsedBuildTime of a status's General row ("H:MM", how long the current job has been
    /// building), which StatusCollector reads. ModelServer's General table has no such column,
    /// so the value comes from the ExtractedStatus table's jobElapsedTime, the same time worked
    /// out from the status file; a General column of that name, when there is one, wins.
    /// </summary>
    internal static class GeneralRowExtensions
    {
        extension(ModelerStatus.GeneralRow row)
        {
            internal string elapsedBuildTime
            {
                get
                {
                    if (row.Table.Columns.Contains("elapsedBuildTime") && !row.IsNull("elapsedBuildTime"))
                        return Convert.ToString(row["elapsedBuildTime"]);
                    ModelerStatus status = row.Table.DataSet as ModelerStatus;
                    if (status == null || status.ExtractedStatus.Count == 0)
                        return string.Empty;
                    return status.ExtractedStatus[0].jobElapsedTime;
                }
            }
        }
    }
}

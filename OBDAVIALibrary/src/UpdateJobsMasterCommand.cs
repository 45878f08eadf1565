/*
 * Carries a changed job's ID through the CSLA data portal; executing it makes JobMgr.Instance
 * reload that job into its cached current job master list.
 */
using OBDAVIA.Utilities.Logging;
using Csla;
using System;

namespace OBDAVIA.Library
{
    [Serializable]
    class UpdateJobsMasterCommand : CommandBase<UpdateJobsMasterCommand>
    {
        private int jobID;

        private UpdateJobsMasterCommand()
        {
            Log.Write("UpdateJobsMasterCommand default PRIVATE constructor; should not be called");
            jobID = 0;
        }

        public UpdateJobsMasterCommand(int modifiedJobID)
        {
            jobID = modifiedJobID;
        }

        protected override void DataPortal_Execute()
        {
            // Zero is what the private constructor sets; such a command logs and returns without
            // refreshing.
            if (jobID == 0)
            {
                Log.Write("UpdateJobsMasterCommand DataPortal_Execute with jobID == 0; should not happen; immediately exiting");
                return;
            }
            
            // update the cached data
            JobMgr.Instance.RefreshJob(jobID);
        }
    }
}

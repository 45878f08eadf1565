/*
 * Carries a modeler's name, a SafeModelerStatus and a ModelerHistoryList to handlers of modeler
 * status events. The constructor stores the three references, and read-only properties return them
 * unchanged, so the args cannot be altered after creation.
 */
using System;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Arguments passed to a ModelerStatusEventHandler. Includes additional
    /// properties to access the ModelerStatus object in an 
    /// easily-consumable form.
    /// </summary>
    public class ModelerStatusEventArgs : EventArgs
    {
        private string modelerName;
        private SafeModelerStatus modelerStatus;
        private ModelerHistoryList modelerHistory;

        /// <summary>
        /// The arguments are stored as given with no null checks, so a handler may see null for any
        /// of the three.
        /// </summary>
        public ModelerStatusEventArgs(string modelerName, 
                                      SafeModelerStatus modelerStatus,
                                      ModelerHistoryList modelerHistory)
        {
            this.modelerName = modelerName;
            this.modelerStatus = modelerStatus;
            this.modelerHistory = modelerHistory;
        }

        public string ModelerName
        {
            get
            {
                return modelerName;
            }
        }

        public SafeModelerStatus ModelerStatus
        {
            get
            {
                return modelerStatus;
            }
        }

        public ModelerHistoryList ModelerHistory
        {
            get
            {
                return modelerHistory;
            }
        }
    }
}

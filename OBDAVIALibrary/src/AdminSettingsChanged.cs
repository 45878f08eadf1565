/*
 * Data portal command that tells whether the stored admin settings timestamp still equals a given
 * one. The caller passes the timestamp it holds, DataPortal_Execute reads the current one through
 * AdminDB, and Changed reports whether the two differ.
 */
using System;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
    [Serializable]
    internal class AdminSettingsChanged : CommandBase<AdminSettingsChanged>
    {
        private bool changed;
        private byte[] adminSettingsLastModified = new byte[8];

        public AdminSettingsChanged(byte[] adminSettingsLastModified)
        {
            // Replaces the default eight-byte array with the caller's array.
            this.adminSettingsLastModified = adminSettingsLastModified;
        }

        public bool Changed
        {
            get { return changed; }
        }

        protected override void DataPortal_Execute()
        {
            byte[] currentTimestamp = AdminDB.GetAdminTimestamp();
            // Comparing the Base64 forms compares the arrays byte by byte; arrays of different
            // length also count as changed.
            changed = Convert.ToBase64String(currentTimestamp) != Convert.ToBase64String(adminSettingsLastModified);
        }
    }
}

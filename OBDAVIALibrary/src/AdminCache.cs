/*
 * Keeps one process-wide copy of the admin settings and drops it whenever the database copy
 * changes, so the next read fetches it again. The static constructor picks how changes are
 * detected. If query notifications can be used, it starts a SqlDependency listener so that fetched
 * settings carry a notification. Otherwise, when a database is in use, a five-second timer asks
 * the database whether the stored timestamp still matches the cached one. Both routes clear the
 * cached field and raise AdminSettingsChangedEvent, and the AdminSettings property reloads lazily
 * on its next read.
 */
using System;
using System.Data.SqlClient;
using System.Security.Permissions;
using System.Timers;
using Csla;

namespace OBDAVIA.Library
{
    public class AdminCache
    {
        private static AdminSettings adminSettings;
        private static System.Timers.Timer settingsRefreshTimer;

        static AdminCache()
        {
            // SqlDependency.Start must run before any fetch asks for notifications, which is why
            // it sits in the static constructor. With no database, neither branch runs and the
            // cache is never dropped by this class.
            if (RequestNotifications && Data.Database.UseDB)
                SqlDependency.Start(Data.Database.ConnectionString);
            else if (Data.Database.UseDB)
            {
                settingsRefreshTimer = new Timer();
                settingsRefreshTimer.Interval = 5000;
                settingsRefreshTimer.AutoReset = true;
                settingsRefreshTimer.Elapsed += new ElapsedEventHandler(settingsRefreshTimer_Elapsed);
                settingsRefreshTimer.Start();
            }
            // Notifications raised by AdminSettings (fired from its SqlDependency handler) are
            // passed on through the same path the timer uses.
            AdminSettings.AdminSettingsChangedEvent += new EventHandler(AdminSettings_AdminSettingsChangedEvent);
        }

        public static AdminSettings AdminSettings
        {
            get
            {
                // Lazy load: the first read, or the first read after a change cleared the field,
                // fetches from the data portal.
                if (adminSettings == null)
                    adminSettings = AdminSettings.GetAdminSettings(AdminCache.RequestNotifications);
                return adminSettings;
            }
        }

        public static AdminSettings GetCurrentAdminSettings()
        {
            // Always fetches again and replaces the cache, unlike the property, which reuses a
            // loaded copy.
            adminSettings = AdminSettings.GetAdminSettings(AdminCache.RequestNotifications);
            return adminSettings;
        }

        private static void AdminSettings_AdminSettingsChangedEvent(object sender, EventArgs e)
        {
            adminSettings = null;
            if (AdminSettingsChangedEvent != null)
                AdminSettingsChangedEvent(null, EventArgs.Empty);
        }

        private static void settingsRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With nothing cached there is no timestamp to compare, so the check waits until the
            // settings have been loaded once.
            if (adminSettings == null)
                return;
            // Runs the AdminSettingsChanged command with the cached timestamp; it reports true
            // when the stored value differs, for example after another client saves.
            if (DataPortal.Execute<AdminSettingsChanged>(new AdminSettingsChanged(adminSettings.AdminSettingsLastModified)).Changed)
            {
                adminSettings = null;
                if (AdminSettingsChangedEvent != null)
                    AdminSettingsChangedEvent(null, EventArgs.Empty);
            }
        }

        private static bool RequestNotifications
        {
            get
            {
                // Notifications are only asked for when the data portal runs in this process;
                // through a remote proxy this always returns false.
                if (ApplicationContext.DataPortalProxy != "Local")
                    return false;
                try
                {
                    // Demanding unrestricted SqlClientPermission checks that this code may use
                    // SqlDependency; any exception from the demand makes this return false.
                    SqlClientPermission perm = new SqlClientPermission(PermissionState.Unrestricted);
                    perm.Demand();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Raised with a null sender after the cache has been cleared, so handlers that read
        /// AdminSettings get fresh data.
        /// </summary>
        public static event EventHandler AdminSettingsChangedEvent;
    }
}

/*
 * Reads the automation settings from the application's appSettings into private fields of one
 * shared object, Instance, whose private constructor calls each Set method once and whose
 * read-only properties then return the stored values. Values are read only when the type is first
 * used and are not reloaded afterwards. Folder setup also touches the disk, creating the log,
 * scheduled, retry and failed subfolders under the monitored folder when they are missing. Some
 * missing string settings fall back to defaults while others stay null. The folder-copy time and
 * the retry values log an unparsable number and keep their earlier value.
 */
using System;
using System.Net.Sockets;
using System.IO;
using Microsoft.Win32;

using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;
using System.Configuration;

using OBDAVIA.Library.CommServer;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library.AutoScheduling {
	public class AutoSchedulingAppSettings {
		/// <summary>
		/// Each step reads its own keys, so the steps do not depend on one another. An exception
		/// not caught inside a step, such as one from Directory.CreateDirectory, escapes the static
		/// initializer of Instance and surfaces as a TypeInitializationException on first use.
		/// </summary>
		private AutoSchedulingAppSettings() {
			// Null when the AutomationServer key is absent, since the AppSettings indexer returns
			// null for a missing key; no default is supplied.
			automationServer = ConfigurationManager.AppSettings["AutomationServer"];
            SetAutomationFolderLocations();
            SetLogPrefixes();
            SetAutomationOrderPrefix();
            SetAutomationJobNamePrefix();
            SetAutomationCmbJobNameSuffix();
            SetAutomationMaxTimeForFolderCopy();
            SetAutomationRetries();
            
            SetDebugSettings();
        }

        public string AutomationServer {
            get { return automationServer; }
        }

        // Folder for file upload; logs folder; failed orders folder
        private void SetAutomationFolderLocations() {
            automationMonitorFolder = ConfigurationManager.AppSettings["AutomationFolderToMonitor"];
            SetAutomationSubfolders(automationMonitorFolder);
        }

        /// <summary>
        /// Each subfolder is resolved and created right away, so the folders exist on disk before
        /// any property is read.
        /// </summary>
        private void SetAutomationSubfolders(string parentFolder) {
            automationLogsFolder = SetSubfolder(parentFolder, @"\Logs", "AutomationLogSubfolder");
            successfulOrdersFolder = SetSubfolder(parentFolder, @"\Scheduled Orders", "AutomationSuccessfulSubfolder");
            retryFilesFolder = SetSubfolder(parentFolder, @"\Retries", "AutomationRetryFilesSubfolder");
            failedOrdersFolder = SetSubfolder(parentFolder, @"\Failed Orders", "AutomationFailedItemsSubfolder");
        }

        /// <summary>
        /// Joins parentFolder and the configured or default value by plain string concatenation, so
        /// a configured value needs its own leading backslash. For example, D:\Auto with the
        /// default \Logs gives D:\Auto\Logs, but a configured Logs gives D:\AutoLogs.
        /// CreateDirectory also creates any missing parent folders.
        /// </summary>
        private string SetSubfolder(string parentFolder, string defaultSubfolder, string appSettingsKey) {
            string folder;
            if (ConfigurationManager.AppSettings[appSettingsKey] != null) {
                folder = ConfigurationManager.AppSettings[appSettingsKey];
            } else {
                folder = defaultSubfolder;
            }
            // If the monitor folder key is absent, parentFolder is null and C# concatenation
            // treats it as empty, so the result is just the subfolder, such as \Logs, rooted on
            // the current drive.
            string fqFolderPath = parentFolder + folder;
            if (!Directory.Exists(fqFolderPath)) {
                Directory.CreateDirectory(fqFolderPath);
            }
            return fqFolderPath;
        }

        public string AutomationFolderLocation {
            get { return automationMonitorFolder; }
        }

        public string AutomationLogsFolder {
            get { return automationLogsFolder; }
        }

        public string AutomationRetriesFolder {
            get { return retryFilesFolder; }
        }

        public string AutomationSuccessfulOrdersFolder {
            get { return successfulOrdersFolder; }
        }

        public string AutomationFailedOrdersFolder {
            get { return failedOrdersFolder; }
        }

        // Prefixes for files placed into orders folder by automation server
        private void SetLogPrefixes() {
            // Both are null when their keys are absent; unlike the job name settings below, no
            // default or trimming is applied.
            automationLogFileprefix = ConfigurationManager.AppSettings["AutomationLogFilePrefix"];
            automationFailedLogPrefix = ConfigurationManager.AppSettings["AutomationFailedLogPrefix"];
        }

        public string AutomationLogFileprefix {
            get { return automationLogFileprefix; }
        }

        public string AutomationFailedLogPrefix {
            get { return automationFailedLogPrefix; }
        }

        public string AutomationOrderPrefix {
            get { return automationOrderPrefix; }
        }
        

        private void SetAutomationOrderPrefix() {
            string stmp = ConfigurationManager.AppSettings["AutomationOrderFolderPrefix"];
            // A missing or whitespace-only value falls back to rpm. Otherwise the value is trimmed
            // and lower-cased, so " RPM2 " becomes rpm2.
            if (stmp == null || stmp.Trim().Equals("")) {
                automationOrderPrefix = "rpm";
            }
            else {
                automationOrderPrefix = stmp.Trim().ToLower();
            }
        }

        public string AutomationJobNamePrefix {
            get { return automationJobNamePrefix; }
        }

        private void SetAutomationJobNamePrefix() {
            string stmp = ConfigurationManager.AppSettings["AutomationJobNamePrefix"];
            // A missing key becomes an empty string, so this property never returns null;
            // surrounding whitespace is removed.
            automationJobNamePrefix = (stmp ?? "").Trim();
        }

        public string AutomationCmbJobNameSuffix {
            get { return automationCmbJobNameSuffix; }
        }

        private void SetAutomationCmbJobNameSuffix() {
            string stmp = ConfigurationManager.AppSettings["AutomationCMBJobNameSuffix"];
            // Handled the same way as the job name prefix, but the key is spelled
            // AutomationCMBJobNameSuffix.
            automationCmbJobNameSuffix = (stmp ?? "").Trim();
        }

        // Controls for post-save copying of files
        public int AutomationMaxTimeForFolderCopy {
            get { return automationMaxTimeForFolderCopy; }
        }

        private void SetAutomationMaxTimeForFolderCopy() {
            // The default of 60 stays when the key is absent or int.Parse throws, for example on
            // "abc" or an out-of-range number. The error is logged and not rethrown. Zero or
            // negative values parse and are kept as they are.
            int maxTime = 60;
            if (ConfigurationManager.AppSettings["AutomationMaxTimeForFolderCopy"] != null) {
                try {
                    maxTime = int.Parse(ConfigurationManager.AppSettings["AutomationMaxTimeForFolderCopy"]);
                }
                catch (Exception ex) {
                    Log.Write(LogLevel.ERROR, string.Format("SetAutomationMaxTimeForFolderCopy EXCEPTION, message: [{0}]", ex.Message));
                }
            }
            automationMaxTimeForFolderCopy = maxTime;
        }

        // Retries
        public int AutomationMaxRetries {
            get { return maxRetries; }
        }

        public int AutomationRetryInterval {
            get { return automationMinutesBetweenRetries; }
        }

        private void SetAutomationRetries() {
            // Both retry values stay 0 when their keys are absent or unparsable, because int.Parse
            // throws before the field is assigned.
            if (ConfigurationManager.AppSettings["AutomationMaxRetries"] != null) {
                try {
                    maxRetries = int.Parse(ConfigurationManager.AppSettings["AutomationMaxRetries"]);
                }
                catch (Exception ex) {
                    Log.Write(LogLevel.ERROR, string.Format("SetAutomationRetries parsing AutomationMaxRetries EXCEPTION, message: [{0}]", ex.Message));
                }
            }

            if (ConfigurationManager.AppSettings["AutomationMinutesBetweenRetries"] != null) {
                try {
                    automationMinutesBetweenRetries = int.Parse(ConfigurationManager.AppSettings["AutomationMinutesBetweenRetries"]);
                }
                catch (Exception ex) {
                    Log.Write(LogLevel.ERROR, string.Format("SetAutomationRetries parsing AutomationMinutesBetweenRetries EXCEPTION, message: [{0}]", ex.Message));
                }
            }
        }

        // DEBUGGING
        public bool DebugForceErrors {
            get { return debugForceErrors; }
        }

        public int DebugForcedErrorPercentage {
            get { return debugForcedErrorsPercentage; }
        }

        private void SetDebugSettings() {
            try {
                // Only the exact, case-sensitive value on turns forced errors on; On or true leave
                // it false.
                if (ConfigurationManager.AppSettings["DebugForceAutomationErrors"] != null &&
                    ConfigurationManager.AppSettings["DebugForceAutomationErrors"] == "on") {
                    debugForceErrors = true;
                }
                if (ConfigurationManager.AppSettings["DebugForcedErrorsPercentageInt"] != null) {
                    // TryParse sets the field to 0 when parsing fails. A parsed value is clamped,
                    // so 150 becomes 100 and -5 becomes 0. With the key absent the field stays 0.
                    if (int.TryParse(ConfigurationManager.AppSettings["DebugForcedErrorsPercentageInt"], out debugForcedErrorsPercentage)) {
                        if (debugForcedErrorsPercentage < 0) {
                            debugForcedErrorsPercentage = 0;
                        }
                        else if (debugForcedErrorsPercentage > 100) {
                            debugForcedErrorsPercentage = 100;
                        }
                    }
                }
            }
            catch (Exception ex) {
                Log.Write(LogLevel.ERROR, string.Format("SetDebugSettings EXCEPTION, message: [{0}]", ex.Message));
            }
        }

       
       
        /// <summary>
        /// Created by the type's static initializer the first time the class is used, so every
        /// setting is read once per application domain.
        /// </summary>
        public static readonly AutoSchedulingAppSettings Instance = new AutoSchedulingAppSettings();

        // For server web service
        private string automationServer;   // URL 

        // File locations
        private string automationMonitorFolder;  // share or directory to watch and process json and 7z
        /// <summary>
        /// These hold full paths returned by SetSubfolder, not bare subfolder names.
        /// </summary>
        private string automationLogsFolder;     // subfolder of processing folder
        private string failedOrdersFolder;       // subfolder of processing folder
        private string retryFilesFolder;         // subfolder of processing folder
        private string successfulOrdersFolder;   // subfolder of processing folder

        private string automationCmbJobNameSuffix;
        private string automationJobNamePrefix;
        private string automationOrderPrefix;

        private string automationLogFileprefix;
        private string automationFailedLogPrefix;

        private int automationMaxTimeForFolderCopy; // upload timeout

        // Retries
        private int automationMinutesBetweenRetries;
        private int maxRetries;

        // DEBUG settings
        private bool debugForceErrors;
        private int debugForcedErrorsPercentage;
   }
}

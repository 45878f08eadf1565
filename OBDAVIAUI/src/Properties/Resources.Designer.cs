namespace OBDAVIA.UI.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OBDAVIA.UI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string SystemChangeMsg {
            get {
                return ResourceManager.GetString("SystemChangeMsg", resourceCulture);
            }
        }

        internal static string ConfirmSystemChange {
            get {
                return ResourceManager.GetString("ConfirmSystemChange", resourceCulture);
            }
        }

        internal static string ScheduleJob {
            get {
                return ResourceManager.GetString("ScheduleJob", resourceCulture);
            }
        }

        internal static string EditJob {
            get {
                return ResourceManager.GetString("EditJob", resourceCulture);
            }
        }

        internal static string CmbFileUnreadable {
            get {
                return ResourceManager.GetString("CmbFileUnreadable", resourceCulture);
            }
        }

        internal static string NoModelerSelected {
            get {
                return ResourceManager.GetString("NoModelerSelected", resourceCulture);
            }
        }

        internal static string NoJobName {
            get {
                return ResourceManager.GetString("NoJobName", resourceCulture);
            }
        }

        internal static string NoCmbFile {
            get {
                return ResourceManager.GetString("NoCmbFile", resourceCulture);
            }
        }

        internal static string NoDuration {
            get {
                return ResourceManager.GetString("NoDuration", resourceCulture);
            }
        }

        internal static string StartInPast {
            get {
                return ResourceManager.GetString("StartInPast", resourceCulture);
            }
        }

        internal static string JobOverlaps {
            get {
                return ResourceManager.GetString("JobOverlaps", resourceCulture);
            }
        }

        internal static string JobSystemMismatch {
            get {
                return ResourceManager.GetString("JobSystemMismatch", resourceCulture);
            }
        }

        internal static string ScheduleJobFailed {
            get {
                return ResourceManager.GetString("ScheduleJobFailed", resourceCulture);
            }
        }

        internal static string JobFileInfo {
            get {
                return ResourceManager.GetString("JobFileInfo", resourceCulture);
            }
        }

        internal static string CmbFileFilter {
            get {
                return ResourceManager.GetString("CmbFileFilter", resourceCulture);
            }
        }

        internal static string EnterUsername {
            get {
                return ResourceManager.GetString("EnterUsername", resourceCulture);
            }
        }

        internal static string LoginFailed {
            get {
                return ResourceManager.GetString("LoginFailed", resourceCulture);
            }
        }

        internal static string LoginError {
            get {
                return ResourceManager.GetString("LoginError", resourceCulture);
            }
        }

        internal static string AdminLoadFailed {
            get {
                return ResourceManager.GetString("AdminLoadFailed", resourceCulture);
            }
        }

        internal static string UserExists {
            get {
                return ResourceManager.GetString("UserExists", resourceCulture);
            }
        }

        internal static string UserNeedsNameAndPassword {
            get {
                return ResourceManager.GetString("UserNeedsNameAndPassword", resourceCulture);
            }
        }

        internal static string InGroup {
            get {
                return ResourceManager.GetString("InGroup", resourceCulture);
            }
        }
    }
}

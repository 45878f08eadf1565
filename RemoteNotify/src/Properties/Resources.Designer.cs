namespace RemoteNotify.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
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
                    resourceMan = new global::System.Resources.ResourceManager("RemoteNotify.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
        
        internal static string EMailFirstDisconnect {
            get { return ResourceManager.GetString("EMailFirstDisconnect", resourceCulture); }
        }
        
        internal static string EMailSubjectNotResponding {
            get { return ResourceManager.GetString("EMailSubjectNotResponding", resourceCulture); }
        }
        
        internal static string EMailSubjectNotRespondingFdmcc {
            get { return ResourceManager.GetString("EMailSubjectNotRespondingFdmcc", resourceCulture); }
        }
        
        internal static string EMailSubjectResumed {
            get { return ResourceManager.GetString("EMailSubjectResumed", resourceCulture); }
        }
        
        internal static string EMailSubjectResumedFdmcc {
            get { return ResourceManager.GetString("EMailSubjectResumedFdmcc", resourceCulture); }
        }
        
        internal static string ErrConfigFileWrongVersion {
            get { return ResourceManager.GetString("ErrConfigFileWrongVersion", resourceCulture); }
        }
        
        internal static string ErrNotifyNotConfigured {
            get { return ResourceManager.GetString("ErrNotifyNotConfigured", resourceCulture); }
        }
        
        internal static string TimeHourMin {
            get { return ResourceManager.GetString("TimeHourMin", resourceCulture); }
        }
    }
}

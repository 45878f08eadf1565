namespace OBDAVIA.Controls.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class PackSettings : global::OBDAVIA.UI.FloatTabPageSettings {
        
        /// <summary>
        /// Shared, synchronized instance; the settings are stored per user.
        /// </summary>
        private static PackSettings defaultInstance = ((PackSettings)(global::System.Configuration.SettingsBase.Synchronized(new PackSettings())));
        
        /// <summary>Gets the current PackSettings object</summary>
        /// <remarks>
        /// This object can be used for configuring the following
        /// functionality
        ///     - Loading and saving application settings. 
        ///     - Binding controls on a form to their corresponding 
        ///       settings. 
        /// </remarks>
        public static PackSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>Should the job pack printing go directly to the printer</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool AutoPrint {
            get {
                return ((bool)(this["AutoPrint"]));
            }
            set {
                this["AutoPrint"] = value;
            }
        }
    }
}

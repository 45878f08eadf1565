namespace OBDAVIA.Controls.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class JobsTabSettings : global::OBDAVIA.UI.FloatTabPageSettings {
        
        /// <summary>
        /// The shared instance is wrapped by SettingsBase.Synchronized so property access from
        /// several threads is serialized.
        /// </summary>
        private static JobsTabSettings defaultInstance = ((JobsTabSettings)(global::System.Configuration.SettingsBase.Synchronized(new JobsTabSettings())));
        
        /// <summary>Gets the current JobsTabSettings object</summary>
        /// <remarks>
        /// This object can be used for configuring the following
        /// functionality
        ///     - Loading and saving application settings. 
        ///     - Binding controls on a form to their corresponding 
        ///       settings. 
        /// </remarks>
        public static JobsTabSettings Default {
            get {
                return defaultInstance;
            }
        }
    }
}

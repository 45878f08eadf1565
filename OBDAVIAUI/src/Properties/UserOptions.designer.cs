namespace OBDAVIA.UI.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    public sealed partial class UserOptions : OBDAVIA.Utilities.UserSettings {
        private commonnet.DisplayUnits displayUnits = new commonnet.DisplayUnits();
        
        private static UserOptions defaultInstance = ((UserOptions)(global::System.Configuration.SettingsBase.Synchronized(new UserOptions())));
        
        public static UserOptions Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("inches")]
        public string Units {
            get {
                return ((string)(this["Units"]));
            }
            set {
                this["Units"] = value;
                this.displayUnits.SetUnits(this, value);
            }
        }
        
        public commonnet.DisplayUnits DisplayUnits {
            get {
                return this.displayUnits;
            }
        }
    }
}

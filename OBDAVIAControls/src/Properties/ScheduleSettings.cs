/*
 * Holds the per-user schedule view preferences: the splitter position, the sort, group and filter
 * choices for the modeler list, the zoom level and the visible modeler columns. Each property
 * reads and writes a named entry through the settings base indexer and is user-scoped, and every
 * one is marked with UserSettingSaveOnChanged. Callers reach one shared instance through Default.
 */
namespace OBDAVIA.Controls.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed class ScheduleSettings : global::OBDAVIA.Utilities.UserSettings {
        
        /// <summary>
        /// SettingsBase.Synchronized marks this instance as synchronized and returns it, so the
        /// cast back succeeds and every use of Default shares one thread-safe object.
        /// </summary>
        private static ScheduleSettings defaultInstance = ((ScheduleSettings)(global::System.Configuration.SettingsBase.Synchronized(new ScheduleSettings())));
        
        /// <summary>Gets the current ScheduleSettings object</summary>
        /// <remarks>
        /// This object can be used for configuring the following
        /// functionality
        ///     - Loading and saving application settings. 
        ///     - Binding controls on a form to their corresponding 
        ///       settings. 
        /// </remarks>
        public static ScheduleSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>The panel splitter position</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int SplitterPosition {
            get {
                // The indexer key must match the property name exactly; the stored object is
                // unboxed to int, and 250 is used when nothing has been saved.
                return ((int)(this["SplitterPosition"]));
            }
            set {
                this["SplitterPosition"] = value;
            }
        }
        
        /// <summary>Sort modeler list.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name")]
        public string SortBy {
            get {
                // The default "Name" is the same value SortRowComparer treats as its default sort,
                // which compares by modeler name.
                return ((string)(this["SortBy"]));
            }
            set {
                this["SortBy"] = value;
            }
        }
        
        /// <summary>Group modelers.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name")]
        public string GroupBy {
            get {
                // Grouping also defaults to "Name", while FilterBy below defaults to "All".
                return ((string)(this["GroupBy"]));
            }
            set {
                this["GroupBy"] = value;
            }
        }
        
        /// <summary>Filter modelers.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("All")]
        public string FilterBy {
            get {
                return ((string)(this["FilterBy"]));
            }
            set {
                this["FilterBy"] = value;
            }
        }
        
        /// <summary>The schedule zoom level.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        [global::System.Configuration.DefaultSettingValueAttribute("HalfDay")]
        public global::OBDAVIA.Controls.ZoomUnit ZoomLevel {
            get {
                // The default text "HalfDay" is converted to ZoomUnit.HalfDay, the enum's first
                // member, with value 1.
                return ((global::OBDAVIA.Controls.ZoomUnit)(this["ZoomLevel"]));
            }
            set {
                this["ZoomLevel"] = value;
            }
        }
        
        /// <summary>Visible modeler columns.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::OBDAVIA.Utilities.UserSettingSaveOnChanged()]
        public global::System.Collections.Specialized.StringCollection ModelerColumns {
            // Unlike the other settings this one has no DefaultSettingValue, so the collection may
            // be null until one has been assigned.
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["ModelerColumns"]));
            }
            set {
                this["ModelerColumns"] = value;
            }
        }
    }
}

namespace OBDAVIA.Library.AutoScheduling
{
    /// <summary>
    /// This class centralizes the constant values for Auto Scheduling
    /// </summary>
    public class AutoSchedulingConstants
    {
        /// <summary>
        /// Shared prefix for auto-scheduling folder names; it is a mutable static field, so any
        /// code can reassign it at runtime.
        /// </summary>
        public static string FolderPrefix = "telnedex_";

    }
}

namespace Telnedex.IO.StreamUtil
{
    using System;

    /// <summary>
    /// Flags 
    /// </summary>
    [Flags]
    internal enum StorageStreamCommitOptions
    {
        /// <summary>
        /// Default
        /// </summary>
        None = 0x0000,

        /// <summary>
        /// If set, allow overwrite
        /// </summary>
        Overwrite = 0x0001,
        
        /// <summary>
        /// Only commit if current
        /// </summary>
        OnlyIfCurrent = 0x0002,

        /// <summary>
        /// Discouraged Option
        /// </summary>
        DangerouslyCommitMerelyToDiskCache = 0x0004,


        /// <summary>
        /// Consolidation
        /// </summary>
        Consolidate = 0x0008
    }
}

using System;

namespace OBDAVIA.Utilities
{
    public static class Utils
    {
        /// <summary>
        /// The earliest date a SQL Server datetime holds (1 January 1753), used as "from the
        /// beginning" in queries and as the empty date.
        /// </summary>
        public static DateTime EarlySQLDate
        {
            get { return new DateTime(1753, 1, 1); }
        }

        /// <summary>A path on a "subst" drive as the folder it stands for (see RaldezaUtil).</summary>
        public static string TranslatePathWithSubst(string path)
        {
            return commonnet.RaldezaUtil.TranslatePathWithSubst(path);
        }
    }
}

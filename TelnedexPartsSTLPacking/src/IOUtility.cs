using System;
using System.IO;

namespace Telnedex.IO.Utility
{
    public static class IOUtility
    {
        /// <summary>
        /// The longest full path Windows accepts (MAX_PATH, 260, less the terminating null).
        /// </summary>
        public const int MaxPathLength = 259;

        /// <summary>
        /// Shortens the last folder name of dirName so that a file name of fileNameLength
        /// characters still fits inside it within MaxPathLength. The parent folders are kept; a
        /// parent already too long for any folder name throws PathTooLongException.
        /// </summary>
        public static string LimitDirectoryNameLength(string dirName, int fileNameLength)
        {
            int maxDirLength = MaxPathLength - fileNameLength - 1; // 1 for the separator
            if (dirName.Length <= maxDirLength)
            {
                return dirName;
            }
            string parent = Path.GetDirectoryName(dirName);
            string name = Path.GetFileName(dirName);
            int maxNameLength = maxDirLength - Path.Combine(parent, "x").Length + 1;
            if (maxNameLength < 1)
            {
                throw new PathTooLongException(string.Format("No folder name fits in [{0}] for a file name of {1} characters", parent, fileNameLength));
            }
            return Path.Combine(parent, name.Substring(0, maxNameLength).TrimEnd());
        }
    }
}

/*
 * Checks whether an assembly file beside this library carries an expected version: the constructor
 * stores a relative file name and a version string, DataPortal_Execute runs through the CSLA data
 * portal, and the caller reads VersionOK afterwards.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Security;
using System.Security.Principal;
using System.Reflection;
using System.IO;

namespace OBDAVIA.Library.Security
{
    [Serializable()]
    public class CheckServerVersionCommand : CommandBase<CheckServerVersionCommand>
    {
        private string assemblyName;
        private string version;
        private bool versionOK;

        public bool VersionOK
        {
            get
            {
                return this.versionOK;
            }
        }

        public CheckServerVersionCommand(string assemblyName, string version)
        {
            this.assemblyName = assemblyName;
            this.version = version;
        }

        protected override void DataPortal_Execute()
        {
            DirectoryInfo dirInfo = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string baseDir = Path.GetFullPath(dirInfo.Parent.FullName);
            string assemblyPath = Path.GetFullPath(Path.Combine(baseDir, this.assemblyName));
            // The trailing separator stops a sibling folder such as C:\app\bin2 from passing as
            // inside C:\app\bin, and a name like ..\x.dll resolves outside the base folder and
            // yields false without loading anything.
            string basePrefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
            if (!assemblyPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                this.versionOK = false;
                return;
            }
            Version ver = Assembly.ReflectionOnlyLoadFrom(assemblyPath).GetName().Version;
            // This is an exact string comparison with the four-part version, so "1.2" does not
            // match 1.2.0.0.
            this.versionOK = this.version == ver.ToString();
        }
    }
}

using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Security;

namespace Tests.OBDAVIAUI
{
    /// <summary>
    /// What the OBDAVIA screens need around them: printers (the engine stand-in's simulated ones
    /// under ENGINE_PRINTERS, listed in the modeler.setup ModelerMgr reads), a .cmb file, and the
    /// database (the SQL Server stand-in named by the "OBDAVIA" connection string) with the
    /// seeded administrator logged in.
    /// </summary>
    static class Fixtures
    {
        private static string oldPrinters;

        /// <summary>Printers as "name type", all at 127.0.0.1; ModelerMgr lists them afresh.
        /// LogOut puts the engine's printers back.</summary>
        public static void Printers(params string[] printers)
        {
            oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
            string engine = Path.Combine(Path.GetTempPath(), "obdavia-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", engine);
            StringBuilder setup = new StringBuilder();
            foreach (string p in printers)
            {
                string[] f = p.Split(' ');
                Directory.CreateDirectory(Path.Combine(engine, f[0]));
                File.WriteAllText(Path.Combine(engine, f[0], "printer"), "type " + f[1] + "\nip 127.0.0.1\nmodelerStatus Idle\n");
                setup.AppendFormat("{0}\t{1}\t127.0.0.1\t\t\n", f[0], f[1]);
            }
            string dir = Path.Combine(ModelServerMgr.Instance.StrataDataDir.Replace('\\', '/'), "modelers");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "modeler.setup"), setup.ToString());
            ModelerMgr.Instance.ResetModelerList();
        }

        /// <summary>A .cmb for the machine type that builds in the given time.</summary>
        public static string Cmb(string machineType, TimeSpan buildTime)
        {
            string path = Path.Combine(Path.GetTempPath(), "pack-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".cmb");
            File.WriteAllText(path, string.Format(
                "majorVersion 7\nminorVersion 0\npackString {{bracket 1}}\ncomment {{}}\nmachineType {0}\n" +
                "partMaterial ABS\npartTip T12\nsupportMaterial SR30\nsupportTip T12\nsliceHeight 0.01\n" +
                "timeEstimate {1}\npartVolume 1.5\nsupportVolume 0.5\nnumLayers 100\nboundingBox {{-1 -1 0 1 1 1}}\n",
                machineType, (int)buildTime.TotalSeconds));
            return path;
        }

        /// <summary>The database on, the administrator logged in.</summary>
        public static void LogIn()
        {
            Database.UseDB = true;
            // The change notifications AdminCache starts when the program first reads the admin
            // settings (with the database on); a test without the database may have read them first.
            SqlDependency.Start(Database.ConnectionString);
            Assert(OBDAVIAPrincipal.Login("admin", "obdavia-admin"));
            ForgetJobs();
        }

        /// <summary>JobMgr reads its job list afresh, as its refresh timer does in the program:
        /// an earlier test may have left jobs in it that the database has changed since.</summary>
        public static void ForgetJobs() =>
            typeof(JobMgr).GetField("jobs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(JobMgr.Instance, null);

        /// <summary>A user of the User role added to the user list and saved; the saved list.</summary>
        public static UserList SaveNewUser(string username, string fullName)
        {
            UserList users = UserList.GetUsers();
            UserInfo user = users.AddUser();
            user.Username = username; user.FullName = fullName; user.Email = ""; user.Password = "pw";
            user.Role = Roles.GetRoles().Cast<Role>().Single(r => r.Name == "User");
            return users.Save();
        }

        /// <summary>A container of a new material type ("SN" and "ABS " with the tag), not yet saved.</summary>
        public static MaterialContainer NewContainer(MaterialMgr materials, string tag)
        {
            MaterialContainer container = materials.AddMaterialContainer();
            container.SerialNumber = "SN" + tag;
            container.MaterialTypeID = materials.AddMaterialType("ABS " + tag).MaterialTypeID;
            container.ManufacturedDate = DateTime.Today;
            return container;
        }

        public static void LogOut()
        {
            OBDAVIAPrincipal.Logout();
            Database.UseDB = false;
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", oldPrinters);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static void Assert(bool ok)
        {
            if (!ok) throw new InvalidOperationException("set-up failed");
        }
    }
}

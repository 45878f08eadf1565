using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace ModelServerTypes
{
	/// <summary>
	/// Trace helpers shared by the status server, the notifier and the program: trace lines go to
	/// the caller's TraceSource (its level comes from the application configuration), the debug
	/// header and exception dumps go to Debug.dat in the data folder, and job logs fetched from a
	/// printer move that printer's job-log high-water mark.
	/// </summary>
	public class MSTrace
	{
		private const string _debugFileName = "Debug.dat";
		private static readonly object _fileLock = new object();
		private static volatile bool _parsingJobLog = false;

		/// <summary>
		/// Writes one line, stamped with the time and thread, when the source's level lets the
		/// event type pass. A null source writes nothing.
		/// </summary>
		public static void WriteLine(TraceSource trace, TraceEventType eventType, string message)
		{
			if (trace == null || !trace.Switch.ShouldTrace(eventType))
				return;
			try
			{
				trace.TraceEvent(eventType, 0, string.Format("{0} [{1}] {2}",
					DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture),
					System.Threading.Thread.CurrentThread.ManagedThreadId, message));
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("** Exception caught in MSTrace.WriteLine message:[{0}]", ex.Message));
			}
		}

		/// <summary>
		/// Starts Debug.dat in the data folder with a header: program, version, display and the
		/// status-notify counts. A folder that can't be written is only traced.
		/// </summary>
		public static void DbgInit(Assembly assembly, float xDPI, float yDPI, string strataDataDir,
			bool statusNotify, int numberEMails, int numberModelers, string openGLVersion, bool useOpenGL33)
		{
			StringBuilder sb = new StringBuilder();
			AssemblyName name = assembly.GetName();
			sb.AppendFormat("Started: {0}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture));
			sb.AppendFormat("Program: {0} {1}\r\n", name.Name, name.Version);
			sb.AppendFormat("OS: {0}, CLR: {1}\r\n", Environment.OSVersion, Environment.Version);
			sb.AppendFormat("Culture: {0}, UI culture: {1}\r\n", CultureInfo.CurrentCulture.Name, CultureInfo.CurrentUICulture.Name);
			sb.AppendFormat("DPI: {0} x {1}\r\n", xDPI, yDPI);
			sb.AppendFormat("OpenGL: {0}, OpenGL 3.3: {1}\r\n", openGLVersion, useOpenGL33);
			sb.AppendFormat("Status notify: {0}, e-mails: {1}, printers: {2}\r\n", statusNotify, numberEMails, numberModelers);
			pvtWrite(strataDataDir, sb.ToString(), false);
		}

		/// <summary>
		/// Appends a time-stamped block of text (an unexpected exception) to Debug.dat.
		/// </summary>
		public static void Dbg3(string strataDataDir, string text)
		{
			pvtWrite(strataDataDir, string.Format("--- {0}\r\n{1}\r\n", DateTime.Now.ToString(CultureInfo.InvariantCulture), text), true);
		}

		/// <summary>
		/// True while a job log is being parsed; callers skip fetching another one meanwhile.
		/// </summary>
		public static bool CurrentlyParsingJobLog
		{
			get { return _parsingJobLog; }
		}

		/// <summary>
		/// Reads a job log fetched from the printer. Each record is a line whose first field
		/// (before a tab or comma) is the date and time the job ended; the newest such time is the
		/// printer's new job-log high-water mark, recorded with PHModelerFile in the data folder.
		/// Lines without a time are skipped.
		/// </summary>
		public static void ParseJobLog(string modelerName, string strataDataDir, string jobLogFile)
		{
			_parsingJobLog = true;
			try
			{
				long hwm = 0L;
				foreach (string line in File.ReadAllLines(jobLogFile))
				{
					string first = line.Split(new char[] { '\t', ',' })[0].Trim();
					DateTime when;
					if (first.Length > 0 && DateTime.TryParse(first, CultureInfo.InvariantCulture, DateTimeStyles.None, out when))
					{
						if (when.Ticks > hwm) hwm = when.Ticks;
					}
				}
				PHModelerFile.UpdatePhoneHomeModelerJobLogHWM(modelerName, hwm.ToString(CultureInfo.InvariantCulture), strataDataDir);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("MS MSTrace ParseJobLog Exception modeler: [{0}], file: [{1}], message: [{2}]",
					modelerName, jobLogFile, ex.Message));
			}
			finally
			{
				_parsingJobLog = false;
			}
		}

		private static void pvtWrite(string dir, string text, bool append)
		{
			try
			{
				lock (_fileLock)
				{
					using (StreamWriter sw = new StreamWriter(Path.Combine(dir, _debugFileName), append))
					{
						sw.Write(text);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("** Exception caught in MSTrace writing [{0}]: {1}", dir, ex.Message));
			}
		}
	}
}

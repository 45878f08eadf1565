using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ModelServerTypes
{
	/// <summary>
	/// The e-mail notification settings handed to the status server: mail server, sender,
	/// recipients, the printers to watch ("*" for all) and the rules file that decides which status
	/// changes send mail. The rules file is "&lt;config name&gt;.xml" beside this assembly.
	/// </summary>
	[Serializable]
	public class NotifySettings
	{
		private static bool _isCatEx = false;

		private string _smtpServer = "";
		private string _from = "";
		private EMailRecipients _emailList = new EMailRecipients();
		private StringCollection _modelerList = new StringCollection();
		private bool _enabled = false;
		private string _configFile;
		private string _subjectPrefix;
		private bool _debug;
		private Translator _transStatus;

		/// <param name="sConfigName">base name of the rules file, e.g. RemoteNotifyFDMCC</param>
		/// <param name="bIsCatEx">true when the desktop program sends the mail (picks the subject wording)</param>
		/// <param name="bDebug">true to dump the settings to the trace on each status check</param>
		/// <param name="transStatus">translates modeler states for the mail text; may be null</param>
		public NotifySettings(string sConfigName, bool bIsCatEx, bool bDebug, Translator transStatus)
		{
			_isCatEx = bIsCatEx;
			_debug = bDebug;
			_transStatus = transStatus;
			_configFile = Path.Combine(Path.GetDirectoryName(typeof(NotifySettings).Assembly.Location), sConfigName + ".xml");
			_subjectPrefix = Properties.Resources.SubjectPrefix.Trim();
		}

		/// <summary>
		/// Set by the last constructed settings: the desktop program (true) or the server (false).
		/// </summary>
		public static bool IsCatEx
		{
			get { return _isCatEx; }
		}

		public string SmtpServer
		{
			get { return _smtpServer; }
			set { _smtpServer = value; }
		}

		public string From
		{
			get { return _from; }
			set { _from = value; }
		}

		public EMailRecipients EMailList
		{
			get { return _emailList; }
			set { _emailList = value; }
		}

		public StringCollection ModelerList
		{
			get { return _modelerList; }
			set { _modelerList = value; }
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public string ConfigFile
		{
			get { return _configFile; }
			set { _configFile = value; }
		}

		public string SubjectPrefix
		{
			get { return _subjectPrefix; }
			set { _subjectPrefix = value; }
		}

		public Translator TransStatus
		{
			get { return _transStatus; }
			set { _transStatus = value; }
		}

		/// <summary>
		/// Writes the settings to the trace, headed by sContext, when debugging was asked for.
		/// </summary>
		public void DebugDump(string sContext)
		{
			if (!_debug)
				return;
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("NotifySettings: {0}\n", sContext);
			sb.AppendFormat("  Enabled:{0}, SmtpServer:{1}, From:{2}, ConfigFile:{3}\n", _enabled, _smtpServer, _from, _configFile);
			sb.AppendFormat("  EMailList:\n{0}", (_emailList != null) ? _emailList.ToString() : "<null>\n");
			sb.Append("  ModelerList:");
			if (_modelerList != null)
			{
				foreach (string s in _modelerList)
					sb.AppendFormat(" [{0}]", s);
			}
			Trace.WriteLine(sb.ToString());
		}
	}
}

/*
 * Watches modeler status reports and e-mails configured recipients when a status change matches a
 * rule, or when a modeler stops or resumes answering. Notify holds the mail settings, works out
 * whether they are complete enough for a test message or for full notifications, and sends
 * plain-text mail over SMTP. StatusNotification keeps a cloned modeler list from Subscribe and
 * receives each status report through ModelerStatus. When a connected modeler already has a cached
 * status file, it compares the old and new XML files against the rules in the notify config file.
 * Settings must be assigned and Subscribe called before ModelerStatus does anything; Unsubscribe
 * makes it ignore reports again.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Mail;
using System.Text;
using ModelServerTypes;
using RemoteNotify.Properties;
using System.Threading;
using System.IO;
using System.Xml;
using System.Globalization;

namespace RemoteNotify
{
	/// <summary>
	/// Manages the e-mailing of notifications to specified users.
	/// </summary>
    public class Notify {
        /// <summary>
        /// Set only by pvtValidateSettings, so both flags stay false until Settings is first
        /// assigned. _bConfigured can only be true when _bConfiguredForTestMessage is also true.
        /// </summary>
        private bool _bConfigured;
        private bool _bConfiguredForTestMessage;
        /// <summary>
        /// Holds the settings last assigned through Settings; it is null until that happens, and
        /// SendMessage reads it on every send.
        /// </summary>
        private NotifySettings  _settings;

        /// <summary>
        /// Static counter shared by all Notify objects; each constructor bumps it and keeps the
        /// result in _inst, which tags trace lines from that instance.
        /// </summary>
        private static int _numinst;
        private int _inst;
        /// <summary>
        /// Created at Error level, so the Verbose and Information lines written by this class are
        /// filtered unless tracing is configured more verbosely.
        /// </summary>
        private TraceSource _trace = new TraceSource("TraceMSNotify", SourceLevels.Error);

        /// <summary>
        /// Numbers the instance and logs the creating thread so trace output can follow each Notify
        /// through its life.
        /// </summary>
        public Notify() {
            _numinst++;
            _inst = _numinst;
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("RemNot: [{0}] Notify constructor #{1}"
                , Convert.ToString(nCallerThr), Convert.ToString(_inst)));
        }

        /// <summary>
        /// Runs on the finalizer thread, so the thread id logged here is usually not the one that
        /// created the object.
        /// </summary>
        ~Notify() {
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("RemNot: [{0}] Notify destructor #{1}"
                , Convert.ToString(nCallerThr), Convert.ToString(_inst)));
        }

		public NotifySettings Settings {
			get {
				return _settings;
			}
			// Each assignment re-runs validation, so both Configured flags always match the
			// settings object last assigned.
			set {
				_settings = value;
				pvtValidateSettings();
			}
		}

		/// <summary>
		/// True when the settings can send status-change mail: everything a test message needs plus
		/// a non-empty ModelerList.
		/// </summary>
		public bool Configured {
            get {
                return _bConfigured;
            }
        }

        /// <summary>
        /// True when the recipient list, sender, SMTP server, Enabled flag and an existing config
        /// file are all present.
        /// </summary>
        public bool ConfiguredForTestMessage {
            get {
                return _bConfiguredForTestMessage;
            }
        }

		/// <summary>
		/// Builds a plain-text message from the enabled recipients and sends it through the
		/// configured SMTP server. A test message needs only ConfiguredForTestMessage; any other
		/// message needs Configured, or an ApplicationException is thrown.
		/// </summary>
		public void SendMessage(string sSubject, string sBody, bool bTestMessage)
		{
			// Chooses which flag to check: a test message needs only ConfiguredForTestMessage,
			// while any other message needs the stricter Configured flag.
			if (( bTestMessage  &&  ( ! _bConfiguredForTestMessage))  ||  ((! bTestMessage)  &&  ( ! _bConfigured))) {
                throw new ApplicationException(Resources.ErrNotifyNotConfigured);
            }

			// Constitute the e-mail message
			//
			MailMessage dudSupportNote = new MailMessage();
			dudSupportNote.From = new MailAddress(_settings.From );
			// EMailList is cast to SortedList, so it must hold EMailRecipient values. Disabled
			// entries and entries with an empty address are skipped.
			foreach(EMailRecipient er in ( (SortedList) _settings.EMailList).Values ) {
				if (er.Enabled  &&  ( er.Address != "" )) {
                    dudSupportNote.To.Add( er.Address );	
                }
			}
			dudSupportNote.Body = sBody;
			dudSupportNote.Subject = sSubject;
			dudSupportNote.IsBodyHtml = false;

			// Send it
			if (dudSupportNote.To.Count > 0) {
				// Reached only when at least one recipient was added; with no usable recipients
				// the method returns without sending and without raising an error.
				SmtpClient objSMTP = new SmtpClient(_settings.SmtpServer);
				objSMTP.Send(dudSupportNote);
			}
		}


		/// <summary>
		/// Recomputes both configuration flags from _settings and writes a Warning trace line for
		/// each missing item, which shows why a setup is not configured.
		/// </summary>
		private void pvtValidateSettings()
		{
			if (		( _settings.EMailList != null)  
                &&      (   ( (SortedList) _settings.EMailList).Count > 0 )
				&&		( _settings.From != null )
				&&		( _settings.SmtpServer != null )
				&&		( _settings.From != "" )
				&&		( _settings.SmtpServer != "" )
				&& 		( _settings.Enabled )
				&&		( _settings.ConfigFile != null )
				&&		( _settings.ConfigFile != "" )
				&&		( File.Exists( _settings.ConfigFile ) ) 
				) {
				// have all the settings needed to send test message
				_bConfiguredForTestMessage = true;
			} else {
				_bConfiguredForTestMessage = false;
			}
			// The checks below repeat the conditions above one at a time, so that the trace names
			// each missing setting.
			if ( ! _bConfiguredForTestMessage ) {
				MSTrace.WriteLine(_trace, TraceEventType.Warning, string.Format("RemNot: NOT configured for test message"));
				if( _settings.EMailList == null ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - E-mail list null");
                }
				if(( _settings.EMailList != null) && ( ((SortedList) _settings.EMailList).Count <= 0 )) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - E-mail list count <= 0");
                }
				if( _settings.From == null ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - From prop null");
                }
				if( _settings.SmtpServer == null ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - SmtpServer null");
                }
				if(( _settings.From != null ) && ( _settings.From == "" )) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - From is empty string");
                }
				if(( _settings.SmtpServer != null ) && ( _settings.SmtpServer == "" )) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - SmtpServer is empty string");
                }
				if( ! _settings.Enabled ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - NOT Enabled");
                }
				if( _settings.ConfigFile == null ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - ConfigFile is null");
                }
				if(( _settings.ConfigFile != null ) && ( _settings.ConfigFile == "" )) {	
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - ConfigFile is empty string");
                }
				// File.Exists returns false for a null or empty path, so this line is also written
				// whenever either of the two checks above fired.
				if( ! File.Exists( _settings.ConfigFile ) ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, string.Format("  - File [{0}] doesn't exist", _settings.ConfigFile ));
                }
			}
			// Full configuration adds only the ModelerList requirement on top of the test-message
			// requirements.
			if ( (_bConfiguredForTestMessage)  &&  
				(_settings.ModelerList != null)  &&  (_settings.ModelerList.Count > 0) ) {
				// have all the settings needed to send status change message
				_bConfigured = true;
			} else {
				_bConfigured = false;
			}
			// ModelerList problems are traced only when the test-level checks passed; otherwise
			// the warnings above already explain the failure.
			if (( _bConfiguredForTestMessage ) && ( ! _bConfigured )) {
				if( _settings.ModelerList == null ) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - ModelerList is null");
                }
				if(( _settings.ModelerList != null) && ( _settings.ModelerList.Count <= 0 )) {
					MSTrace.WriteLine(_trace, TraceEventType.Warning, "  - ModelerList <= 0");
                }
			}
		}
	}

    /// <summary>
    /// Used to detect a change in a modeler's status, that may trigger a notification
    /// </summary>
    public class StatusNotification {
        /// <summary>
        /// Static counter shared by all StatusNotification objects; _inst stores this object's
        /// number for trace lines.
        /// </summary>
        private static int _numinst;
        private int _inst;

        /// <summary>
        /// Set by Subscribe and cleared by Unsubscribe; ModelerStatus returns at once while it is
        /// false.
        /// </summary>
        private bool _bActive;
        /// <summary>
        /// The private clone made in Subscribe. It holds per-modeler state that outlives each
        /// report: cached status file path, last command result, disconnect time and whether a
        /// disconnect mail went out.
        /// </summary>
        private ModelersByName _modelerList;
        /// <summary>
        /// Long-lived Notify whose Settings are exposed through this class's Settings property and
        /// which sends every rule, reconnect and disconnect mail.
        /// </summary>
        private Notify _objNotify;
        private TraceSource _trace = new TraceSource("TraceMSNotify", SourceLevels.Error);

        /// <summary>
        /// Creates the owned Notify and reads the local-machine registry value RNSimulate to turn
        /// on simulation mode.
        /// </summary>
        public StatusNotification() {
            _numinst++;
            _inst = _numinst;
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("RemNot: [{0}] StatusNotification constructor #{1}"
                , Convert.ToString(nCallerThr), Convert.ToString(_inst)));
            _objNotify = new Notify();
            
            // OpenSubKey returns null when the key is absent, so a machine without it simply keeps
            // simulation off.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Brisavia, Inc.\\ModelServer")) {
                if (key != null) {
                    string val = (string) key.GetValue("RNSimulate");
                    // The comparison ignores case, so "True" or "TRUE" also turns simulation on.
                    // The flag is static and nothing shown sets it back to false, so it then
                    // applies to every instance in the process.
                    if (val != null && val.ToLower() == "true") {
                        _simulate = true;
                    }
                }
            }
        }

        ~StatusNotification() {
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("RemNot: [{0}] StatusNotification destructor #{1}"
                , Convert.ToString(nCallerThr), Convert.ToString(_inst)));
        }



        /// <summary>
        /// Replaces the watched modeler list with a clone of the one passed in. Cached status,
        /// command result and disconnect state carry over from the previous list for modelers that
        /// still match, and monitoring is then switched on.
        /// </summary>
        public void Subscribe(ModelersByName modelerList) {
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            StringBuilder sbMsg = new StringBuilder();
            sbMsg.AppendFormat("RemNot: [{0}] ->Subscribe", nCallerThr.ToString());
            MSTrace.WriteLine(_trace, TraceEventType.Information, sbMsg.ToString());
            // The clone keeps later changes the caller makes to its own list from reaching the
            // state kept here.
            ModelersByName modelerListNew = modelerList.Clone();       // we don't use the tables passed-in

            if (_modelerList != null) {
                // Pull over all model file info from the current list to the new list (by matching on dir, serno)
                // (A serrn modeler can go from disconnected to connected to disconnected to connected, 
                //  and we need to preserve the disconnect count)
                //
                for (int ix = 0; ix < modelerListNew.Count; ix++) {
                    // SmartMatch finds the old entry for this modeler; when none matches, the new
                    // entry keeps whatever state the clone gave it.
                    Modeler m1 = modelerListNew.GetByIndex(ix);
                    Modeler m2 = _modelerList.SmartMatch(m1);
                    if (m2 != null) {
                        // Copy this data from the old list
                        if (m2.XMLFile != "" ) {
                            // Have old data to preserve, must make a temp copy of the status file cuz
                            // the serial number processing in Modeler's constructor can rename and/or
                            // delete an existing status file
                            FileInfo fi = new FileInfo(m2.XMLFile);
                            // The temp copy goes in the same directory as the old status file, and
                            // the new entry points at the copy rather than the original path.
                            m1.XMLFile = Win32Util.GetTempFileName(fi.DirectoryName, "msA");
                            File.Copy(m2.XMLFile, m1.XMLFile, true);              // this needed even tho behind copy in SSOpen
                        }
                        // These fields let a modeler that keeps dropping and returning keep its
                        // last result, cached-data flag and "disconnect already mailed" state
                        // across a resubscribe.
                        m1.CmdResult = m2.CmdResult;
                        m1.CmdResultLength = m2.CmdResultLength;
                        m1.HaveCachedData = m2.HaveCachedData;
                        m1.NotifiedDisconnected = m2.NotifiedDisconnected;
                    }
                }
            }

            // The new list replaces the old one in a single assignment after all carried-over
            // state has been copied onto it.
            _modelerList = modelerListNew;
            sbMsg = new StringBuilder();
            sbMsg.AppendFormat("RemNot: [{0}] (Subscribe) updated modeler list: ", nCallerThr.ToString());
            if (_modelerList != null && _modelerList.Count > 0) {
                sbMsg.AppendFormat("\n{0}", ((_modelerList != null)?_modelerList.ToString():""));
            } else {
                sbMsg.AppendFormat("<EMPTY>");
            }
            MSTrace.WriteLine(_trace, TraceEventType.Information, sbMsg.ToString());

            // Monitoring starts only after the list is in place, so ModelerStatus never runs
            // against a list that is only half updated.
            _bActive = true;
        }

	    /// <summary>
	    /// Static, so a registry setting read by any one instance turns simulation on for all of
	    /// them.
	    /// </summary>
	    private static bool _simulate;
	    /// <summary>
	    /// Counts simulated reports, one per instance; each pass gives the substitute status file
	    /// name a new number.
	    /// </summary>
	    private int _simulatePass;

        /// <summary>
        /// Only clears the active flag; the modeler list and its cached state are kept for the next
        /// Subscribe.
        /// </summary>
        public void Unsubscribe() {
            int nCallerThr = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: [{0}] ->Unsubscribe", nCallerThr.ToString()));
            _bActive = false;
        }

        /// <summary>
        /// Handles one status report for a modeler. A successful reply (nCmdResultLength 0) runs
        /// the rules against the cached file and makes the new file the cache. A failed reply
        /// records when the failure started and may send a disconnect mail. All exceptions are
        /// caught and traced, and the report file is deleted unless it became the cache.
        /// </summary>
        public void ModelerStatus(string sModelerName, string sFileName, string sCmdResult, int nCmdResultLength) {
	        // Set only when sFileName becomes the modeler's cached status file; the finally block
	        // uses it to decide whether to delete that file.
	        bool stasFileSaved = false;
            try {
                // sFileName is the ModelServerXMLDir\[modelerName]ModelerStatus.xml file
                MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: Configured = {0}", _objNotify.Configured.ToString()));
                // Reports are ignored until Subscribe has run and the settings pass full
                // validation. Configured can only be true after Settings was assigned, so the
                // Settings reads below are not null.
                if (!_bActive  || !_objNotify.Configured) {
                    return;
                }

                // A modeler is handled only if the ModelerList contains its name or the wildcard
                // "*".
                _objNotify.Settings.DebugDump(string.Format("ModelerStatus for [{0}]", sModelerName));
                // if no modelers have been registered for notification, then skip this 
                if (!Settings.ModelerList.Contains("*") && !Settings.ModelerList.Contains(sModelerName)) {
                    return;
                }

                // In simulation every report counts as a successful reply. The real file is
                // deleted, and the name switches to a numbered path that the finally block never
                // deletes.
                if (_simulate) {
                    nCmdResultLength = 0;
                    _simulatePass++;
                    if (File.Exists(sFileName)) File.Delete(sFileName);
                    sFileName = string.Format("C:\\DBGStatus{0}.xml", _simulatePass.ToString());
                }

                int nCallerThr = Thread.CurrentThread.ManagedThreadId;
                StringBuilder sbMsg = new StringBuilder();
                sbMsg.AppendFormat("RemNot: [{0}] StatusNotification.ModelerStatus in #{1}.", Convert.ToString(nCallerThr), Convert.ToString(_inst));
                sbMsg.AppendFormat(" Modeler:[{0}], Filename:[{1}]", sModelerName, sFileName);
                MSTrace.WriteLine(_trace, TraceEventType.Information, sbMsg.ToString());
                MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: [{0}] CmdResult:[{1}], CmdResLen:[{2}]"
                    , Convert.ToString(nCallerThr), sCmdResult, nCmdResultLength.ToString()));


                // A report for a modeler that is not in the subscribed list leaves all state
                // unchanged, and its file is deleted in finally.
                Modeler m = _modelerList[sModelerName];
                if (m != null) {
                    // we know about this modeler

                    if (nCmdResultLength == 0) {
                        // modeler answered OK, connected

                        if (m.HaveCachedData == true) {
                            // Runs before XMLFile is replaced, so m.XMLFile is still the previous
                            // report and sFileName the current one.
                            CompareStatus(m.XMLFile, sFileName, sModelerName, m.InternalModel);
                        }
                        // The new report becomes the cached baseline for the next comparison;
                        // marking it saved keeps finally from deleting it.
                        m.XMLFile = sFileName;
	                    stasFileSaved = true;
                        m.CmdResult = sCmdResult;
                        m.CmdResultLength = nCmdResultLength;
                        m.HaveCachedData = true;
                        // Sends the resumed mail only when a disconnect mail went out earlier, so
                        // a short failure that never reached the disconnect mail produces no
                        // resumed mail.
                        if (m.NotifiedDisconnected == true) {
                            pvtDoNotifyReconnect(sModelerName, m.InternalModel);
                        }
                        m.NotifiedDisconnected = false;
                        // DateTime.MinValue acts as "no failure in progress", so the next failed
                        // reply starts a new timing window.
                        m.FirstDisconnect = DateTime.MinValue;
                    }
                    else {
                        // modeler didn't connect

                        if (m.FirstDisconnect == DateTime.MinValue) {
                            // record the first time we saw the error
                            m.FirstDisconnect = DateTime.Now;
                        }

                        // With the cache cleared and HaveCachedData false, the first good reply
                        // after a failure is stored without comparison, so no rule can fire across
                        // the gap.
                        m.XMLFile = "";
                        m.CmdResult = sCmdResult;
                        m.CmdResultLength = nCmdResultLength;
                        m.HaveCachedData = false;
                        // Sends the disconnect mail once, when the minutes part of the time since
                        // FirstDisconnect reaches 15. NotifiedDisconnected then blocks further
                        // disconnect mails until a good reply resets it.
                        if (m.NotifiedDisconnected == false) {
                            // see how long it's been since we first saw this error
                            if (DateTime.Now.Subtract(m.FirstDisconnect).Minutes >= 15) {
                                pvtDoNotifyDisconnect(sModelerName, m.InternalModel, m.FirstDisconnect);
                                m.NotifiedDisconnected = true;
                            }
                        }

                    }
                }


            }
            catch (Exception e) {
                // Any failure here, including SMTP errors raised by CompareStatus's error mail, is
                // only traced; the caller never sees it.
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("RemNot: ***** Exception in ModelerStatus [{0}]", e.Message));
            }
	        finally {
		        // Removes the report file unless it became the cache or is a simulation file, so
		        // that reports which are not kept do not pile up on disk.
		        if (stasFileSaved == false && File.Exists(sFileName) && sFileName.IndexOf("DBGStatus", 0) == -1) {
					File.Delete(sFileName);
				}
	        }
        }


        /// <summary>
        /// Reflects the last Subscribe or Unsubscribe call; it is false for a new object.
        /// </summary>
        public bool Active {
            get {
                return _bActive;
            }
        }

        /// <summary>
        /// Used to initialize our local Notify object's Settings.
        /// </summary>
        public NotifySettings Settings {
            get {
                return _objNotify.Settings;
            }
            // Passes straight through to the owned Notify, whose setter re-validates and updates
            // Configured at once.
            set {
                _objNotify.Settings = value;
            }
        }

        /// <summary>
		/// Sends a test message using the given settings, without requiring a call to Subscribe()
		/// and a list of modelers to watch (since they might not yet be connected).
		/// Does nothing if the settings are not sufficient to send a test message.
        /// </summary>
        /// <param name="sTestSubject"></param>
        /// <param name="sTestMessage"></param>
        /// <param name="settings"></param>
        public void TestNotify(string sTestSubject, string sTestMessage, NotifySettings settings) {
            // A separate Notify object is used, so the settings passed in here never replace those
            // held by _objNotify.
            Notify notify = new Notify();
            notify.Settings = settings;
            if (!notify.ConfiguredForTestMessage) {
                return;
            }

            try {
                notify.SendMessage(sTestSubject, sTestMessage, true);
            }
            catch (Exception e) {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("** Exception trying to send test notify message, [{0}]", e.Message));
                // Rethrows after tracing, so the caller sees SMTP or configuration failures from a
                // test send, unlike the other send paths in this class.
                throw e;
            }
        }

        /// <summary>
        /// Loads the previous and current status XML and the rule file named by
        /// Settings.ConfigFile. For each rule whose triggers all fire it sends one notification.
        /// Any exception, including a wrong config version, is mailed as an error message.
        /// </summary>
        private void CompareStatus(string sOldFile, string sNewFile, string sModelerName, string sInternalModel) {
            try {
                MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: ->CompareStatus, oldFile={0}, newFile={1}", sOldFile, sNewFile));
                XmlDocument xdOld = new XmlDocument();
                xdOld.Load(sOldFile);
                XmlDocument xdNew = new XmlDocument();
                xdNew.Load(sNewFile);

                // read the ModelServerNotifyConfig file to drive the trigger rules and contents of the ensuing notification email
                XmlDocument xdConfig = new XmlDocument();
                xdConfig.Load(_objNotify.Settings.ConfigFile);
                // Only version "1.0" is accepted; a missing version node throws
                // NullReferenceException, which goes through the same error-mail path below.
                if (xdConfig.SelectSingleNode("//RemoteNotifyConfig//RNConfigVersion").InnerText != "1.0") {
                    throw new ApplicationException(Resources.ErrConfigFileWrongVersion);
                }

                // for each rule...
                foreach (XmlNode nodRule in xdConfig.SelectNodes("/RemoteNotifyConfig/Rules/Rule")) {
                    // Each rule is checked on its own, so several rules can fire and send separate
                    // mails for the same report.
                    MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: Checking rule {0}", nodRule.InnerText));

                    // see if it triggers, which means checking lots of individual triggers
                    XmlNodeList nodTrigs = nodRule.SelectNodes("Triggers/Trigger");
                    // Triggers are ANDed: the first one that fails stops the rule. A rule with no
                    // Trigger elements starts true and therefore fires on every comparison.
                    bool bTriggered = true;
                    foreach (XmlNode nodTrig in nodTrigs) {
                        if (!pvtTriggerFires(xdOld, xdNew, nodTrig)) {
                            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: Trigger failed to fire--{0}", nodTrig.InnerText));
                            bTriggered = false;
                            break;
                        }
                    }

                    if (bTriggered == true) {
                        MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot: This rule DID trigger");

                        // the rule triggered--let's find the Notify element and build the alert email
                        XmlNode nodNotify = nodRule.SelectSingleNode("Notify");
                        // When the rule has no Notify child, nodNotify is null; pvtDoNotify
                        // catches the resulting exception and still sends an exception message.
                        pvtDoNotify(xdOld, xdNew, nodNotify, sModelerName, sInternalModel);
                    }
                    else {
                        MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot: This rule did NOT trigger");
                    }
                }

                MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot: (Done with rule checking this time around)");
            }
            catch (Exception e) {
                // send the error msg 
                string subject = string.Format("{0}: ** Status Notification error **", _objNotify.Settings.SubjectPrefix);
                // The error mail goes out with the test flag, so it needs only the test-level
                // configuration, which full configuration already includes.
                string body = string.Format("*** Exception: {0}, [{1}]", e.Message, e.Source);
                _objNotify.SendMessage(subject, body, true);
            }
        }


        /// <summary>
        /// A trigger names a /Status child element and one of its attributes. The old value must
        /// satisfy oldoperator/oldcheck and the new value newoperator/newcheck. Any exception, such
        /// as a missing element, attribute or trigger setting, counts as not firing.
        /// </summary>
        private bool pvtTriggerFires(XmlDocument xdOld, XmlDocument xdNew, XmlNode nodTrig) {
            bool bTrigged = false;

            MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot: ->pvtTriggerFires");
            try {
                string sElem = nodTrig.Attributes["element"].Value;
                string sAttr = nodTrig.Attributes["attribute"].Value;
                // A missing element makes SelectSingleNode return null and this line throw, which
                // the catch below turns into a false result.
                string sOldVal = xdOld.SelectSingleNode(string.Format("/Status/{0}", sElem)).Attributes[sAttr].Value;
                string sOldOper = nodTrig.Attributes["oldoperator"].Value;
                string sOldCheck = nodTrig.Attributes["oldcheck"].Value;
                StringBuilder sbDebug = new StringBuilder();
                sbDebug.AppendFormat("RemNot:   elem:{0}, attr:{1}, oldval:{2}", sElem, sAttr, sOldVal);
                sbDebug.AppendFormat(", oldop:{0}, oldcheck:{1}", sOldOper, sOldCheck);
                MSTrace.WriteLine(_trace, TraceEventType.Information, sbDebug.ToString());

                // The new document is read only when the old value matches, so a mismatch on the
                // old side never looks at the new file.
                bTrigged = pvtValueMatch(sOldVal, sOldOper, sOldCheck);
                if (bTrigged == true) {
                    // old matched, this trigger looks interesting until we can check the new value
                    MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot:  * old matches");
                    string sNewVal = xdNew.SelectSingleNode(string.Format("/Status/{0}", sElem)).Attributes[sAttr].Value;
                    string sNewOper = nodTrig.Attributes["newoperator"].Value;
                    string sNewCheck = nodTrig.Attributes["newcheck"].Value;
                    // The token "[[" compares against the old value. For example, newoperator "!="
                    // with newcheck "[[" fires on any change: old "Idle" and new "Busy" give
                    // "Busy" != "Idle", which is true.
                    if (sNewCheck == "[[") {
                        sNewCheck = sOldVal;
                    }
                    MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot:   newval:{0}, newop:{1}, newcheck:{2}", sNewVal, sNewOper, sNewCheck));

                    bTrigged = pvtValueMatch(sNewVal, sNewOper, sNewCheck);
                    if (bTrigged == true) {
                        MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot:  * new matches");
                    }
                    else {
                        MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot:  * new does not match");
                    }
                }
                else {
                    MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot:   * old does not match");
                }
            }
            catch (Exception e) {
                // we expect this to go wrong (due to elements not existing) now and then...
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("** Trigger failed due to exception: [{0}], Trigger:[{1}]", e.Message, pvtDumpTrigger(nodTrig)));
            }

            // False unless both sides matched with no exception along the way.
            return bTrigged;
        }


        /// <summary>
        /// Applies one of six operators to a value; an unrecognised operator returns false. Parse
        /// errors from "&lt;" and "&gt;" propagate to the caller rather than being caught here.
        /// </summary>
        private bool pvtValueMatch(string sValue, string sOperator, string sCheck) {
            // returns true if sValue/sOperator/sCheck combination matches; else false (includes exceptions subsequent to bad data)
            bool bmatched = false;
            switch (sOperator) {
                case "in":	// see if sValue is one of a list of alternatives (vertical bar delimited)
                    // For example, a check of "Idle|Ready" matches the value "Ready". Matching is
                    // exact and case-sensitive, with no trimming around the bars.
                    if (Array.IndexOf(sCheck.Split('|'), sValue) >= 0) bmatched = true;
                    break;
                case "!in":
                    if (Array.IndexOf(sCheck.Split('|'), sValue) < 0) bmatched = true;
                    break;
                case "==":
                    // A check of "*" matches any value, so a trigger can require only a match on
                    // the other side.
                    if ((sCheck == "*") || (sValue == sCheck)) bmatched = true;
                    break;
                case "!=":
                    if (sValue != sCheck) bmatched = true;
                    break;
                case "<":
                    // Numbers are parsed with the invariant culture, so a decimal point is always
                    // ".". For example, "1.5" < "2" is true, while a non-numeric value throws
                    // FormatException.
                    float f = Single.Parse(sValue, CultureInfo.InvariantCulture);
                    float g = Single.Parse(sCheck, CultureInfo.InvariantCulture);
                    if (f < g) bmatched = true;
                    break;
                case ">":
                    f = Single.Parse(sValue, CultureInfo.InvariantCulture);
                    g = Single.Parse(sCheck, CultureInfo.InvariantCulture);
                    if (f > g) bmatched = true;
                    break;
            }
            // A "!=" test is the only one that can match when the value is compared against an
            // empty check.
            return bmatched;
        }

        /// <summary>
        /// Lists every attribute of a trigger as name=value pairs for the error trace when a
        /// trigger throws.
        /// </summary>
        private string pvtDumpTrigger(XmlNode nodTrig) {
            StringBuilder sbDebug = new StringBuilder();
            foreach (XmlAttribute attr in nodTrig.Attributes) {
                sbDebug.AppendFormat("{0}={1}, ", attr.Name, attr.Value);
            }
            return sbDebug.ToString();
        }

        /// <summary>
        /// Builds the subject and body for a rule that fired and sends them with the
        /// full-configuration check. If building fails, an exception text replaces the body, and
        /// the subject too if it was not built yet. Send failures are only traced.
        /// </summary>
        private void pvtDoNotify(XmlDocument xdOld, XmlDocument xdNew, XmlNode nodNotify, string sModelerName, string sInternalModel) {
            MSTrace.WriteLine(_trace, TraceEventType.Information, "RemNot: ->pvtDoNotify");

            string subject = "";
            string body;
            try {
                string nodDescription = nodNotify.Attributes["description"].Value;
                // figure whether to include modeler name & type
                bool bInclModName;
                bool bInclModType;
                // The modeler name and type are added to the subject unless the attribute is
                // exactly "false"; a missing attribute counts as true.
                XmlAttribute xaModName = nodNotify.Attributes["inclModName"];
                if (xaModName != null && (xaModName.Value == "false")) {
                    bInclModName = false;
                }
                else {
                    bInclModName = true;
                }
                xaModName = nodNotify.Attributes["inclModType"];
                if (xaModName != null && (xaModName.Value == "false")) {
                    bInclModType = false;
                }
                else {
                    bInclModType = true;
                }
                // build the subject line
                StringBuilder sbSubject = new StringBuilder();
                // For example, prefix "MS", modeler "Lab1" and description "Went idle" give "MS:
                // Lab1 (type) - Went idle". With both labels turned off the result is "MS: Went
                // idle".
                sbSubject.AppendFormat("{0}:", _objNotify.Settings.SubjectPrefix);
                if (bInclModName) {
                    sbSubject.AppendFormat(" {0}", sModelerName);
                }
                if (bInclModType) {
                    sbSubject.AppendFormat(" ({0})", Modeler.DisplayTypeFromInternalMType(sInternalModel));
                }
                string strSub = sbSubject.ToString();
                // A trailing colon means no name or type was added, so only a space separates the
                // prefix from the description.
                if (strSub.Substring(strSub.Length - 1, 1) == ":")    // if we have no modeler labels so far, don't add a dash
                {
                    sbSubject.Append(" ");
                }
                else {
                    sbSubject.Append(" - ");
                }
                sbSubject.AppendFormat("{0}", nodDescription);

                // optional status value to append to subject line
                XmlNode nodSubAttr = nodNotify.SelectSingleNode("SubjectAttribute");
                if (nodSubAttr != null) {
                    string elem = nodSubAttr.Attributes["element"].Value;
                    string attr = nodSubAttr.Attributes["attribute"].Value;
                    string label = nodSubAttr.Attributes["label"].Value;
                    // The value comes from the new status. When TransStatus is set, modelerState
                    // values are passed through it before being shown.
                    string val = xdNew.SelectSingleNode(string.Format("/Status/{0}", elem)).Attributes[attr].Value;
                    if ((attr == "modelerState") && (Settings.TransStatus != null)) {
                        val = Settings.TransStatus(val);
                    }
                    sbSubject.AppendFormat(", {0}={1}", label, val);
                }

                // The subject is assigned only here, so an exception before this point leaves it
                // empty and the catch uses the exception subject.
                subject = sbSubject.ToString();

                // build the mail message
                StringWriter sw = new StringWriter();
                // Each BodyLine is either literal text, a key-driven line, or an element/attribute
                // lookup; text takes priority over key, and a line with neither is a lookup.
                foreach (XmlNode nodBodyLine in nodNotify.SelectNodes("Body/BodyLine")) {
                    bool bDoThisLine = true;
                    XmlAttribute xaText = nodBodyLine.Attributes["text"];
                    XmlAttribute xaKey = nodBodyLine.Attributes["key"];
                    if (xaText != null) {
                        // A literal backslash-n in the config text becomes a real line break.
                        // Every written line ends with two spaces.
                        string s = xaText.Value.Replace("\\n", Environment.NewLine);
                        sw.WriteLine(string.Format("{0}  ", s));
                        bDoThisLine = false;
                    }
                    else if (xaKey != null) {
                        // The time keys write the current local time and skip the lookup.
                        // "ifexplerror" turns the lookup back on only when needed.
                        bDoThisLine = false;
                        string key = xaKey.Value;
                        string label = nodBodyLine.Attributes["label"].Value;
                        if ((key == "currtime-short") || (key == "currtime")) {
                            sw.WriteLine("{0}{1} {2}  ", label, DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
                        }
                        else if (key == "currtime-long") {
                            sw.WriteLine("{0}{1} {2}  ", label, DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                        }
                        else if (key == "ifexplerror") {
                            // only output this line if there is an error/warning explanation string
                            string sExplType = xdNew.SelectSingleNode("/Status/ExtractedStatus").Attributes["explanationType"].Value;
                            // The lookup line is written only when explanationType starts with
                            // "ERROR" or "WARNING"; otherwise continue skips it.
                            if (((sExplType.Length >= 5) && (sExplType.Substring(0, 5) == "ERROR")) ||
                                 ((sExplType.Length >= 7) && (sExplType.Substring(0, 7) == "WARNING"))
                                 ) {
                                bDoThisLine = true;
                            }
                            else {
                                // no error line to include, read on...
                                continue;
                            }
                        }
                    }
                    if (bDoThisLine) {
                        XmlDocument xd;
                        // Values come from the new status unless oldnew is exactly "old".
                        XmlAttribute xaOldNew = nodBodyLine.Attributes["oldnew"];
                        if ((xaOldNew != null) && (xaOldNew.Value == "old")) {
                            xd = xdOld;
                        }
                        else {
                            xd = xdNew;
                        }
                        string elem = nodBodyLine.Attributes["element"].Value;
                        string attr = nodBodyLine.Attributes["attribute"].Value;
                        string label = nodBodyLine.Attributes["label"].Value;
                        string val = xd.SelectSingleNode(string.Format("/Status/{0}", elem)).Attributes[attr].Value;
                        if ((attr == "modelerState") && (Settings.TransStatus != null)) {
                            val = Settings.TransStatus(val);
                        }
                        // maybe modify format
                        XmlAttribute xaFormat = nodBodyLine.Attributes["format"];
                        if (xaFormat != null) {
                            string format = xaFormat.Value;
                            // A format value shorter than nine characters makes Substring throw,
                            // and the whole body is replaced by the exception text.
                            if ((xaFormat != null) && (xaFormat.Value.Substring(0, 9) == "datetime-")) {
                                // The "T" between date and time is replaced by a space before
                                // invariant parsing. Any datetime- format other than
                                // "datetime-long" gives the short date and time.
                                DateTime dt = DateTime.Parse(val.Replace('T', ' '), CultureInfo.InvariantCulture);
                                if (format == "datetime-long") {
                                    val = string.Format("{0} {1}", dt.ToLongDateString(), dt.ToLongTimeString());
                                }
                                else {
                                    val = string.Format("{0} {1}", dt.ToShortDateString(), dt.ToShortTimeString());
                                }
                            }
                            else if ((xaFormat != null) && (xaFormat.Value.Substring(0, 5) == "time-") && format == "time-hourmin") {
                                // Splits at the first colon: "3:45" passes "3" and "45" to the
                                // TimeHourMin resource format. A value with no colon, or one
                                // starting with a colon, is left unchanged.
                                int ix = val.IndexOf(":");
                                if (ix > 0) {
                                    val = string.Format(Resources.TimeHourMin, val.Substring(0, ix), val.Substring(ix + 1, val.Length - ix - 1));
                                }
                            }
                        }
                        sw.WriteLine("{0}{1}  ", label, val);
                    }
                }

                // The finished text becomes the body only when every line was built without an
                // exception.
                body = sw.ToString();
            }
            catch (Exception e) {
                // Keeps a subject that was already built, so the mail still shows which rule fired
                // even though the body failed.
                if (subject == "") {
                    subject = string.Format("* Remote Notify EXCEPTION * ");
                }
                body = string.Format("** Exception while constructing message body: [{0}]", e.Message);
            }

            // send message
            try {
                MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("RemNot: Send notification, body: <<{0}>>", body));
                // The false flag means sending still requires full configuration, which
                // ModelerStatus has already checked.
                _objNotify.SendMessage(subject, body, false);
            }
            catch (Exception e) {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("** Exception trying to send remote notify message, [{0}]", e.Message));
            }
        }


        /// <summary>
        /// Sends a subject-only mail saying the modeler answers again. The static IsCatEx flag
        /// picks which of two resource texts is used.
        /// </summary>
        private void pvtDoNotifyReconnect(string sModelerName, string sInternalModel) {
            string subject = "";
            string body;
            try {
                StringBuilder sbSubject = new StringBuilder();
                // Equals(true) boxes the comparison but gives the same result as testing the flag
                // directly.
                if (NotifySettings.IsCatEx.Equals(true)) {
                    sbSubject.AppendFormat("{0}: {1} - {2}", _objNotify.Settings.SubjectPrefix, sModelerName, Resources.EMailSubjectResumed);
                }
                else {
                    sbSubject.AppendFormat("{0}: {1} - {2}", _objNotify.Settings.SubjectPrefix, sModelerName, Resources.EMailSubjectResumedFdmcc);
                }
                subject = sbSubject.ToString();
                body = "";
            }
            catch (Exception e) {
                if (subject == "") {
                    subject = string.Format("* Remote Notify EXCEPTION * ");
                }
                body = string.Format("** Exception while constructing message body: [{0}]", e.Message);
            }

            // send message
            try {
                // Exceptions from SendMessage are only traced, so a failed resumed mail does not
                // reach ModelerStatus.
                _objNotify.SendMessage(subject, body, false);
            }
            catch (Exception e) {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("** Exception trying to send remote notify message, [{0}]", e.Message));
            }
        }


        /// <summary>
        /// Sends the not-responding mail. The subject text is chosen by IsCatEx like the reconnect
        /// mail, and the body reports when the failure was first seen.
        /// </summary>
        private void pvtDoNotifyDisconnect(string sModelerName, string sInternalModel, DateTime datFirstDisconnect) {
            string subject = "";
            string body;
            try {
                StringBuilder sbSubject = new StringBuilder();
                if (NotifySettings.IsCatEx.Equals(true)) {
                    sbSubject.AppendFormat("{0}: {1} - {2}", _objNotify.Settings.SubjectPrefix, sModelerName, Resources.EMailSubjectNotResponding);
                }
                else {
                    sbSubject.AppendFormat("{0}: {1} - {2}", _objNotify.Settings.SubjectPrefix, sModelerName, Resources.EMailSubjectNotRespondingFdmcc);
                }
                subject = sbSubject.ToString();
                StringBuilder sbBody = new StringBuilder();
                // The time is formatted with the current culture's default DateTime text.
                sbBody.AppendFormat(Resources.EMailFirstDisconnect, datFirstDisconnect.ToString());
                body = sbBody.ToString();
            }
            catch (Exception e) {
                if (subject == "") {
                    subject = string.Format("* Remote Notify EXCEPTION * ");
                }
                body = string.Format("** Exception while constructing message body: [{0}]", e.Message);
            }

            // send message
            try {
                _objNotify.SendMessage(subject, body, false);
            }
            catch (Exception e) {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("** Exception trying to send remote notify message, [{0}]", e.Message));
            }
        }

        /// <summary>
        /// UnicodeEncoding with default settings gives UTF-16 little-endian bytes with no
        /// byte-order mark, two bytes for each character in the Basic Multilingual Plane.
        /// </summary>
        private static byte[] ConvertStringToByteArray(string stringToConvert) {
            return new UnicodeEncoding().GetBytes(stringToConvert);
        }
    }
}

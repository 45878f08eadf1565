using System;
using System.Collections.Specialized;

namespace commonnet
{
    /// <summary>
    /// Status-notification (e-mail) settings of the modeler view, saved with the user's settings
    /// (BinaryFormatter), so it must stay serializable. EMailRecipients maps an address to the
    /// kinds of notice it gets.
    /// </summary>
    [Serializable]
    public class StatusNotifySettings
    {
        private string _smtpServer = "";
        private string _fromEmail = "";
        private bool _enabled = false;
        private NameValueCollection _eMailRecipients = new NameValueCollection();
        private StringCollection _modelers = new StringCollection();

        public string SMTPServer
        {
            get { return _smtpServer; }
            set { _smtpServer = value; }
        }

        public string FromEmail
        {
            get { return _fromEmail; }
            set { _fromEmail = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public NameValueCollection EMailRecipients
        {
            get { return _eMailRecipients; }
            set { _eMailRecipients = value; }
        }

        public StringCollection Modelers
        {
            get { return _modelers; }
            set { _modelers = value; }
        }
    }
}

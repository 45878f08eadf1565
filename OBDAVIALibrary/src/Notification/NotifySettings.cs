using System;
using System.Xml;
using commonnet;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library.Notification
{
    /// <summary>
    /// The OBDAVIA server's notification settings, kept in the database as one XML document
    /// (NotifyDB): its StatusNotifySettings hold the e-mail status notices. The document is
    /// &lt;NotifySettings&gt;&lt;StatusNotifySettings Enabled=".." SMTPServer=".." FromEmail=".."&gt;
    /// with &lt;Recipient Address=".." Notices=".."/&gt; and &lt;Modeler Name=".."/&gt; children.
    /// </summary>
    public class NotifySettings
    {
        private StatusNotifySettings statusNotifySettings;

        /// <summary>Null when no status notification settings were saved.</summary>
        public StatusNotifySettings StatusNotifySettings
        {
            get { return statusNotifySettings; }
        }

        public static NotifySettings GetNotifySettings()
        {
            NotifySettings settings = new NotifySettings();
            if (!Database.UseDB)
                return settings;
            string xml = NotifyDB.GetNotifySettings();
            if (!string.IsNullOrEmpty(xml))
                settings.statusNotifySettings = ReadStatusNotifySettings(xml);
            return settings;
        }

        private static StatusNotifySettings ReadStatusNotifySettings(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement element = doc.SelectSingleNode("//StatusNotifySettings") as XmlElement;
            if (element == null)
                return null;

            StatusNotifySettings status = new StatusNotifySettings();
            status.Enabled = string.Equals(element.GetAttribute("Enabled"), "true", StringComparison.OrdinalIgnoreCase);
            status.SMTPServer = element.GetAttribute("SMTPServer");
            status.FromEmail = element.GetAttribute("FromEmail");
            foreach (XmlElement recipient in element.SelectNodes("Recipient"))
                status.EMailRecipients.Add(recipient.GetAttribute("Address"), recipient.GetAttribute("Notices"));
            foreach (XmlElement modeler in element.SelectNodes("Modeler"))
                status.Modelers.Add(modeler.GetAttribute("Name"));
            return status;
        }
    }
}

/*
 * Sends a test notification with the given subject, message and notify settings through the model
 * server, and carries back any error text in ErrorString after execution.
 */
using System;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class TestNotifyCommand : CommandBase<TestNotifyCommand>
  {
    string subject;
    string message;
    commonnet.StatusNotifySettings settings;
    string errorString;

    public TestNotifyCommand(string sSubject, string sMessage, commonnet.StatusNotifySettings settings, ref string ErrorString)
    {
      this.subject = sSubject;
      this.message = sMessage;
      this.settings = settings;
      // The ref argument is only copied; the send's error comes back through ErrorString.
      this.errorString = ErrorString;
    }

    public string ErrorString
    {
      get { return errorString; }
    }

    protected override void DataPortal_Execute()
    {
      // Passing the field by ref lets TestNotify replace the initial text; if it leaves the field
      // alone, ErrorString returns what the constructor was given.
      ModelServerMgr.Instance.TestNotify(this.subject, this.message,
        this.settings, ref this.errorString);
    }
  }
}

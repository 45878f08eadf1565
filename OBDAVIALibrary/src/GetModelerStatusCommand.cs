/*
 * Fetches a modeler's status from the database and records when modeler.setup was last written.
 * The status result and the timestamp are kept in fields for the caller to read after execution.
 */
using System;
using System.Data.SqlClient;
using ModelServerTypes;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class GetModelerStatusCommand : CommandBase<GetModelerStatusCommand>
  {
    private Modeler modeler;
    private bool statusUpdated = false;
    /// <summary>
    /// Stays DateTime.MinValue when modeler.setup is missing or empty, which is how callers can
    /// tell that no usable timestamp was found.
    /// </summary>
    private DateTime modelerSetupLastModified = System.DateTime.MinValue;

    public GetModelerStatusCommand(Modeler modeler)
    {
      this.modeler = modeler;
    }

    public Modeler Modeler
    {
      get { return modeler; }
    }

    public bool StatusUpdated
    {
      get { return statusUpdated; }
    }

    public DateTime ModelerSetupLastModified
    {
      get { return modelerSetupLastModified; }
    }

    protected override void DataPortal_Execute()
    {
      statusUpdated = ModelerDB.GetModelerStatus(modeler);
      System.IO.FileInfo modelerSetup = new System.IO.FileInfo(ModelServerMgr.Instance.StrataDataDir + @"\modelers\modeler.setup");
      if (modelerSetup.Exists && modelerSetup.Length > 0)
      {
        modelerSetupLastModified = modelerSetup.LastWriteTime;
      }
    }
  }
}

/*
 * Removes one modeler, matched by name, from the modeler.setup file and cleans up what depends on
 * it. On the first match the entry is removed and the file is saved. When a database is in use,
 * jobs not yet queued for that modeler are then deleted through a stored procedure. The model
 * server is reset, and group memberships are fetched so the modeler's membership can be found,
 * deleted and saved. If no entry matches, nothing is changed and an exception is thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ModelServerTypes;
using Csla;
using OBDAVIA.Library.Data;
using System.Management;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class DeleteModelerCommand : CommandBase<DeleteModelerCommand>
  {
    private Modeler modeler;

    public DeleteModelerCommand(Modeler modeler)
    {
      this.modeler = modeler;
    }

    /// <summary>
    /// Returns without doing anything when the database is not in use, so the deletion still goes
    /// ahead without one; otherwise one stored procedure call passes the modeler name as a
    /// 200-character NVARCHAR parameter.
    /// </summary>
    private void DeleteUnqueuedJobs()
    {
      if (!Database.UseDB)
      {
        return;
      }

      Database db = new Database();

      SqlParameter[] sqlParms = new SqlParameter[]
                                  {
                                    Database.MakeInParam("@ModelerName", SqlDbType.NVarChar, 200, modeler.Name)
                                  };

      db.RunProc("DeleteUnqueuedJobsForModeler", sqlParms);
    }

    protected override void DataPortal_Execute()
    {
      string sFilePath = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
      if (!System.IO.File.Exists(sFilePath))
      {
        throw (new Exception("No modeler.setup found."));
      }

      ModelerSetupCollection list = new ModelerSetupCollection(sFilePath);
      ModelersByName modelers = list.ModelerList;

      bool bFoundIt = false;
      for (int i = 0; i < modelers.Count; ++i)
      {
        ModelServerTypes.Modeler thismodeler = modelers.GetByIndex(i);
        // Matches on name only, so the entry removed is the one whose membership is looked up
        // below by the given name.
        if (thismodeler.Name == modeler.Name)
        {
          // The loop breaks right after the removal, so the shifted indexes are never read.
          modelers.RemoveAt(i);
          list.SaveModelerList(sFilePath);
          DeleteUnqueuedJobs();
          ModelServerMgr.Instance.ResetModelServer();
          ModelerGroupMgr.Instance.GetModelerGroupMemberships(true);
          ModelerGroupMembership ModelerGroupMembership = ModelerGroupMgr.Instance.GetModelerGroupMembershipForModeler(modeler.Name);
          ModelerGroupMgr.Instance.DeleteModelerGroupMembership(ModelerGroupMembership);
          ModelerGroupMgr.Instance.SaveModelerGroupMemberships();
          bFoundIt = true;
          break;
        }
      }
      if (!bFoundIt)
      {
        throw (new Exception("Modeler not found."));
      }
    }
  }
}

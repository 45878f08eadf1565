/*
 * Edits one modeler in modeler.setup, refusing to save when the edit would give two entries the
 * same name or IP address. The entry matching the old name is changed in the loaded list. The
 * whole list is then counted for the new name and new IP, and the results are left in the
 * duplicate flags for the caller to read after execution. Only when neither value is duplicated
 * are the file saved, job history and group membership renamed, and the model server reset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using ModelServerTypes;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class EditModelerCommand : CommandBase<EditModelerCommand>
  {
    private Modeler oldModeler;
    private Modeler newModeler;
    /// <summary>
    /// Set only by DataPortal_Execute; a count above one means another entry shares the value,
    /// since the edited entry itself always matches.
    /// </summary>
    private bool duplicateNameExists = false;
    private bool duplicateIPExists = false;

    public EditModelerCommand(Modeler oldModeler, Modeler newModeler)
    {
      this.oldModeler = oldModeler;
      this.newModeler = newModeler;
    }

    public bool DuplicateModelerExists
    {
      get { return duplicateNameExists || duplicateIPExists; }
    }

    public bool DuplicateNameExists
    {
      get { return duplicateNameExists; }
    }

    public bool DuplicateIPExists
    {
      get { return duplicateIPExists; }
    }

    private void UpdateHistoryForModelerChange()
    {
      if (!Database.UseDB)
      {
        return;
      }
      Database db = new Database();

      SqlParameter[] sqlParms = new SqlParameter[]
                                  {
                                    Database.MakeInParam("@origModelerName", SqlDbType.NVarChar, 200, oldModeler.Name),
                                    Database.MakeInParam("@newModelername", SqlDbType.NVarChar, 200, newModeler.Name)
                                  };

      db.RunProc("UpdateHistoryForModelerChange", sqlParms);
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
        ModelServerTypes.Modeler modeler = modelers.GetByIndex(i);
        // Found by the old name; if it is absent, the exception below is thrown before any count
        // or save.
        if (oldModeler.Name == modeler.Name)
        {
          modeler.Name = newModeler.Name;
          modeler.Location = newModeler.Location;
          modeler.IPAddress = newModeler.IPAddress;
          modeler.InternalModel = newModeler.InternalType;
          modeler.UDN = newModeler.UDN;
          bFoundIt = true;
          break;
        }
      }
      if (!bFoundIt)
      {
        throw (new Exception("Modeler not found."));
      }
      int nameCount = 0;
      int ipCount = 0;
      // Counts after the edit, so the edited entry adds one to each count. Example: if one other
      // modeler already has the new IP, ipCount is 2 and nothing is saved; keeping the same name
      // gives nameCount 1 and no name duplicate.
      for (int i = 0; i < modelers.Count; ++i)
      {
        ModelServerTypes.Modeler modeler = modelers.GetByIndex(i);
        if (newModeler.Name == modeler.Name)
        {
          nameCount++;
        }
        if (newModeler.IPAddress == modeler.IPAddress)
        {
          ipCount++;
        }
      }
      duplicateNameExists = (nameCount > 1);
      duplicateIPExists = (ipCount > 1);

      // When a duplicate is found the change stays in the in-memory list only and no exception is
      // raised, so callers must check DuplicateModelerExists.
      if (!DuplicateModelerExists)
      {
        list.SaveModelerList(sFilePath);
        UpdateHistoryForModelerChange();
        ModelerGroupMgr.Instance.GetModelerGroupMemberships(true);
        // Memberships are fetched before this lookup, which still uses the old name because the
        // membership has not been renamed yet.
        ModelerGroupMgr.Instance.GetModelerGroupMembershipForModeler(oldModeler.Name).ModelerName = newModeler.Name;
        ModelerGroupMgr.Instance.SaveModelerGroupMemberships();
        ModelServerMgr.Instance.ResetModelServer();
      }
    }

  }
}

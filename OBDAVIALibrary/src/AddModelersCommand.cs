/*
 * Adds a batch of modelers to the modeler.setup file under the data directory, then refreshes the
 * model server and flags each new modeler for update. Each incoming modeler is copied field by
 * field into a new setup record, added to the name-keyed list and given membership in group 1. The
 * file is saved once after the loop and the server is reset. Only after that is each name marked
 * as needing update.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using ModelServerTypes;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
  [Serializable()]
  internal class AddModelersCommand : CommandBase<AddModelersCommand>
  {
    private List<Modeler> addModelers;

    public AddModelersCommand(List<Modeler> addModelers)
    {
      this.addModelers = addModelers;
    }

    protected override void DataPortal_Execute()
    {
      // Fails before anything is changed when the setup file is absent; the file is not created
      // here.
      string sFilePath = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
      if (!System.IO.File.Exists(sFilePath))
      {
        throw (new Exception("No modeler.setup found."));
      }

      ModelerSetupCollection list = new ModelerSetupCollection(sFilePath);
      ModelersByName modelers = list.ModelerList;

      foreach (Modeler inModeler in addModelers)
      {
        ModelServerTypes.Modeler modeler = new ModelServerTypes.Modeler();
        modeler.Name = inModeler.Name;
        modeler.Location = inModeler.Location;
        modeler.IPAddress = inModeler.IPAddress;
        modeler.InternalModel = inModeler.InternalType;
        modeler.UDN = inModeler.UDN;
        modelers.Add(modeler);
        // Membership is added per modeler inside the loop, before the setup file is saved.
        ModelerGroupMgr.Instance.AddModelerGroupMembership(inModeler.Name, 1);
      }

      list.SaveModelerList(sFilePath);
      ModelServerMgr.Instance.ResetModelServer();
      //tell command processor there is work to do.
      foreach (Modeler inModeler in addModelers)
      {
        ModelerDB.ModelerNeedsUpdate(inModeler.Name);
      }
    }
  }
}

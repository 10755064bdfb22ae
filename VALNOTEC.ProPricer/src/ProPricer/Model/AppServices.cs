/*
 * Stores and reads named byte blobs on the server, either shared or scoped to the current user,
 * and also runs material lookups. Each public data method forwards to a private overload that
 * takes a user id: null for shared data, or the current user's id. Each private overload builds a
 * ServerCommand, runs it through the owning Workspace's DataManager and, where there is one, reads
 * the command's Result. Names are checked before any command is sent.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;


namespace VALNOTEC.ProPricer.Model
{
  public sealed class AppServices
  {
    /// <summary>
    /// Owning workspace; every call goes through its DataManager, and the user-scoped methods read
    /// its CurrentUser.
    /// </summary>
    private Workspace parent;

    internal AppServices(Workspace parent)
    {
      this.parent = parent;
    }

    public IEnumerable<String> GetDataNameList(String prefix)
    {
      return GetDataNameList(null, prefix);
    }

    public Byte[] GetData(String name)
    {
      return GetData(null, name);
    }

    public void SaveData(String name, Byte[] data)
    {
      SaveData(null, name, data);
    }

    public void DeleteData(String prefix)
    {
      DeleteData(null, prefix);
    }

    /// <summary>
    /// The user id is read from parent.CurrentUser at each call, so these methods follow whichever
    /// user is current at that moment.
    /// </summary>
    public IEnumerable<String> GetUserDataNameList(String prefix)
    {
      return GetDataNameList(parent.CurrentUser.Id, prefix);
    }

    public Byte[] GetUserData(String name)
    {
      return GetData(parent.CurrentUser.Id, name);
    }

    public void SaveUserData(String name, Byte[] data)
    {
      SaveData(parent.CurrentUser.Id, name, data);
    }

    public void DeleteUserData(String prefix)
    {
      DeleteData(parent.CurrentUser.Id, prefix);
    }

    private IEnumerable<String> GetDataNameList(EntityId? userId, String prefix)
    {
      // A null prefix is sent as an empty string.
      var query = new ServerCommand.GetCustomDataList(userId, prefix ?? String.Empty);
      parent.DataManager.ExecuteServerCommand(query);
      // A null Result is replaced by an empty array, so callers can always enumerate the list.
      return query.Result ?? VALNOTEC.Core.Array<String>.Empty;
    }

    private Byte[] GetData(EntityId? userId, String name)
    {
      EnsureValidName(name);

      var query = new ServerCommand.GetCustomData(userId, name);
      parent.DataManager.ExecuteServerCommand(query);
      // Unlike the name list, Result is returned as it is, with no empty substitute.
      return query.Result;
    }

    private void SaveData(EntityId? userId, String name, Byte[] data)
    {
      EnsureValidName(name);

      // Checked after the name, so a null name is reported before a null data argument.
      if (data == null)
        throw new ArgumentNullException("data");

      parent.DataManager.ExecuteServerCommand(new ServerCommand.SaveCustomData(userId, name, data));
    }

    private void DeleteData(EntityId? userId, String prefix)
    {
      // Deletion works by prefix, not by exact name; a null prefix is sent as an empty string.
      parent.DataManager.ExecuteServerCommand(new ServerCommand.DeleteCustomData(userId, prefix ?? String.Empty));
    }

    private static void EnsureValidName(String name)
    {
      if (name == null)
        throw new ArgumentNullException("name");
    }

    public DequeBuffer<FindMaterialData> FindMaterial(String materialName, IMaterial material, MaterialCostSourceType? costSourceType,
      String costName, String costRevision, Double? baseUnitCost)
    {
      // Only the material's id is sent to the server, not the object itself.
      EntityId? materialId = CoreComponent.SafeGetId(material);

      var query = new ServerCommand.FindMaterialsInfo(materialName, materialId, costSourceType, costName, costRevision, baseUnitCost);

      // The typed overload returns the result container, and only its Items buffer is handed back
      // to the caller.
      return parent.DataManager.ExecuteServerCommand<DataContainer<FindMaterialData>>(query).Items;
    }
  }
}

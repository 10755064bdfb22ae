/*
 * Carries one material search result as an IDataUnit: a proposal's id, name, version and
 * description, the library and material ids, the material name, a start and end date and a
 * contract type, written and read as ten fields in one fixed sequence.
 */
using System;
namespace VALNOTEC.ProPricer.Data.Core
{
  public struct FindMaterialData: IDataUnit
  {
    /// <summary>
    /// Reads in exactly the order WriteContent writes; reordering either method alone misaligns
    /// every later field.
    /// </summary>
    void IDataUnit.ReadContent(DataUnitReader reader)
    {
      reader.Read(out ProposalId);
      reader.Read(out ProposalName);
      reader.Read(out ProposalVersion);
      reader.Read(out ProposalDescription);
      reader.Read(out LibraryId);
      reader.Read(out MaterialId);
      reader.Read(out MaterialName);      
      reader.Read(out this.StartDate);
      reader.Read(out this.EndDate);
      reader.Read(out this.ContractType);
    }
    void IDataUnit.WriteContent(DataUnitWriter writer)
    {
      writer.Write(ProposalId);
      writer.Write(ProposalName);
      writer.Write(ProposalVersion);
      writer.Write(ProposalDescription);
      writer.Write(LibraryId);
      writer.Write(MaterialId);
      writer.Write(MaterialName);      
      writer.Write(this.StartDate);
      writer.Write(this.EndDate);
      writer.Write(this.ContractType);
    }

    public EntityId ProposalId;
    public Text ProposalName;
    public Text ProposalVersion;
    public NText ProposalDescription;
    public EntityId? LibraryId;
    public EntityId? MaterialId;
    public Text MaterialName;    
    public DateTime StartDate;
    public DateTime EndDate;
    public ContractType ContractType;    
  }
}

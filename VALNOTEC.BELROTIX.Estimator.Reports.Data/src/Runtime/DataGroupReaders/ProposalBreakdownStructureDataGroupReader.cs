/*
 * Turns proposal breakdown structure entries into report field values and group keys. Each entry
 * is tied to its proposal through its ProposalId, matched against the proposal's Id. ReadValue
 * maps a field name to one property and returns Undetermined for names it does not know. The
 * parent-name field looks up sibling entries in the data the reader context holds for this group,
 * which it reads as a lookup keyed by proposal id.
 */
using System.Linq;

using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    public class ProposalBreakdownStructureDataGroupReader
        : EstimatorChildKeyCollectionDataGroupReader<ProposalBreakdownStructure, Proposal, SharedKernel.ValueObjects.EntityId>
    {
        public ProposalBreakdownStructureDataGroupReader(DataGroup group) : base(group)
        {
        }
        protected override DataValue ReadValue(DataField field, ProposalBreakdownStructure source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "PBSName":
                    return source.Name;
                case "PBSDescription":
                    return source.Description;
                case "PBSSOW":
                    var sow = source.SOW;
                    // A missing scope of work reads as Empty rather than as a null value.
                    return sow == null ? DataValue.Empty : sow;
                case "PBSParent":
                    if (!source.ParentId.HasValue)
                    {
                        return DataValue.Empty;
                    }

                    // The group's data must be stored as a lookup from proposal id to entries; in
                    // any other shape the cast yields null and the parent reads as Empty.
                    var list = (dataReaderContext.GetData(Group) as ILookup<SharedKernel.ValueObjects.EntityId, ProposalBreakdownStructure>);
                    if (list == null)
                    {
                        return DataValue.Empty;
                    }

                    // The parent is searched only among entries of the same proposal, so a parent
                    // id with no match there gives Empty.
                    var parent = list[source.ProposalId].FirstOrDefault(p => p.Id == source.ParentId.Value);
                    return parent == null ? DataValue.Empty : parent.Name;
                default:
                    break;
            }

            return DataValue.Undetermined;
        }

        protected override GroupKey CreateKeyCore(ProposalBreakdownStructure source, EstimatorDataRuntimeContext context)
        {
            // Entries are keyed by name alone, so two entries with the same name get keys with the
            // same name.
            return new NameGroupKey(source.Name.ToString());
        }

        protected override SharedKernel.ValueObjects.EntityId GetParentKey(ProposalBreakdownStructure data)
        {
            return data.ProposalId;
        }

        protected override SharedKernel.ValueObjects.EntityId GetParentKey(Proposal data, IDataReaderContext readerContext)
        {
            return data.Id;
        }
    }
}

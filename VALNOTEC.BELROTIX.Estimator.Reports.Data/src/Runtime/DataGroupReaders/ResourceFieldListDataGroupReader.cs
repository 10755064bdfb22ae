/*
 * Supplies the rows of the "ResourceFieldList" report data group. Each row is a ResourceField. The
 * list starts with seven fixed entity fields built in code, and the fields from the
 * "ResourceFieldDefinition" data loader are appended after them. ReadValue maps report field names
 * to properties of one row. CreateKeyCore groups rows by proposal and name.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Source;
using static VALNOTEC.BELROTIX.Estimator.Reports.ReportItemDefinitions;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime.DataGroupReaders
{
    /// <summary>
    /// The report engine finds this reader by the group name "ResourceFieldList".
    /// </summary>
    [VALNOTEC.BELROTIX.Reports.Data.Runtime.DataGroupReaderNameAttribute("ResourceFieldList")]
    public class ResourceFieldListDataGroupReader : EstimatorDataGroupReader<global::VALNOTEC.BELROTIX.Estimator.Reports.Data.Model.ResourceField>
    {
        public ResourceFieldListDataGroupReader(global::VALNOTEC.BELROTIX.Reports.Data.Runtime.DataGroup group)
            : base(group)
        {
        }

        /// <summary>
        /// Returns Empty for a null row and Undetermined for any field name not listed, so callers
        /// can tell "no row" from "not this reader's field".
        /// </summary>
        protected override DataValue ReadValue(
            DataField field,
            ResourceField source,
            IDataReaderContext dataReaderContext,
            EstimatorDataRuntimeContext context)
        {
            if (source == null)
            {
                return DataValue.Empty;
            }

            switch (field.Name)
            {
                case "ResourceFieldKey":
                    // Ids, proposal ids and types are turned into strings, while names and
                    // positions are returned as they are.
                    return source.Id.ToString();
                case "ResourceFieldName":
                    return source.Name;
                case "ResourceFieldPosition":
                    return source.Position;
                case "ResourceFieldProposalId":
                    return source.ProposalId.ToString();
                case "ResourceFieldType":
                    return source.Type.ToString();
            }

            return DataValue.Undetermined;
        }

        /// <summary>
        /// Builds the group data in a fixed order. First come the seven built-in fields: Type,
        /// Resource, Class, Indirect Pool, Rate Band, Source Type and Accounting Calendar. Each has
        /// an Id and a position from the shared constants, an empty ProposalId and the Entity type.
        /// After them come the fields returned by the base loader. For example, if the loader
        /// returns three fields, the result has ten rows, and the loaded fields are at indexes 7 to
        /// 9.
        /// </summary>
        protected override async Task<object> GetDataFromSourceCore(EstimatorDataRuntimeContext context)
        {
            var result = new List<ResourceField>()
            {
                new ResourceField()
                {
                    // The built-in fields carry Guid.Empty as their ProposalId, so no proposal
                    // owns them.
                    Id = Fields.ResourceFieldTypeId,
                    Name = "Type",
                    Position = DataConsts.ResourceField.ResourceTypePosition,
                    ProposalId = Guid.Empty,
                    Type = ResourceFieldType.Entity
                },
                new ResourceField()
                {
                    Id = Fields.ResourceFieldResourceId,
                    Name = "Resource",
                    Position = DataConsts.ResourceField.ResourceNamePosition,
                    ProposalId = Guid.Empty,
                    Type = ResourceFieldType.Entity
                },
                new ResourceField
                {
                    Id = Fields.ResourceFieldClassId,
                    Name = "Class",
                    Position = DataConsts.ResourceField.ResourceClassPosition,
                    ProposalId = Guid.Empty,
                    Type =ResourceFieldType.Entity
                },
                new ResourceField()
                {
                    Id = Fields.ResourceFieldIndirectPoolId,
                    Name = "Indirect Pool",
                    Position = DataConsts.ResourceField.BurdenPoolPosition,
                    ProposalId = Guid.Empty,
                    Type =ResourceFieldType.Entity
                },
                new ResourceField()
                {
                    Id = Fields.ResourceFieldRateBandId,
                    Name = "Rate Band",
                    Position = DataConsts.ResourceField.RateBandPosition,
                    ProposalId = Guid.Empty,
                    Type =ResourceFieldType.Entity
                },
                new ResourceField()
                {
                    Id = Fields.ResourceFieldSourceTypeId,
                    Name = "Source Type",
                    Position = DataConsts.ResourceField.SourceTypePosition,
                    ProposalId = Guid.Empty,
                    Type= ResourceFieldType.Entity
                },
                new ResourceField
                {
                    Id = Fields.ResourceFieldAccountingCalendarId,
                    Name = "Accounting Calendar",
                    Position = DataConsts.ResourceField.AccountingCalendarPosition,
                    ProposalId = Guid.Empty,
                    Type = ResourceFieldType.Entity
                },
               };
            // The base result is cast with "as". If the loader returns something other than
            // IEnumerable<ResourceField>, loadedFields becomes null and AddRange throws.
            var loadedFields = await base.GetDataFromSourceCore(context) as IEnumerable<ResourceField>;
            // Loaded fields go after the built-in ones, so the built-in fields always come first
            // in the list.
            result.AddRange(loadedFields);
            return result;
        }

        /// <summary>
        /// Finds the loader by its store name, "ResourceFieldDefinition". The base
        /// GetDataFromSourceCore uses this loader to fetch the proposal-defined fields.
        /// </summary>
        protected override IDataLoader GetDataLoaderCore(EstimatorDataRuntimeContext context)
        {
            return context.GetService<IDataLoaderStore>()
                .GetDataLoader("ResourceFieldDefinition");
        }

        protected override GroupKey CreateKeyCore(ResourceField source, EstimatorDataRuntimeContext context)
        {
            // The key is made from the ProposalId and the Name. All built-in fields share
            // Guid.Empty, so only their names tell them apart.
            return new ResourceFieldGroupKey(source.ProposalId, source.Name);
        }
    }
}

/*
 * Turns imported custom resource field definitions and their values into LocalResourceCustomField
 * entities for one proposal and stores them with one batch call. Each definition is checked in
 * turn against the fields already built in this call, against the resource field library, and
 * against a cap of 100 fields before its entity is created. Values are then attached by matching
 * definition id. The repository is resolved and written to only after the loop, so an exception
 * thrown while checking leaves nothing stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    /// <summary>
    /// Holds no state besides the service provider, so each Import call works only on its own local
    /// list.
    /// </summary>
    public sealed class ImportCustomResourceFieldsService : IImportCustomResourceFieldsService
    {
        // Fields
        private const byte limitCount = 100;

        // Constructors
        private readonly IServiceProvider provider;

        public ImportCustomResourceFieldsService(IServiceProvider provider)
        {
            // A null provider is rejected here so that Import can resolve the repository without
            // checking again.
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        // Public methods
        public IEnumerable<LocalResourceCustomField> Import(ImportFullProposalSharedInfo sharedInfo, EntityId proposalId, ResourceFieldLibrary resourceFieldLibrary)
        {
            // Pre-conditions
            if (sharedInfo == null) throw new ArgumentNullException(nameof(sharedInfo));
            // resourceFieldLibrary is not checked here and is used for every definition.
            if (proposalId == null) throw new ArgumentNullException(nameof(proposalId));


            // Get all values for all fields
            var fields = new List<LocalResourceCustomField>();
            // All values are read once and filtered per definition below, rather than fetched
            // again for each field.
            var allValues = sharedInfo.CustomResourceFieldValues.GetValues();
            var fieldDefinitions = sharedInfo.CustomResourceFieldDefinitions.GetDefinitions();
            // Definitions are handled in the order returned; a later definition named "Cost" after
            // an earlier "cost" throws, because the name comparison ignores case.
            foreach (var fieldDefinition in fieldDefinitions)
            {
                // Already exists a LocalResourceCustomField with current name
                if (fields.Any(f => f.Name.Value.Equals(fieldDefinition.Name, StringComparison.InvariantCultureIgnoreCase))) throw new DuplicatedCustomResourceFieldException(fieldDefinition.Name);

                // Verify that current field can be added
                if (resourceFieldLibrary.GetResourceFieldBy(new StandardName(fieldDefinition.Name)) != null) throw new CustomResourceFieldNameExistsAsSourceResourceFieldNameException(fieldDefinition.Name);

                // Limit number of custom fields
                var counter = (byte)fields.Count;
                // Count is at most 100 here, since the check throws before a 101st field, so the
                // byte cast cannot wrap; ++counter then gives a 1-based position, e.g. the first
                // field gets 1 and the hundredth gets 100.
                if (counter >= limitCount) throw new CustomResourceFieldLimitException();

                // Create LocalResourceCustomField and add to list of added fields
                var field = LocalResourceCustomField.Factory.Import(
                    new EntityId(fieldDefinition.Id),
                    proposalId,
                    fieldDefinition.Name,
                    EnumUtils.AsEnum<LocalResourceCustomFieldSortOrder>(fieldDefinition.SortOrder).Value,
                    ++counter
                    );

                // Get values for current field
                var values = allValues.Where(v => v.Definition == fieldDefinition.Id);

                // A value whose Definition matches no definition is never attached to any field.
                foreach (var value in values)
                {
                    // Create LocalResourceCustomFieldValue
                    var fieldValue = LocalResourceCustomFieldValue.Factory.Import(
                        new EntityId(value.Id),
                        new SpecialFieldValueName(value.Value),
                        new StandardText(value.Description)
                        );

                    // Add to LocalResourceCustomField Values
                    field.AddValue(fieldValue);
                }

                // Add created field
                fields.Add(field);
            }

            // Add created fields
            var fieldRepository = this.provider.GetService<ILocalResourceCustomFieldRepository>();
            // Called even when there were no definitions, in which case an empty list is passed
            // and returned.
            fieldRepository.CreateBatch(fields);

            // Post-conditions
            return fields;
        }
    }
}

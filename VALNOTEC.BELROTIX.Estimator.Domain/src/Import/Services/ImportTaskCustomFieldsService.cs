/*
 * Builds the proposal's task custom field definitions from the shared import info and saves them
 * together. Each source definition is checked against the names already built in this call and
 * against the proposal's PBS and task id names. It gets an order index equal to its position and
 * becomes either a text definition carrying its list values or a date definition. Saving happens
 * once, after the loop, so a validation exception on any definition leaves none of them stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
	/// <summary>
	/// Import service for <see cref="TaskCustomFieldDefinition"/>.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class ImportTaskCustomFieldsService : IImportTaskCustomFieldsService
	{
		private readonly IServiceProvider provider;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="provider"><see cref="IServiceProvider"/></param>
		public ImportTaskCustomFieldsService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
		}

		/// <inheritdoc />
		public IEnumerable<TaskCustomFieldDefinition> Import(ImportFullProposalSharedInfo sharedInfo, EntityId proposalId, ProposalGeneralInfo generalInfo)
		{
			if (sharedInfo == null)
			{
				throw new ArgumentNullException(nameof(sharedInfo));
			}

			if (proposalId == null)
			{
				throw new ArgumentNullException(nameof(proposalId));
			}

			var fieldDefinitions = new List<TaskCustomFieldDefinition>();

			CustomTaskFieldValueInfoCollection fieldValues = sharedInfo.TaskFieldValues;

			// Values for all definitions are read once and filtered per definition below. A value
			// whose Definition matches no definition id is never imported.
			CustomTaskFieldValueInfo[] values = fieldValues.GetValues();
			CustomTaskFieldDefinitionInfo[] definitions = sharedInfo.TaskFieldDefinitions.GetDefinitions();

			foreach (CustomTaskFieldDefinitionInfo fieldDefinition in definitions)
			{
				TaskCustomFieldDefinition field = null;

				var fieldDefinitionId = new EntityId(fieldDefinition.Id);
				var newName = new TaskCustomFieldName(fieldDefinition.Name);
				TaskCustomFieldDataType? dataType = EnumUtils.AsEnum<TaskCustomFieldDataType>(fieldDefinition.DataType);
				bool newRequired = fieldDefinition.Required;

				// Only names built earlier in this call are compared, so of two definitions with
				// the same name the second one throws.
				if (fieldDefinitions.Any(f => f.Name == newName))
				{
					throw new DuplicatedCustomTaskFieldException(newName);
				}

				// This check ignores case, so a field named "pbs" clashes with a PBS name of
				// "PBS". The task id check below works the same way.
				if (generalInfo.PBSName.Value.Equals(newName.Value, StringComparison.OrdinalIgnoreCase))
				{
					throw new CustomTaskFieldNameExistsAsPBSNameException(newName);
				}

				if (generalInfo.TaskIdName.Value.Equals(newName.Value, StringComparison.OrdinalIgnoreCase))
				{
					throw new CustomTaskFieldNameExistsAsTaskIdException(newName);
				}

				// The index is the count accepted so far, so the first definition gets 0 and the
				// third gets 2.
				byte newOrderIndex = (byte)fieldDefinitions.Count;

				// Throws if AsEnum gave null for the stored type. Every type other than Text is
				// imported as a date definition, which has no sort order and no values.
				if (dataType.Value == TaskCustomFieldDataType.Text)
				{
					field = TaskCustomFieldDefinition.Factory.ImportTextDefinition(fieldDefinitionId, proposalId, newName,
						EnumUtils.AsEnum<TaskCustomFieldSortOrder>(fieldDefinition.SortOrder).Value, newOrderIndex, newRequired);

					IEnumerable<CustomTaskFieldValueInfo> fieldValuesByDefinitionId = values.Where(v => v.Definition == fieldDefinition.Id);

					foreach (CustomTaskFieldValueInfo customTaskFieldValueInfo in fieldValuesByDefinitionId)
					{
						TaskCustomFieldDefinitionListValue fieldListValue = TaskCustomFieldDefinitionListValue.Factory.Import(
							new EntityId(customTaskFieldValueInfo.Id),
							new SpecialFieldValueName(customTaskFieldValueInfo.Value),
							new StandardText(customTaskFieldValueInfo.Description)
						);

						field.AddValue(fieldListValue);
					}
				}
				else
				{
					field = TaskCustomFieldDefinition.Factory.ImportDateDefinition(
						fieldDefinitionId,
						proposalId,
						newName,
						newOrderIndex,
						newRequired
					);
				}

				fieldDefinitions.Add(field);
			}

			ITaskCustomFieldDefinitionRepository repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();
			repository.CreateBatch(fieldDefinitions);

			return fieldDefinitions;
		}
	}
}

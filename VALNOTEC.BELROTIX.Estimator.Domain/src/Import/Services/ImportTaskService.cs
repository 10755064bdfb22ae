/*
 * Turns one imported TaskInfo into a proposal Task by running checks in a fixed order. First
 * custom field assignments must match the proposal's definitions, then the name is made unique in
 * the proposal, then required custom fields must be present, and finally offset plus duration must
 * fit the proposal. The first failing check returns a failed ImportTaskResult with a message, and
 * later checks are skipped. Custom field processing has side effects that remain even if a later
 * check fails: it may add text values to sharedInfo.TaskFieldValues, add list values to
 * definitions and save them, and rewrite assignment values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportTaskService : IImportTaskService
    {
        private readonly IServiceProvider provider;

        public ImportTaskService(IServiceProvider provider) =>
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));

        public async Task<ImportTaskResult> ImportAsync(TaskInfo task, Proposal proposal, SharedInfo sharedInfo)
        {
            if (task is null)
                throw new ArgumentNullException(nameof(TaskInfo));

            if (proposal is null)
                throw new ArgumentNullException(nameof(Proposal));

            var definitionRepository = provider.GetService<ITaskCustomFieldDefinitionRepository>();

            var definitions = await definitionRepository.FindAllAsync(proposal.Id);

            var generalInfoRepository = provider.GetService<IProposalGeneralInfoRepository>();
            var generalInfoCache = provider.GetService<IProposalGeneralInfoCache>();

            var proposalGeneralInfo = await generalInfoRepository.FindByAsync(proposal.Id, generalInfoCache);

            // Missing general info throws instead of returning a failed result.
            if (proposalGeneralInfo == null)
                throw new ProposalNotFoundException(proposal.Id);

            // Runs before renaming, so a field error returns before any name lookups. Definition
            // updates made while processing stay in place even when a later check fails.
            var customFieldValuesResult = ProcessCustomTaskFieldValues(provider, task.CustomFields, definitions, sharedInfo);

            if (customFieldValuesResult.HasError)
                return ImportTaskResult.Factory.Fail(task, customFieldValuesResult.Error);

            var result = await ProcessTaskNameAsync(provider, task.Name, proposal.Id);

            if (result.Failure)
                return ImportTaskResult.Factory.Fail(task, result.Error);

            // The TaskInfo itself is renamed, so failure results from the later checks carry the
            // new name.
            task.SetNewName(result.NewName);

            // verify if all required task custom fields were assigned

            var verifyResult = VerifyRequiredFields(task.CustomFields, definitions);

            if (verifyResult.Failure)
                return ImportTaskResult.Factory.Fail(task, "Required custom task fields were not found.");

            // verify if task fits on the proposal’s duration

            if (task.Offset + task.Duration > proposal.Duration.Value)
                return ImportTaskResult.Factory.Fail(task, "Task exceeds the proposal’s duration.");

            // Reaching here means Offset + Duration is at most the proposal duration. For a
            // proposal of 15, offset 10 with duration 5 passes, but offset 11 failed above. The
            // task keeps its imported id and PBS id.
            var value = ProposalManagement.Model.Task.Factory.Import(new EntityId(task.Id), proposal.Id, new EntityId(task.PBS.Id), new StandardName(task.Name),
                new Duration((DurationValue)task.Duration, (DurationOffset)task.Offset, (DurationConstraint)proposal.Duration.Value), customFieldValuesResult.Success);

            // Description, quantity and fee are applied after creation through Update overloads.
            value.Update(task.Description);
            value.Update(task.Quantity);
            value.Update(task.Fee);

            return ImportTaskResult.Factory.Success(value);
        }

        /// <summary>
        /// Returns as soon as an assignment refers to an unknown definition. Values built for
        /// earlier assignments are dropped from the result, but their changes to definitions and
        /// shared values stay.
        /// </summary>
        private static CustomTaskFieldValuesImportResult ProcessCustomTaskFieldValues(IServiceProvider provider, CustomTaskFieldAssignmentCollection customFields,
            IEnumerable<TaskCustomFieldDefinition> definitions, SharedInfo sharedInfo)
        {
            var repository = provider.GetService<ITaskCustomFieldDefinitionRepository>();

            var customFieldValues = new List<TaskCustomFieldValue>();

            foreach (var assignment in customFields.GetItems())
            {
                // verify if there's a custom task field definition with the correct identifier

                var definition = definitions.FirstOrDefault(d => d.Id.Value == assignment.Definition);

                if (definition is null)
                    return new CustomTaskFieldValuesImportResult("Custom task fields were not found.");

                // check if value is a date

                if (assignment.IsDate)
                {
                    // if is date associated with a text custom task field, a value for that date must be created and associated to this custom task field
                    
                    if (definition.IsText)
                    {
                        // A date on a text field becomes a new shared text value written with the
                        // current culture's short date pattern "d". The assignment is updated with
                        // that item and then continues to the value handling below.
                        var item = sharedInfo.TaskFieldValues.Add(Guid.NewGuid(), definition.Id.Value, assignment.Date.Value.ToString("d"), string.Empty);

                        assignment.Update(item);
                    }
                    else
                    {
                        // if is date associated with a date custom task field, the date's identifier must always be set to empty

                        customFieldValues.Add(new TaskCustomFieldValue(assignment.Definition, assignment.Date.Value));

                        // Date fields store the date itself, so the list-value handling below is
                        // skipped.
                        continue;
                    }
                }

                // if current custom field is of type "List"..

                if (!assignment.Value.IsProcessed)
                {
                    // The definition's existing values are searched by name, not by id.
                    var definitionValue = definition.FindValue(new SpecialFieldValueName(assignment.Value.Value));

                    if (definitionValue is null)
                    {
                        // With no match, the value is imported into the definition under the
                        // assignment's own id, and the changed definition is saved.
                        definition.ImportValue(TaskCustomFieldDefinitionListValue.Factory.Import(new EntityId(assignment.Value.Id), new SpecialFieldValueName(assignment.Value.Value),
                            new StandardText(assignment.Value.Description)));

                        repository.Update(definition);
                    }
                    else
                    {
                        // With a match, the assignment is repointed to the existing value's id, so
                        // no duplicate value is added.
                        assignment.Value.Update(definitionValue.Id.Value);
                    }

                    // Once marked, this assignment value skips the lookup if it is processed
                    // again.
                    assignment.Value.MarkAsProcessed();
                }

                // The id used here is either the imported one or the existing definition value's
                // id assigned above.
                customFieldValues.Add(new TaskCustomFieldValue(definition.Id, assignment.Value.Id));
            }

            return new CustomTaskFieldValuesImportResult(customFieldValues);
        }

        /// <summary>
        /// Success is decided only by NewName being non-null. The shared Overflow instance carries
        /// just an error.
        /// </summary>
        private sealed class ProcessTaskNameResult
        {
            public static ProcessTaskNameResult Overflow = new ProcessTaskNameResult("Unable to rename the task. All possible names are already in use.");

            private ProcessTaskNameResult(string error)
            {
                NewName = null;
                Error = error;
            }

            public ProcessTaskNameResult(string originalName, string newName)
            {
                OriginalName = originalName;
                NewName = newName;
                Error = null;
            }

            public bool Success => !(NewName is null);

            public bool Failure => !Success;

            public string OriginalName { get; }

            public string NewName { get; }

            public string Error { get; }
        }

        private static async Task<ProcessTaskNameResult> ProcessTaskNameAsync(IServiceProvider provider, string taskName, EntityId proposal)
        {
            var repository = provider.GetService<ITaskRepository>();

            return await GenerateUniqueTaskNameAsync(repository, taskName, proposal);
        }

        /// <summary>
        /// Tries the original name first, then appends 1, 2, 3 and so on until the repository
        /// reports no clash. For example, if "Plan" and "Plan1" exist, the result is "Plan2". The
        /// base is truncated so that base plus index fits in 255 characters.
        /// </summary>
        private static async Task<ProcessTaskNameResult> GenerateUniqueTaskNameAsync(ITaskRepository repository, string taskName, EntityId proposal)
        {
            var name = taskName;

            // maximum tolerated length of a task name
            var maxLength = 255;

            // a numeric index to be added to the name if repeated
            int index = 0;

            var newName = name;

            while (await repository.ExistsAsync(proposal, new StandardName(newName)))
            {
                // Overflow is reported only when the candidate that clashes is exactly 255 '9'
                // characters.
                if ((newName.Length == maxLength) && (newName == new string('9', maxLength)))
                    return ProcessTaskNameResult.Overflow;

                index += 1;

                var indexLength = index.ToString().Length;

                // Truncation is kept for later rounds and repeats as the index gains digits. A
                // 255-character name becomes 254 characters plus "1", then at index 10 the base
                // drops to 253 characters.
                if ((name.Length + indexLength) > maxLength)
                    name = name.Substring(0, maxLength - indexLength);

                newName = name + index.ToString();
            }

            // Returns the original and unique names. If the first check finds no clash, both names
            // are the same.
            return new ProcessTaskNameResult(taskName, newName);
        }

        /// <summary>
        /// Success means Missing is null. VerifyRequiredFields uses the parameterless constructor
        /// when nothing is missing, so an empty Missing list is never stored.
        /// </summary>
        private sealed class VerifyRequiredFieldsResult
        {
            public VerifyRequiredFieldsResult()
            {
                Missing = null;
            }

            public VerifyRequiredFieldsResult(IEnumerable<TaskCustomFieldDefinition> missing)
            {
                Missing = missing;
            }

            public bool Success => Missing is null;

            public bool Failure => !Success;

            public IEnumerable<TaskCustomFieldDefinition> Missing { get; }
        }

        /// <summary>
        /// Checks each Required definition's id against the assignments. With no required
        /// definitions the result is success; the caller only reads Failure, not the missing list.
        /// </summary>
        private static VerifyRequiredFieldsResult VerifyRequiredFields(CustomTaskFieldAssignmentCollection customFields,
            IEnumerable<TaskCustomFieldDefinition> definitions)
        {
            var missing = new List<TaskCustomFieldDefinition>();

            foreach (var definition in definitions.Where(d => d.Required))
            {
                if (customFields.Contains(definition.Id.Value))
                    continue;

                missing.Add(definition);
            }

            if (!missing.Any())
                return new VerifyRequiredFieldsResult();

            return new VerifyRequiredFieldsResult(missing);
        }

        /// <summary>
        /// An error result carries an empty Success array instead of null. HasError is true only
        /// for a non-empty Error.
        /// </summary>
        private sealed class CustomTaskFieldValuesImportResult
        {
            public CustomTaskFieldValuesImportResult(IEnumerable<TaskCustomFieldValue> success)
            {
                Success = success;
                Error = null;
            }

            public CustomTaskFieldValuesImportResult(string error)
            {
                Error = error;

                Success = new TaskCustomFieldValue[0];
            }

            public string Error { get; }

            public bool HasError => !string.IsNullOrEmpty(Error);

            public IEnumerable<TaskCustomFieldValue> Success { get; }
        }
    }
}

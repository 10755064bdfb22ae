/*
 * Turns one incoming task record into a task model of an existing proposal. Import first maps the
 * task's custom field assignments onto the proposal's field definitions. It then checks that every
 * required definition has an assignment and that the task fits inside the proposal's duration,
 * returning a failure result for either problem. Unknown definitions or value names throw
 * exceptions instead. On success the task model is built from the incoming ids, and its
 * description, quantity and fee are applied.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

using DurationValueObject = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Duration;
using TaskModel = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    using Data = Domain.Import.Data;

    public sealed class ImportFullProposalTaskService : IImportFullProposalTaskService
    {
        private readonly IServiceProvider provider;
        public ImportFullProposalTaskService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("IServiceProvider");
        }

        /// <summary>
        /// Null arguments throw; business rule problems come back as failure results rather than
        /// exceptions.
        /// </summary>
        public ImportTaskResult Import(Data.TaskInfo task, Proposal proposal, IEnumerable<TaskCustomFieldDefinition> definitions)
        {
            if (task == null)
            {
                throw new ArgumentNullException("TaskInfo");
            }
            if (proposal == null)
            {
                throw new ArgumentNullException("Proposal");
            }
            if (definitions == null)
            {
                throw new ArgumentNullException(nameof(definitions));
            }
            // Mapping runs before the required-field check, so an unknown definition or value
            // throws even when the check would have failed; the mapping also changes the incoming
            // assignments' value ids.
            var customFieldValuesResult = ProcessCustomTaskFieldValues(task.CustomFields, definitions);
            var verifyRequiredFieldsResult = VerifyRequiredFields(task.CustomFields, definitions);
            if (verifyRequiredFieldsResult.Failure)
            {
                return ImportTaskResult.Factory.Fail(task, "Required custom task fields were not found.");
            }
            // Offset plus duration may not pass the proposal's duration: with a proposal duration
            // of 10 and offset 7, a duration of 3 passes and 4 fails.
            if (task.Offset + task.Duration > proposal.Duration.Value)
            {
                return ImportTaskResult.Factory.Fail(task, "Task exceeds the proposal’s duration.");
            }
            TaskModel taskModel = TaskModel.Factory.Import(
                new EntityId(task.Id),
                proposal.Id,
                new EntityId(task.PBS.Id),
                new StandardName(task.Name),
                new DurationValueObject(task.Duration, task.Offset, proposal.Duration.Value),
                customFieldValuesResult.Success);
            taskModel.Update(task.Description);
            taskModel.Update(task.Quantity);
            taskModel.Update(task.Fee);
            return ImportTaskResult.Factory.Success(taskModel);
        }
        /// <summary>
        /// Builds one value per assignment in assignment order, resolving each against the
        /// definitions and throwing on the first assignment that cannot be resolved.
        /// </summary>
        private static CustomTaskFieldValuesImportResult ProcessCustomTaskFieldValues(Data.CustomTaskFieldAssignmentCollection customFields,
        IEnumerable<TaskCustomFieldDefinition> definitions)
        {
            var customTaskFieldValues = new List<TaskCustomFieldValue>();
            foreach (var assignment in customFields.GetItems())
            {
                // Definitions are matched by id value; if two share an id, the first one wins.
                var def = definitions
                    .FirstOrDefault(d => d.Id.Value == assignment.Definition);
                if (def == null)
                {
                    throw new CustomTaskFieldNotFoundException(assignment.Definition);
                }
                // Date values are stored under the assignment's own definition value, while other
                // values use def.Id below.
                if (assignment.IsDate)
                {
                    customTaskFieldValues.Add(new TaskCustomFieldValue(
                        assignment.Definition,
                        assignment.Date.Value));
                }
                else
                {
                    // An unprocessed value carries only a name, so it is looked up on the
                    // definition and its id replaced; marking it processed stops the same
                    // assignment object from being looked up again on a later import.
                    if (!assignment.Value.IsProcessed)
                    {
                        //assignment only has the value name, we need to get the value id
                        var value = def.FindValue(new SpecialFieldValueName(assignment.Value.Value));
                        if (value == null)
                        {
                            // The exception carries the value's current id, not the name that
                            // failed to match.
                            throw new CustomTaskFieldValueNotFoundException(
                                assignment.Value.Id);
                        }
                        //we have a custom value, we need to update the IDs to the new definitions one
                        assignment.Value.Update(value.Id.Value);
                        // mark value as processed for future reference
                        assignment.Value.MarkAsProcessed();
                    }
                    var val = new TaskCustomFieldValue(
                        def.Id,
                        assignment.Value.Id);
                    customTaskFieldValues.Add(val);
                }
            }
            return new CustomTaskFieldValuesImportResult(customTaskFieldValues);
        }
        /// <summary>
        /// Collects each required definition with no matching assignment; none missing yields a
        /// result with Missing null, so Failure means at least one required field is absent.
        /// </summary>
        private static VerifyRequiredFieldsResult VerifyRequiredFields(Data.CustomTaskFieldAssignmentCollection customFields,
        IEnumerable<TaskCustomFieldDefinition> definitions)
        {
            var missing = new List<TaskCustomFieldDefinition>();
            foreach (var field in definitions.Where(d => d.Required))
            {
                if (!customFields.Contains(field.Id.Value))
                {
                    missing.Add(field);
                }
            }
            if (!missing.Any())
            {
                return new VerifyRequiredFieldsResult();
            }
            return new VerifyRequiredFieldsResult(missing);
        }
        /// <summary>
        /// Success depends only on NewName being set; the error constructor is private, so the only
        /// failure instance is the shared Overflow.
        /// </summary>
        private sealed class ProcessTaskNameResult
        {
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

            public bool Success => NewName != null;
            public bool Failure => !Success;
            public string OriginalName { get; private set; }
            public string NewName { get; private set; }
            public string Error { get; private set; }

            public static ProcessTaskNameResult Overflow = new ProcessTaskNameResult(
                "Unable to rename the task. All possible names are already in use.");
        }
        private sealed class CustomTaskFieldValuesImportResult
        {
            public CustomTaskFieldValuesImportResult(IEnumerable<TaskCustomFieldValue> success)
            {
                Success = success;
            }

            public IEnumerable<TaskCustomFieldValue> Success { get; private set; }
        }
        /// <summary>
        /// Success is signalled by a null Missing, not an empty sequence, which is why the caller
        /// passes null when nothing is missing.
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

            public bool Success => Missing == null;
            public bool Failure => !Success;
            public IEnumerable<TaskCustomFieldDefinition> Missing { get; private set; }
        }
    }
}

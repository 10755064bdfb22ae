/*
 * Creates a batch of tasks for one proposal. For each task it converts the raw custom field
 * entries into typed field data, resolves free-text list entries to existing or newly added list
 * values, builds the task through the task creation service, and saves it. Services are resolved
 * from the provider on every call. The definition repository is kept in a field for
 * ProcessCustomTaskFieldValues, which therefore depends on CreateBatchAsync having set it first.
 * Each task runs in its own try block, so a failing task is recorded with its message and the rest
 * of the batch continues.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateBatchTasksService : ICreateBatchTasksService
    {
        private readonly IServiceProvider provider;
        /// <summary>
        /// Assigned on each CreateBatchAsync call and read by ProcessCustomTaskFieldValues; it
        /// stays null until a batch has run.
        /// </summary>
        private ITaskCustomFieldDefinitionRepository customTaskFieldRepository;

        public CreateBatchTasksService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// Returns every created task under Success and every task that threw, identified by its
        /// Id, under Failed; hasPeriod chooses between scheduling by start and end dates and
        /// scheduling by duration and offset.
        /// </summary>
        public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchTaskData[] tasks, Proposal proposal, bool hasPeriod)
        {
            if (tasks == null)
                throw new ArgumentNullException(nameof(tasks));

            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var createTaskService = provider.GetService<ICreateTaskService>();
            var repository = provider.GetService<ITaskRepository>();
            customTaskFieldRepository = provider.GetService<ITaskCustomFieldDefinitionRepository>();
            var cache = provider.GetService<IProposalBreakdownStructureCache>();

            // Curried lookup: given one task's field data, it yields a function that returns the
            // raw value stored for a definition, or null when the task has no fields or no entry
            // for that definition; SingleOrDefault throws if the same definition appears twice.
            Func<TaskCustomFieldData[], Func<TaskCustomFieldDefinition, string>> getRawValue = (fields) => (d) =>
            {
                return fields?.Where(f => f.Definition == d.Id.Value).Select(f => f.GetRawValue()).SingleOrDefault();
            };
            var customTaskFields = await customTaskFieldRepository.FindAllAsync(proposal.Id);

            List<DomainSuccessResult> success = new List<DomainSuccessResult>();
            List<DomainFailResult> failed = new List<DomainFailResult>();

            foreach (var task in tasks)
            {
                try
                {
                    // Conversion runs before new text values are resolved, so an unknown
                    // definition key fails the task before any list value is added.
                    var fieldsData = GetTaskCustomFieldData(task.Fields, customTaskFields);
                    await ProcessCustomTaskFieldValues(fieldsData, proposal);

                    // In period mode a missing StartDate or EndDate makes .Value throw, which is
                    // caught below and records the task as failed.
                    CreateTaskInfo info = hasPeriod
                        ? new CreateTaskInfo(task.Name, new Period(task.StartDate.Value, task.EndDate.Value, proposal.DateType), getRawValue(fieldsData))
                        : new CreateTaskInfo(task.Name, task.Duration, task.Offset, getRawValue(fieldsData));

                    var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();

                    ProposalBreakdownStructure pbs = await pbsRepository.FindByAsync(task.PBS, cache);
                    if (pbs == null)
                        throw new PBSNotFoundException(task.PBS);

                    if (!pbs.SupportsEstimates)
                        throw new PBSDoesNotSupportEstimatesException();

                    var aggregate = new TaskAggregateInfo(proposal, pbs);
                    Model.Task createdTask = await createTaskService.CreateAsync(task.Id, aggregate, info);
                    // The task is created first, then given its description and profit fee, and
                    // only then persisted.
                    createdTask.Update(new StandardText((string)task.Description));
                    createdTask.Update(task.ProfitFee);
                    await repository.CreateAsync(createdTask);
                    success.Add(new DomainSuccessResult(createdTask));
                }
                catch (Exception exception)
                {
                    // Any exception, including the PBS exceptions thrown above, becomes a failure
                    // entry holding the task Id and the exception message.
                    failed.Add(new DomainFailResult(task.Id, exception.Message));
                }
            }

            return new BatchDomainResult
            {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Turns free-text entries for list fields into references to list values. If a name
        /// matches an existing value case-insensitively under the current culture, that value's Id
        /// is reused; otherwise a new value is added to the definition, and the definition is
        /// updated in the repository. For example, new text "blue" matched against an existing
        /// value "Blue" takes that value's Id and adds nothing. Entries whose definition is missing
        /// from the reloaded list keep their text, so their raw value stays null.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessCustomTaskFieldValues(IEnumerable<TaskCustomFieldData> taskFields, Proposal proposal)
        {
            if (taskFields == null)
                return;

            var newCustomTaskFieldValues = taskFields.Where(f => f.IsNewValue);
            if (!newCustomTaskFieldValues.Any())
                return;

            var customTaskFields = await customTaskFieldRepository.FindAllAsync(proposal.Id);

            foreach (var newCustomTaskFieldValue in newCustomTaskFieldValues)
            {
                var customTaskField = customTaskFields.FirstOrDefault(d => d.Id.Value == newCustomTaskFieldValue.Definition);
                if (customTaskField != null)
                {
                    var value = customTaskField.GetValues().FirstOrDefault(v => v.Name.Value.Equals(newCustomTaskFieldValue.NewValue, StringComparison.CurrentCultureIgnoreCase));
                    //Using existing value
                    if (value != null)
                    {
                        newCustomTaskFieldValue.UpdateValue(value.Id.Value);
                    }
                    else
                    {
                        //Adding new specialfield value
                        var specialValue = TaskCustomFieldDefinitionListValue.Factory.Create(EntityId.NextId(), new SpecialFieldValueName(newCustomTaskFieldValue.NewValue));
                        newCustomTaskFieldValue.UpdateValue(specialValue.Id.Value);
                        customTaskField.AddValue(specialValue);
                        customTaskFieldRepository.Update(customTaskField);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when the task has no field entries, and the raw
        /// value lookup then yields null for every definition.
        /// </summary>
        private TaskCustomFieldData[] GetTaskCustomFieldData(IEnumerable<KeyValuePair<Guid, object>> infos, IEnumerable<TaskCustomFieldDefinition> customTaskFields)
        {
            if (infos == null)
                return null;

            List<TaskCustomFieldData> items = new List<TaskCustomFieldData>();
            foreach (var info in infos)
            {
                var item = GetTaskCustomFieldData(info, customTaskFields);
                items.Add(item);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Throws CustomTaskFieldNotFoundException for an unknown definition Id. For text fields, a
        /// value that parses as a Guid is taken as a reference to an existing list value, and
        /// anything else is taken as new text. A Guid with no matching list value, an unparsable
        /// date, or any other data type yields data with no value. A null entry value makes
        /// ToString throw, which fails that task.
        /// </summary>
        private TaskCustomFieldData GetTaskCustomFieldData(KeyValuePair<Guid, object> info, IEnumerable<TaskCustomFieldDefinition> customTaskFields)
        {
            var customtaskfield = customTaskFields.FirstOrDefault(f => f.Id.Value.Equals(info.Key));
            if (customtaskfield == null)
                throw new CustomTaskFieldNotFoundException((EntityId)info.Key);

            switch (customtaskfield.DataType)
            {
                case Data.Proposal.TaskCustomFieldDataType.Text:
                    if (Guid.TryParse(info.Value.ToString(), out Guid tid))
                    {
                        var item = customtaskfield.GetValueBy((EntityId)tid);
                        if (item != null)
                            return new TaskCustomFieldData(customtaskfield.Id.Value, item.Id.Value);
                    }
                    else
                        return new TaskCustomFieldData(customtaskfield.Id.Value, info.Value.ToString());
                    break;

                case Data.Proposal.TaskCustomFieldDataType.Date:
                    if (DateTime.TryParse(info.Value.ToString(), out DateTime date))
                        return new TaskCustomFieldData(customtaskfield.Id.Value, date);
                    break;
            }
            return new TaskCustomFieldData(customtaskfield.Id.Value);
        }

        /// <summary>
        /// Holds at most one of a list value Id, a date or new text for one definition, depending
        /// on which constructor was used; UpdateValue later turns new text into a list value Id.
        /// </summary>
        private class TaskCustomFieldData
        {
            public TaskCustomFieldData(Guid definition, Guid value)
                : this(definition)
            {
                Value = value;
            }

            public TaskCustomFieldData(Guid definition, DateTime date)
                : this(definition)
            {
                Date = date;
            }

            public TaskCustomFieldData(Guid definition, string value)
                : this(definition)
            {
                NewValue = value;
            }

            public TaskCustomFieldData(Guid definition)
            {
                Definition = definition;
                Value = null;
                Date = null;
                NewValue = null;
            }

            public Guid Definition { get; private set; }
            public DateTime? Date { get; private set; }
            public Guid? Value { get; private set; }
            public string NewValue { get; private set; }
            public bool IsNewValue { get => !string.IsNullOrEmpty(NewValue); }
            public bool IsValue { get => Value.HasValue; }
            public bool IsDate { get => Date.HasValue; }
            public bool IsEmpty { get => !IsNewValue && !IsValue && !IsDate; }

            /// <summary>
            /// New text yields null, so a field must be resolved by UpdateValue before its raw
            /// value is visible; dates use DateTime's default formatting for the current culture.
            /// </summary>
            public string GetRawValue()
            {
                if (IsValue)
                    return Value.Value.ToString();

                if (IsDate)
                    return Date.ToString();

                return null;
            }

            /// <summary>
            /// Only acts on data that still holds new text; clearing NewValue makes IsNewValue
            /// false, so a repeated call is ignored.
            /// </summary>
            public void UpdateValue(Guid value)
            {
                if (!IsNewValue)
                    return;

                Value = value;
                NewValue = null;
            }
        }
    }
}

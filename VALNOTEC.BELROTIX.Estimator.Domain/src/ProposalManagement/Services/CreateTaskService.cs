/*
 * Creates a task inside a proposal after checking that the proposal and breakdown structure match,
 * that the name fits the length limit and that no task in the proposal already has that name. It
 * then collects the task's custom field values from the proposal's field definitions. Finally it
 * takes one of two paths, depending on whether the request carries a period or a duration and
 * offset. Each path checks the request against the proposal, computes a Duration and builds the
 * task through Task.Factory. Repositories are fetched from the service provider on each call
 * instead of being held as fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using System.Collections.Generic;
  using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
  using System.Threading.Tasks;
  using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

  public sealed class CreateTaskService : ICreateTaskService
  {
    private readonly IServiceProvider provider;

    public CreateTaskService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async System.Threading.Tasks.Task<Task> CreateAsync(EntityId id, TaskAggregateInfo aggregateInfo, CreateTaskInfo info)
    {
      var taskRepository = this.provider.GetService<ITaskRepository>();

      if (id == null)
      {
        throw new ArgumentNullException(nameof(id));
      }

      if (aggregateInfo == null)
      {
        throw new ArgumentNullException(nameof(aggregateInfo));
      }

      if (info == null)
      {
        throw new ArgumentNullException(nameof(info));
      }

      // The breakdown structure must belong to the same proposal. The exception reports the
      // structure's own Id, not the proposal it points to.
      if (aggregateInfo.Proposal.Id != aggregateInfo.PBS.Proposal)
      {
        throw new ProposalMismatchException(aggregateInfo.Proposal.Id, aggregateInfo.PBS.Id);
      }

      if (info.Name.Length > StandardMaxLength.MaxValue)
      {
        throw new TaskNameExceedsMaxLengthException(info.Name, StandardMaxLength.MaxValue);
      }

      // Name uniqueness is checked by proposal Id, so the same name can exist in different
      // proposals.
      if (await taskRepository.ExistsAsync(aggregateInfo.Proposal.Id, info.Name))
      {
        throw new DuplicatedTaskException(info.Name);
      }

      // The GetRawValue delegate from the request is called once for each definition to read that
      // field's raw string.
      var values = await this.GetTaskCustomFieldValuesAsync(aggregateInfo.Proposal.Id, info.GetRawValue);

      if (!info.HasPeriod)
      {
        // A request without a period is built from its duration value and offset.
        return this.CreateWithDuration(id, aggregateInfo.Proposal, aggregateInfo.PBS.Id, info, values);
      }

      return this.CreateWithPeriod(id, aggregateInfo.Proposal, aggregateInfo.PBS.Id, info, values);
    }

    private Task CreateWithDuration(EntityId id, Proposal proposal, EntityId pbsId, CreateTaskInfo info, IEnumerable<TaskCustomFieldValue> values)
    {
      // Guards against being reached from the wrong branch of CreateAsync.
      if (info.HasPeriod)
      {
        throw new InvalidOperationException();
      }

      // If the proposal is scheduled by period, every task must also give a period, so a
      // duration-only task is rejected.
      if (proposal.HasPeriod && !info.HasPeriod)
      {
        throw new ProposalPeriodDefinedException(proposal);
      }

      // The task's duration value and offset are checked together against the proposal's total
      // duration.
      if (Duration.IsOutsideConstraint(info.DurationValue.Value, info.Offset.Value, proposal.Duration.Value))
      {
        throw new TaskDurationOutsideOfProposalDurationException(proposal, info.Offset, info.DurationValue);
      }

      var duration = this.GetDuration(proposal, info);

      return Task.Factory.Create(id, proposal.Id, pbsId, info.Name, duration, values);
    }

    /// <summary>
    /// Period-based counterpart of CreateWithDuration. It needs both the task and the proposal to
    /// have periods, and the task's period must lie inside the proposal's.
    /// </summary>
    private Task CreateWithPeriod(EntityId id, Proposal proposal, EntityId pbsId, CreateTaskInfo info, IEnumerable<TaskCustomFieldValue> values)
    {
      if (!info.HasPeriod)
      {
        throw new InvalidOperationException();
      }

      if (!proposal.HasPeriod && info.HasPeriod)
      {
        throw new ProposalPeriodNotDefinedException(proposal);
      }

      if (!proposal.Period.Contains(info.Period))
      {
        throw new TaskPeriodOutsideOfProposalPeriodException(proposal, info.Period);
      }

      var duration = this.GetDuration(proposal, info);

      return Task.Factory.Create(id, proposal.Id, pbsId, info.Name, duration, values);
    }

    /// <summary>
    /// Builds one value per definition that has a raw value and skips optional definitions left
    /// empty. It fails on the first required definition with no value.
    /// </summary>
    private async Task<IEnumerable<TaskCustomFieldValue>> GetTaskCustomFieldValuesAsync(EntityId proposal, Func<TaskCustomFieldDefinition, string> getRawValue)
    {
      var repository = this.provider.GetService<ITaskCustomFieldDefinitionRepository>();
      var values = new List<TaskCustomFieldValue>();

      var definitions = await repository.FindAllAsync(proposal);

      foreach (var definition in definitions)
      {
        var value = getRawValue(definition);

        if (definition.Required && value == null)
        {
          throw new InvalidOperationException($"Missing required value for definition {definition.Name.Value}");
        }

        if (value != null)
        {
          if (definition.DataType == TaskCustomFieldDataType.Text)
          {
            // Text fields hold a reference to one of the definition's items. The raw string must
            // be a Guid, or the Guid constructor throws FormatException, and the stored value is
            // the matched item's Id.
            var entityId = new EntityId(new Guid(value));
            var item = definition.GetValueBy(entityId);
            values.Add(new TaskCustomFieldValue(definition.Id, item.Id));
          }
          else if (definition.DataType == TaskCustomFieldDataType.Date)
          {
            // DateTime.Parse reads the string using the current culture's format.
            var date = DateTime.Parse(value);
            values.Add(new TaskCustomFieldValue(definition.Id, date));
          }
          else
          {
            // Only Text and Date fields can be stored; any other data type throws.
            throw new NotSupportedException(string.Format("Data Type not supported {0}", definition.DataType));
          }
        }
      }

      return values;
    }

    /// <summary>
    /// Without a period, the Duration is built from the request's value and offset, with the
    /// proposal's duration as its limit. With a period, the task period is converted into a
    /// Duration relative to the proposal period.
    /// </summary>
    private Duration GetDuration(Proposal proposal, CreateTaskInfo info)
    {
      var converter = new DurationConverterService();

      if (!info.HasPeriod)
      {
        return new Duration(info.DurationValue, info.Offset, (DurationConstraint)proposal.Duration.Value);
      }

      return converter.ConvertFrom(info.Period, proposal.Period);
    }
  }
}

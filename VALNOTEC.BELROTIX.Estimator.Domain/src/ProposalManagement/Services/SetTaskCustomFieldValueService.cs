/*
 * Sets or clears one custom field value on a task, using the definition repository passed to the
 * constructor to resolve the field's definition. Non-empty text is read by the definition's data
 * type. Text values name an item of the definition by GUID, and Date values are parsed as dates;
 * either result goes to the task's matching setter. Null or empty input removes the value unless
 * the definition is required. The task is changed in memory only, and nothing here saves it.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  using System;
  using System.Threading.Tasks;
  using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
  using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
  using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
  using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

  public sealed class SetTaskCustomFieldValueService : ISetTaskCustomFieldValueService
  {
    private readonly ITaskCustomFieldDefinitionRepository taskCustomFieldRepository;

    public SetTaskCustomFieldValueService(ITaskCustomFieldDefinitionRepository taskCustomFieldRepository)
    {
      if (taskCustomFieldRepository == null)
      {
        throw new ArgumentNullException(nameof(taskCustomFieldRepository));
      }

      this.taskCustomFieldRepository = taskCustomFieldRepository;
    }

    /// <summary>
    /// A null or empty value clears the field; any other value sets it according to the
    /// definition's data type.
    /// </summary>
    public async System.Threading.Tasks.Task SetCustomFieldValueAsync(Task task, EntityId taskCustomField, string value)
    {
      if (task == null)
      {
        throw new ArgumentNullException(nameof(task));
      }

      if (taskCustomField == null)
      {
        throw new ArgumentNullException(nameof(taskCustomField));
      }

      // An unknown definition id throws before the task is touched.
      var taskCustomFieldDefinition = await this.taskCustomFieldRepository.FindByIdAsync(taskCustomField);
      if (taskCustomFieldDefinition == null)
      {
        throw new InvalidOperationException($"Task Custom Field '{taskCustomField.Value}' not found");
      }

      if (!string.IsNullOrEmpty(value))
      {
        if (taskCustomFieldDefinition.DataType == TaskCustomFieldDataType.Text)
        {
          // List values are the GUID of an item of the definition; invalid GUID text throws a
          // FormatException.
          var definitionValueId = new EntityId(new Guid(value));
          var definitionValue = taskCustomFieldDefinition.GetValueBy(definitionValueId);
          task.SetText(taskCustomFieldDefinition, definitionValue);
        }
        else if (taskCustomFieldDefinition.DataType == TaskCustomFieldDataType.Date)
        {
          // Parsing uses the current culture, so the same text can give different dates on other
          // machines, and unparsable text throws a FormatException.
          var date = DateTime.Parse(value);
          task.SetDate(taskCustomFieldDefinition, date);
        }
        else
        {
          // Only Text and Date are handled, and any other type fails without changing the task.
          throw new InvalidOperationException($"Data Type '{taskCustomFieldDefinition.DataType}' not supported");
        }
      }
      else
      {
        // A required field can be changed but never cleared.
        if (taskCustomFieldDefinition.Required)
        {
          throw new InvalidOperationException("Cannot remove a required Task Custom Field Value");
        }

        // Reached only for null or empty input on an optional definition.
        task.Remove(taskCustomFieldDefinition);
      }
    }
  }
}

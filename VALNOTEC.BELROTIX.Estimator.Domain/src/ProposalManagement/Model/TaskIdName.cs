/*
 * Wraps the task id field name as a LocalFieldName whose maximum length is 20, and lets a plain
 * string convert to it implicitly.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class TaskIdName : LocalFieldName<TaskIdName>
  {
    public TaskIdName(string name) : base(name)
    {
    }

    protected override byte GetMaxLength() => 20;

    public static implicit operator TaskIdName(string value)
    {
      return new TaskIdName(value);
    }
  }
}

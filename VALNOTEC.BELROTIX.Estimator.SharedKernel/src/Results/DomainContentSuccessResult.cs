/*
 * Success result for one entity that returns the aggregate content and an attached aggregate,
 * keyed by the entity's id.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    public sealed class DomainContentSuccessResult : IDomainResult
    {
        public readonly EntityId Id;
        public readonly AggregateRoot Content;
        public readonly AggregateRoot Attachment;

        /// <summary>
        /// No argument is checked, so any of them may be null.
        /// </summary>
        public DomainContentSuccessResult(EntityId id, AggregateRoot content, AggregateRoot attachment)
        {
            Id = id;
            Content = content;
            Attachment = attachment;
        }
    }
}

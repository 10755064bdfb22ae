using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Represents the response of an update
    /// </summary>
    public sealed class UpdateAccessTagsResponse
    {
        private List<AggregateRoot> aggregates;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateAccessTagsResponse"/> class
        /// </summary>
        /// <param name="aggregate">Updated aggregate</param>
        public UpdateAccessTagsResponse(AggregateRoot aggregate)
        {
            // A single aggregate is wrapped in a one-element list so both constructors expose the
            // same shape.
            aggregates = new List<AggregateRoot>();
            aggregates.Add(aggregate);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateAccessTagsResponse"/> class
        /// </summary>
        /// <param name="aggregates">Updated aggregates</param>
        public UpdateAccessTagsResponse(IEnumerable<AggregateRoot> aggregates)
        {
            // The sequence is copied at construction, so later changes by the caller are not
            // reflected.
            this.aggregates = new List<AggregateRoot>(aggregates);
        }

        /// <summary>
        /// Gets the updated aggregates
        /// </summary>
        public IEnumerable<AggregateRoot> Aggregates => aggregates;

        /// <summary>
        /// Gets the events of the aggregates
        /// </summary>
        public IEnumerable<DomainEvent> Events => aggregates.SelectMany(a => a.GetEvents()).ToArray();
    }
}

/*
 * Carries the input values for one resource alias in a batch as public fields. The two lists of
 * name and value pairs start empty, keep their order and may hold the same key more than once.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ResourceAliasBatchInfo
    {
        public EntityId Id;
        public EntityId PBS;
        public StandardName Name;
        public StandardName Resource;
        public OptionalName IndirectPool;
        public OptionalName RateBand;
        public OptionalName AccountingCalendar;

        public List<KeyValuePair<string, string>> ResourceFields = new List<KeyValuePair<string, string>>();
        public List<KeyValuePair<string, string>> LocalFields = new List<KeyValuePair<string, string>>();
    }
}

/*
 * Outcome containers for operations that process many entities, with each entity placed in the
 * list for its result.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    public class BatchDomainResult : IDomainResult
    {
        public IEnumerable<DomainSuccessResult> Success { get; set; }
        public IEnumerable<DomainFailResult> Failed { get; set; }
        public IEnumerable<DomainNotFoundResult> NotFound { get; set; }
    }
    /// <summary>
    /// Unlike BatchDomainResult, this type has no not-found list and does not implement
    /// IDomainResult.
    /// </summary>
    public class ContentBatchDomainResult
    {
        public IEnumerable<DomainContentSuccessResult> Success { get; set; }
        public IEnumerable<DomainFailResult> Failed { get; set; }
    }
}

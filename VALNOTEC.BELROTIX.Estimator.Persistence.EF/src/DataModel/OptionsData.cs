/*
 * Two sealed settings entities: a company name keyed by a Guid, and proposal defaults held as one
 * string.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public sealed class CompanyData
    {
        public Guid Id { get; set; }

        public String CompanyName { get; set; }
    }

    public sealed class ProposalDefaultsData
    {
        public Guid Id { get; set; }
        public String Settings { get; set; }
    }
}

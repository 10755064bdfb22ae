/*
 * Checks a resource alias's name against the other aliases in the same proposal breakdown
 * structure, ignoring case, and reports the outcome as a ResourceAliasVerificationResult. The
 * alias itself is excluded by id, so an unchanged name does not clash with its own record. The
 * first match stops the scan, and its result carries the alias's name. No match gives a result
 * without a name, which reads as success.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// A null duplicated name means no duplicate was found. IsNameDuplicated and GetReason both
    /// derive from that single field.
    /// </summary>
    public sealed class ResourceAliasVerificationResult
    {
        private Estimator.SharedKernel.ValueObjects.StandardName duplicatedName;
        public ResourceAliasVerificationResult() { }

        public ResourceAliasVerificationResult(Estimator.SharedKernel.ValueObjects.StandardName duplicatedName)
        {
            this.duplicatedName = duplicatedName;
        }

        public bool IsNameDuplicated => !(duplicatedName is null);

        public string GetReason()
        {
            if (!IsNameDuplicated)
                return "Success";

            if (IsNameDuplicated)
                return $"Name '{duplicatedName.Value}' duplicated.";

            return string.Empty;
        }
    }

    public sealed class VerifyResourceAliasIdentityService : IVerifyResourceAliasIdentityService
    {
        private readonly IServiceProvider provider;

        public VerifyResourceAliasIdentityService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ResourceAliasVerificationResult> IsDuplicatedAsync(ResourceAlias alias)
        {
            var repository = provider.GetService<IResourceAliasRepository>();
            var pbsAliases = await repository.FindByPBSAsync(alias.ProposalBreakdownStructure);
            foreach (var pbsAlias in pbsAliases.Where(a => a.Id != alias.Id))
            {
                // Example: "Crane" and "CRANE" count as duplicates under OrdinalIgnoreCase.
                var isDup = alias.Name.Value.Equals(pbsAlias.Name.Value, StringComparison.OrdinalIgnoreCase);
                if (isDup)
                    return new ResourceAliasVerificationResult(isDup ? alias.Name : default);
            }

            return new ResourceAliasVerificationResult();
        }
    }
}

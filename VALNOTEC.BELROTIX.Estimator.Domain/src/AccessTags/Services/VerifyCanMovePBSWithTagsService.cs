/*
 * Checks whether a PBS can be moved to another PBS of the same proposal without dropping access
 * tags. It returns a result that carries both structures and a success flag. The move is allowed
 * at once when the proposal has no tags; otherwise each tag resolved for the moved PBS must also
 * be resolved for the target. Structures from different proposals are treated as a caller error
 * and throw instead of producing a failed result.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    /// <summary>
    /// Verify move with tags result
    /// </summary>
    public sealed class VerifyMovePBSResult
    {
        /// <summary>
        /// The constructor is private, so results are created only through Factory, which always
        /// passes the flag explicitly.
        /// </summary>
        private VerifyMovePBSResult(ProposalBreakdownStructure pbs, ProposalBreakdownStructure target, bool succed = true)
        {
            PBS = pbs;
            Target = target;
            Succed = succed;
        }
        /// <summary>
        /// Pbs to move
        /// </summary>
        public ProposalBreakdownStructure PBS { get; }
        /// <summary>
        /// Target for move
        /// </summary>
        public ProposalBreakdownStructure Target { get; }
        /// <summary>
        /// Is succed
        /// </summary>
        public bool Succed { get; }
        /// <summary>
        /// Is failed
        /// </summary>
        public bool Failed => Succed == false;
        /// <summary>
        /// Factory
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// New succed result
            /// </summary>
            /// <param name="pbs"></param>
            /// <param name="target"></param>
            /// <returns></returns>
            public static VerifyMovePBSResult Succed(ProposalBreakdownStructure pbs, ProposalBreakdownStructure target)
            {
                return new VerifyMovePBSResult(pbs, target, true);
            }

            /// <summary>
            /// New Failed result
            /// </summary>
            /// <param name="pbs"></param>
            /// <param name="target"></param>
            /// <returns></returns>
            public static VerifyMovePBSResult Failed(ProposalBreakdownStructure pbs, ProposalBreakdownStructure target)
            {
                return new VerifyMovePBSResult(pbs, target, false);
            }
        }
    }
    /// <summary>
    /// Verify if can move a pbs
    /// </summary>
    public sealed class VerifyCanMovePBSWithTagsService : IVerifyCanMovePBSWithTagsService
    {
        private readonly IServiceProvider provider;

        public VerifyCanMovePBSWithTagsService(IServiceProvider provider)
        {
            this.provider = provider;
        }
     
        /// <inheritdoc/>
        public async Task<VerifyMovePBSResult> VerifyAsync(ProposalBreakdownStructure pbs, ProposalBreakdownStructure target)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if(pbs.Proposal != target.Proposal)
            {
                throw new InvalidOperationException($"Proposal mismatch");
            }

            var repository = provider.GetService<ITaggableComponentRepository>();

            // When the proposal has no tags, any move succeeds and neither PBS's tags are
            // resolved.
            if(await repository.HasTagsAsync(pbs.Proposal) == false)
            {
                return VerifyMovePBSResult.Factory.Succed(pbs, target);
            }

            var pbsTags = await repository.ResolvePBSTagsAsync(pbs);
            var targetTags = await repository.ResolvePBSTagsAsync(target);

            // Tags on the moved PBS that the target lacks block the move, while extra tags on the
            // target do not. With PBS tags {A,B} and target tags {A}, the difference is {B} and
            // the result fails. With target tags {A,B,C}, the difference is empty and the move
            // succeeds.
            var difference = pbsTags.Except(targetTags);

            return difference.Any() == false ? VerifyMovePBSResult.Factory.Succed(pbs, target) 
                : VerifyMovePBSResult.Factory.Failed(pbs, target); 
        }
    }
}

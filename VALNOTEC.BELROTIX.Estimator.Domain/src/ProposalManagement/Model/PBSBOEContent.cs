namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represents the BOE content.
    /// </summary>
    public class PBSBOEContent : ContentBase
    {
        /// <summary>
        ///     Construct a <see cref="PBSBOEContent" />.
        /// </summary>
        /// <param name="pbsBOEId">An <see cref="EntityId" />.</param>
        /// <param name="content">An array of byte.</param>
        public PBSBOEContent(
            EntityId pbsBOEId,
            byte[] content)
            : base(
                  pbsBOEId,
                  content)
        {
        }
    }
}

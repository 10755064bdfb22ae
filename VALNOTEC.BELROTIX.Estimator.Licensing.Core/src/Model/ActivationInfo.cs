using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// Holds the id plus the last content and identifier algorithm that activated successfully;
    /// these are mutable so refreshes can update them in place.
    /// </summary>
    public sealed class ActivationInfo
    {
        /// <summary>
        /// Creates an activation instance.
        /// </summary>
        /// <param name="id">Activation id.</param>
        /// <param name="content">The last activation content that correctly was activated.</param>
        /// <param name="algorithm">The last activation algorithm that correctly was activated.</param>
        public ActivationInfo(EntityId id, string content, string algorithm)
        {
            this.id = id;
            Content = content;
            Algorithm = algorithm;
        }

        private EntityId id;
        /// <summary>
        /// The activation id.
        /// </summary>
        public EntityId Id => id;

        /// <summary>
        /// The last activation algorithm that correctly was activated.
        /// </summary>
        public string Algorithm { get; set; }

        /// <summary>
        /// The last activation content that correctly was activated.
        /// </summary>
        public string Content { get; set; }
    }
}

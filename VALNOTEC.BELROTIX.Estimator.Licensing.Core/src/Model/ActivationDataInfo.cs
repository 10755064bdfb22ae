namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// Entity to keep a activation information on the registration key.
    /// </summary>
    public sealed class ActivationDataInfo
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ActivationDataInfo"/> class.
        /// </summary>
        /// <param name="content">Activation content.</param>
        /// <param name="algorithm">Activation algorithm.</param>
        public ActivationDataInfo(string content, byte[] algorithm)
        {
            // The algorithm is kept as raw bytes here, unlike the string held by ActivationInfo.
            Content = content;
            Algorithm = algorithm;
        }

        /// <summary>
        /// Gets the PRO.PRICER Estimator activation algorithm.
        /// </summary>
        public byte[] Algorithm { get; set; }

        /// <summary>
        /// Gets the PRO.PRICER Estimator activation content.
        /// </summary>
        public string Content { get; set; }
    }
}

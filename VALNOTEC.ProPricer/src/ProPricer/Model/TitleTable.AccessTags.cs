using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class TitleTable
    {
        #region AccessTags

        /// <summary>
        /// Gets the access tags given to this component.
        /// </summary>
        /// <value>An access tag collection.</value>
        public AccessTagSet AccessTags { get { return CoreGetAccessTags(); } }

        /// <summary>
        /// Sets the access tags given to this component.
        /// </summary>
        /// <param name="accessTags">An access tag buffer.</param>
        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            // Access tags are stored through the base entity, not the data buffer, and are tracked
            // under their own data flag.
            CoreSetAccessTags(accessTags);
        }

        #endregion
    }
}

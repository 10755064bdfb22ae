/*
 * Holds a library's currency and a flag for material multi-currency on top of the BODataBuffer
 * base; the currency is stored through the base class's SetReferenceField.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Represent the buffer for <see cref="ICoreLibrary"/> object.
    /// </summary>
    public sealed class LibraryDataBuffer : BODataBuffer
    {
        /// <summary>
        /// Code outside this class cannot create instances with new.
        /// </summary>
        private LibraryDataBuffer() { }

        private Currency currency;

        internal bool EnableMaterialMultiCurrency;

        #region Properties
        internal Currency Currency
        {
            get { return this.currency; }
            set { this.SetReferenceField(ref this.currency, value); }
        }
        #endregion
    }
}

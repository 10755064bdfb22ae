/*
 * Named entity record for a small business code, adding no fields.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class SmallBusinessCodeData : NamedEntityData {
        internal SmallBusinessCodeData() { }
    }
}

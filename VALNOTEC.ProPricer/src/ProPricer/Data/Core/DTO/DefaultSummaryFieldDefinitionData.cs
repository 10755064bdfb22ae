/*
 * Adds no members to its base type and can only be constructed from within itself.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO {
    [Serializable]
    public sealed class DefaultSummaryFieldDefinitionData : SummaryFieldDefinitionCoreData {
        private DefaultSummaryFieldDefinitionData() { }
    }
}

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Представляет результат, описывающий обработку информации об одном альтернативном предложении внутри запроса на загрузку полного расчета предложения в системе.
    /// </summary>
    public sealed class ImportFullProposalProcessTaskAliasResult
    {
        /// <summary>
        /// Error is set to null here, so HasError is false and Skipped carries the caller's flag as
        /// given.
        /// </summary>
        public ImportFullProposalProcessTaskAliasResult(
            ImportFullProposalAliasInfo success,
            bool skipped)
        {
            Success = success;
            Skipped = skipped;
            Error = null;
        }

        /// <summary>
        /// Success is null and Skipped is false for an error result. A null or empty error string
        /// still leaves HasError false.
        /// </summary>
        public ImportFullProposalProcessTaskAliasResult(string error)
        {
            Error = error;
            Success = null;
            Skipped = false;
        }

        public string Error { get; private set; }

        /// <summary>
        /// An empty message counts as no error, so callers should test this rather than checking
        /// Error for null.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(Error);

        public bool Skipped { get; private set; }

        public ImportFullProposalAliasInfo Success { get; private set; }
    }
}

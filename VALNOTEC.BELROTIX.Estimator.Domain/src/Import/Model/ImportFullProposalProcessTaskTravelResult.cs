using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Представляет результат, описывающий обработку информации об одной поездке внутри запроса на загрузку полного расчета предложения в системе.
    /// </summary>
    public sealed class ImportFullProposalProcessTaskTravelResult
    {
        /// <summary>
        /// A successful result never has an error, but its skipped flag may still be true.
        /// </summary>
        public ImportFullProposalProcessTaskTravelResult(
            ImportFullProposalTravelInfo success,
            bool skipped)
        {
            Success = success;
            Skipped = skipped;
            Error = null;
        }

        /// <summary>
        /// Success stays null and Skipped is false, so callers must check HasError before reading
        /// Success.
        /// </summary>
        public ImportFullProposalProcessTaskTravelResult(string error)
        {
            Error = error;
            Success = null;
            Skipped = false;
        }

        public string Error { get; private set; }

        /// <summary>
        /// Both null and empty messages mean no error, so an error result built with "" looks like
        /// a success with no data.
        /// </summary>
        public bool HasError => !string.IsNullOrEmpty(Error);

        public bool Skipped { get; private set; }

        public ImportFullProposalTravelInfo Success { get; private set; }
    }
}

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    using Data;

    public sealed class ProcessTaskTravelResult
    {
        public ProcessTaskTravelResult(TravelInfo success, bool skipped)
        {
            Success = success;
            Skipped = skipped;
            Error = null;
        }

        public ProcessTaskTravelResult(string error)
        {
            Error = error;
            Success = null;
            Skipped = false;
        }

        public string Error { get; private set; }

        public bool HasError => !string.IsNullOrEmpty(Error);

        public bool Skipped { get; private set; }

        public TravelInfo Success { get; private set; }
    }
}

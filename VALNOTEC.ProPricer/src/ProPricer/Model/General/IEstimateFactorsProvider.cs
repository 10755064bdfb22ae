/*
 * Exposes best-case and worst-case estimate factors as read-only doubles.
 */
namespace VALNOTEC.ProPricer.Model.General {
    public interface IEstimateFactorsProvider {
        double BestCaseFactor { get; }
        double WorstCaseFactor { get; }
    }
}

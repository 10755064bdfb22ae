/*
 * Returns the Rate that applies for a given TimeFrame period.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IRateProvider {
        Rate GetRate(TimeFrame period);
    }
}

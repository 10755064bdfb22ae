/*
 * Groups the proposal info, its defaults, and its general and travel parts into one object. Every
 * property is settable and stays null until it is assigned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ProposalInfoPackage
    {
        public ProposalInfo ProposalInfo { get; set; }

        public ProposalDefaultsInfo ProposalDefaults { get; set; }

        public ProposalGeneral ProposalGeneralInfo { get; set; }

        public ProposalTravel ProposalTravelInfo { get; set; }
    }
}

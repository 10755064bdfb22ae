/*
 * Top-level bundle of a full-proposal import, pairing the proposal package and the shared info
 * with the array of per-package data. All three parts are required.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;

    public sealed class ImportFullProposalData
    {
        /// <summary>
        /// Any null argument throws ArgumentNullException, but an empty packages array is accepted.
        /// The array is stored by reference, so changing its elements later changes Packages too.
        /// </summary>
        public ImportFullProposalData(ProposalInfoPackage proposalInfoPackage, ImportFullProposalSharedInfo sharedInfo, 
            ImportFullProposalPackage[] packages)
        {
            this.ProposalInfoPackage = proposalInfoPackage ?? throw new ArgumentNullException("proposalInfoPackage");
            this.SharedInfo = sharedInfo ?? throw new ArgumentNullException("sharedInfo");
            this.Packages = packages ?? throw new ArgumentNullException("packages");
        }

        public ProposalInfoPackage ProposalInfoPackage { get; private set; }

        public ImportFullProposalSharedInfo SharedInfo { get; private set; }

        public ImportFullProposalPackage[] Packages { get; private set; }
    }
}

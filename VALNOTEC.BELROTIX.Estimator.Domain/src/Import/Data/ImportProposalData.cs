using System;

using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Данные импорта Proposal </summary>
    public sealed class ImportProposalData
    {
        // methods
        public ImportProposalData(SharedInfo sharedInfo, Package[] packages)
        {
            // Both values are required, but an empty packages array is accepted.
            SharedInfo = sharedInfo ?? throw new ArgumentNullException(nameof(sharedInfo));
            Packages = packages ?? throw new ArgumentNullException(nameof(packages));
        }


        // properties
        /// <summary> Общая информация </summary>
        public SharedInfo SharedInfo { get; private set; }
        /// <summary> Пакеты Package </summary>
        public Package[] Packages { get; private set; }
    }
}

/*
 * Immutable discrete estimate for a full-proposal import. Instead of a distribution method and
 * curve, it carries an array of numbered values, and it links to an ImportFullProposalAliasInfo.
 * IsDiscrete returns true here, while ImportFullProposalEstimateInfo returns false.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    using System;
    using System.Collections.Generic;

    using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

    public sealed class ImportFullProposalDiscreteEstimateInfo : BaseInfo, IImportFullProposalAliasEstimateInfo
    {
        #region Constructor

        /// <summary>
        /// A null pbs, task or alias throws ArgumentException, and null values throws
        /// ArgumentNullException. An empty values array passes, and keys are not checked for order
        /// or duplicates.
        /// </summary>
        private ImportFullProposalDiscreteEstimateInfo(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias, 
            KeyValuePair<Int32, Double>[] values, Boolean isEquivalentHeads, Double? fee)
            : base(id)
        {
            this.PBS = pbs ?? throw new ArgumentException("pbs"); ;
            this.Task = task ?? throw new ArgumentException("task"); ;
            this.Alias = alias ?? throw new ArgumentException("alias");
            // The array is kept by reference, not copied, so later changes the caller makes to its
            // elements show through Values.
            this.Values = values ?? throw new ArgumentNullException("values");
            this.IsEquivalentHeads = isEquivalentHeads;
            this.Fee = fee;
        }

        #endregion


        #region Public Properties 

        public PBSInfo PBS { get; private set; }

        public TaskInfo Task { get; private set; }

        public ImportFullProposalAliasInfo Alias { get; private set; }

        /// <summary>
        /// Gets custom values to be distributed across POP, key represents serial number of the value. 
        /// </summary>
        public KeyValuePair<Int32, Double>[] Values { get; private set; }

        public Boolean IsEquivalentHeads { get; private set; }

        public Double? Fee { get; private set; }

        public Boolean IsDiscrete { get { return true; } }

        #endregion

        #region Factory

        public static class Factory
        {
            
            public static ImportFullProposalDiscreteEstimateInfo Create(Guid id, PBSInfo pbs, TaskInfo task, ImportFullProposalAliasInfo alias,
                KeyValuePair<Int32,Double>[] values, Boolean isEquivalentHeads, Double? fee)
            {
                return new ImportFullProposalDiscreteEstimateInfo(id, pbs, task, alias, values, isEquivalentHeads, fee);
            }
        }

        #endregion Factory
    }
}

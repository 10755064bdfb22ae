/*
 * Records the outcome of an import into one proposal as an aggregate: how many items succeeded,
 * how many failed, and one record per item with its result, task and reason. Callers obtain an
 * instance through Factory.Create, set the two totals, append records with Add, and then call
 * GetSnapshot. GetSnapshot flattens the state into ImportReportSnapshot and its nested data
 * object, stamping the current format version. The snapshot's Records holds the aggregate's own
 * list, not a copy, so records added afterwards also appear in an earlier snapshot.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Payload of a snapshot. GetSnapshot fills every field from the aggregate's state.
    /// </summary>
    public sealed class ImportReportDataSnapShot
    {
        public string ProposalName;

        public int SuccessTotal;
        
        public int FailedTotal;
        
        public IEnumerable<ImportReportRecord> Records;
        
        /// <summary>
        /// Set from ImportReport.CurrentVersion when the snapshot is taken.
        /// </summary>
        public int Version;
    }
    
    public sealed class ImportReportSnapshot
    {
        public Guid Id;

        public Guid Proposal;
        
        public ImportReportDataSnapShot Data;
    }

    public sealed class ImportReportRecord
    {
        public string Result;
        
        public string Task;
        
        public string Reason;
    }

    public sealed class ImportReport : AggregateRoot
    {
        /// <summary>
        /// Holds the last value passed to UpdateSucessTotal. It starts at zero.
        /// </summary>
        public int successTotal;
        
        public int failedTotal;
        
        /// <summary>
        /// Copied into Data.Version of each snapshot, so readers can tell which snapshot layout
        /// they hold.
        /// </summary>
        public static readonly int CurrentVersion = 1;
        
        public static class Factory
        {
            public static ImportReport Create(EntityId id, EntityId proposal, ProposalName proposalName)
            {
                return new ImportReport(id, proposal, proposalName);
            }
        }

        /// <summary>
        /// A null proposal or proposal name throws ArgumentNullException. The record list starts
        /// empty, so Records reads 0 until Add is called.
        /// </summary>
        private ImportReport(EntityId id, EntityId proposal, ProposalName proposalName) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.proposalName = proposalName ?? throw new ArgumentNullException(nameof(proposalName));

            this.records = new List<ImportReportRecord>();
        }

        public EntityId Proposal { get => proposal; }
        
        /// <summary>
        /// Gives the number of records added so far, not the records themselves.
        /// </summary>
        public int Records => records.Count;
        
        /// <summary>
        /// Replaces the total rather than adding to it: calling with 5 and then 3 leaves 3. A
        /// negative value throws, and the previous total is kept.
        /// </summary>
        public void UpdateSucessTotal(int total)
        {
            if (total < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(total));
            }

            successTotal = total;
        }

        /// <summary>
        /// Same rule as the success total: the value is replaced, and a negative value throws
        /// without changing the field.
        /// </summary>
        public void UpdateFailedTotal(int total)
        {
            if (total < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(total));
            }

            failedTotal = total;
        }

        /// <summary>
        /// Null throws ArgumentNullException. Duplicates are accepted, and records keep the order
        /// in which they were added.
        /// </summary>
        public void Add(ImportReportRecord record)
        {
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }

            records.Add(record);
        }

        /// <summary>
        /// Id and Proposal use EntityId's conversion to Guid, and the proposal name is stored
        /// through ToString.
        /// </summary>
        public ImportReportSnapshot GetSnapshot() 
        {
            return new ImportReportSnapshot
            {
                Id = (Guid)id,
                Proposal = (Guid)proposal,
                Data = new ImportReportDataSnapShot
                {
                    SuccessTotal = successTotal,
                    FailedTotal = failedTotal,
                    Records = records,
                    Version = CurrentVersion,
                    ProposalName = proposalName.ToString()
                }
            };
        }

        private EntityId proposal;
        
        private ProposalName proposalName;
        
        private IList<ImportReportRecord> records;
    }
}

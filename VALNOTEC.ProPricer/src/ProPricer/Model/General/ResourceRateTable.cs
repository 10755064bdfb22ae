/*
 * Common base for resource rate tables. It gives access to the shared data buffer and guards
 * against changing the burden algorithm while proposals depend on the table. Each of the two
 * private usage-info classes loads synchronously in its constructor, using a server command keyed
 * by the target's id.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.General;

    public abstract class ResourceRateTable : RateTable
    {
        internal ResourceRateTable()
        {
        }

        internal static VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceRateTableDataBuffer GetDataBuffer(IResourceRateTable target) => 
            ((VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceRateTableDataBuffer) target.Component.DataBuffer);

        /// <summary>
        /// Does nothing when the new burden table uses the same algorithm instance. Otherwise the
        /// work-schedule usage is checked first, but only when the data model supports work
        /// schedules. The proposal algorithm usage is checked after it, and both are passed to
        /// EnsureNoUsage.
        /// </summary>
        protected static void EnsureCorrectProposalAlgoUsage(IResourceRateTable component, BurdenRateTable value)
        {
            if (!ReferenceEquals(component.BurdenRateTable.Algorithm, value.Algorithm))
            {
                if (VALNOTEC.ProPricer.Data.DataModel.SupportsWorkSchedule)
                {
                    ObjectUsageInfo.EnsureNoUsage(new ProposalWithWorkScheduleTableUsageInfo((BusinessEntity) component));
                }
                ObjectUsageInfo.EnsureNoUsage(new ProposalAlgoUsageInfo((BusinessEntity) component));
            }
        }

        private sealed class ProposalAlgoUsageInfo : ServerObjectUsageInfo
        {
            public ProposalAlgoUsageInfo(BusinessEntity target) : base(target, null)
            {
                // Loading in the constructor means that creating this object performs the server
                // query.
                this.LoadSynchronized();
            }

            internal override VALNOTEC.ProPricer.Data.Core.ServerCommand.ObjectUsageFunction GetCommand() => 
                new VALNOTEC.ProPricer.Data.Core.ServerCommand.ResourceRateTable_ProposalAlgoUsageInfo(base.Target.Id);
        }

        private sealed class ProposalWithWorkScheduleTableUsageInfo : ServerObjectUsageInfo
        {
            public ProposalWithWorkScheduleTableUsageInfo(BusinessEntity target) : base(target, null)
            {
                this.LoadSynchronized();
            }

            internal override VALNOTEC.ProPricer.Data.Core.ServerCommand.ObjectUsageFunction GetCommand() => 
                new VALNOTEC.ProPricer.Data.Core.ServerCommand.ResourceRateTable_ProposalWithWSTableUsageInfo(base.Target.Id);
        }
    }
}

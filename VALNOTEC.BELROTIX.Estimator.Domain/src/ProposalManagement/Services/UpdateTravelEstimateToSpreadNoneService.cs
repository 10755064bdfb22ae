using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    /// <summary>
    /// Switches a travel estimate to the None method, storing as explicit values what its current
    /// spread gives per period.
    /// </summary>
    public sealed class UpdateTravelEstimateToSpreadNoneService : IUpdateTravelEstimateToSpreadNoneService
    {
        private readonly IServiceProvider provider;

        public UpdateTravelEstimateToSpreadNoneService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task Update(TravelEstimate estimate, EntityId proposalId)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            var curveLibrary = await this.provider.GetService<ICurveLibraryRepository>()
                .FindByProposalAsync(proposalId);

            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposalId);
            }

            var proposal = await this.provider.GetService<IProposalRepository>()
                .FindByAsync(proposalId);

            if (proposal == null)
            {
                throw new ProposalNotFoundException(proposalId);
            }

            var task = await this.provider.GetService<ITaskRepository>().FindByAsync(estimate.Task);
            if (task == null)
            {
                throw new TaskNotFoundException(estimate.Task);
            }

            var converterService = new DurationConverterService();

            // Without a proposal period there is no task period, and the offset falls back to the
            // estimate's own duration offset.
            Period taskPeriod = proposal.HasPeriod ? converterService.ConvertFrom(task.Duration, proposal.Period) : null;

            var spreadService = new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));
            var info = await this.provider.GetService<ISpreadCalculationInfoService>()
                .GetSpreadCalculationInfo(estimate, false);

            List<SpreadValue> distribution = spreadService.GetSpreadDistribution(info);

            estimate.AssignNoneMethod(distribution, new UpdateTravelEstimateDiscreteValueService(this.provider).GetOffset(estimate.Duration, taskPeriod, proposal.Timescale));
        }
    }
}

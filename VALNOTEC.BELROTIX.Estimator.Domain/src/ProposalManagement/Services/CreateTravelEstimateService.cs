/*
 * Builds a new TravelEstimate for one task and travel entry of a proposal, in one of three ways: a
 * total amount spread evenly over the task duration, a single value placed at the period that
 * contains a given date, or a single value placed at a given position. Each CreateAsync overload
 * first runs Validate to check that the PBS, task and travel belong together. It then loads the
 * proposal's travel rate table, expense library and travel info, and feeds their snapshots into a
 * TravelEstimateCalculationService. GetExpenses turns that calculator's trip cost breakdown into
 * expense rows. The finished estimate is checked for duplicates and is either returned or rejected
 * with an exception; nothing here stores it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateTravelEstimateService : ICreateTravelEstimateService
    {
        /// <summary>
        /// Kept so that services needed by only some paths (verification, curve library, proposal
        /// repository) can be resolved on each call instead of at construction.
        /// </summary>
        private readonly IServiceProvider provider;
        private readonly ITravelRateTableRepository trtRepository;
        private readonly ITravelExpenseLibraryRepository expenseLibraryRepository;
        private readonly IProposalTravelInfoRepository travelInfoRepository;

        /// <summary>
        /// Only the provider is null-checked; the three repositories are resolved from it once and
        /// reused by every CreateAsync call on this instance.
        /// </summary>
        public CreateTravelEstimateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.trtRepository = provider.GetService<ITravelRateTableRepository>();
            this.expenseLibraryRepository = provider.GetService<ITravelExpenseLibraryRepository>();
            this.travelInfoRepository = provider.GetService<IProposalTravelInfoRepository>();
        }

        /// <summary>
        /// Spreads a total amount evenly across the task duration using the proposal's system EVEN
        /// curve, with the amount passed through PPMath.Round to zero digits. days and people only
        /// feed the trip cost calculation that produces the expense quantities.
        /// </summary>
        public async Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, double amount, double days, short people)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            // Rounded once up front so that the days stored on the estimate and the days used for
            // the expense calculation are the same value.
            days = PPMath.Round(days, 2);

            var verificationService = provider.GetService<IVerifyTravelEstimateService>();

            // Needs a curve library for the proposal; GetCurveAsync throws
            // CurveLibraryDataNotFoundException when there is none.
            var evenCurve = await GetCurveAsync(aggregateInfo.Task.Proposal, new CurveKey((StandardName)"EVEN", CurveType.System));

            // The spread is built over the task's own duration value, with a DurationConstraint
            // made from that same value.
            var duration = new VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Duration(aggregateInfo.Task.Duration.Value, new DurationConstraint(aggregateInfo.Task.Duration.Value.Value));

            var spread = SpreadInfo.Factory.Create(evenCurve, SpreadMethod.Even, PPMath.Round(amount, 0), duration);

            // All three lookups are keyed by the task's proposal, which Validate has already
            // matched against the PBS and travel proposals.
            var trt = await trtRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);
            var proposalTravelInfo = await travelInfoRepository.FindByAsync(aggregateInfo.Task.Proposal);
            var expenseLibrary = await expenseLibraryRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);

            var calculator = new TravelEstimateCalculationService();
            // Load must run before GetExpenses, which asks this calculator for the trip cost
            // breakdown.
            calculator.Load(aggregateInfo.Task.Proposal, trt.GetSnapshot(), expenseLibrary.GetSnapshot(), proposalTravelInfo.GetSnapshot());

            // Rates are copied onto expenses only when the rate table has no timescale.
            // Otherwise each expense holds quantities only.
            var expenses = GetExpenses(aggregateInfo.Travel.Destination.Id.Value, days, people, calculator, trt.Timescale == TimeUnit.None)
                .Select(e => TravelEstimateExpense.Factory.CreateFrom(e));

            // A null is passed where the other overloads pass explicit spread values. Because
            // Select is deferred, CreateFrom runs only when the factory enumerates expenses.
            var travelEstimate = TravelEstimate.Factory.Create(
                EntityId.NextId(),
                aggregateInfo.PBS.Id,
                aggregateInfo.Task.Id,
                aggregateInfo.Travel.Id,
                people,
                days,
                spread,
                null,
                expenses: expenses);

            // The duplicate check runs on the fully built estimate. On a hit, the thrown exception
            // carries both the estimate and the verification result.
            var verification = await verificationService.IsDuplicatedAsync(travelEstimate);

            if (verification.IsDuplicated)
            {
                throw new TravelEstimateDuplicatedException(travelEstimate, verification);
            }

            return travelEstimate;
        }


        /// <summary>
        /// Places one value, rounded to zero digits, at the position of the task period that
        /// contains the given date; the spread itself has an empty curve, method None and a zero
        /// amount. Unlike the other overloads, this one loads the proposal, which must exist and
        /// have a period defined.
        /// </summary>
        public async Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, DateTime period, double value, double days, short people)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            days = PPMath.Round(days, 2);

            var verificationService = provider.GetService<IVerifyTravelEstimateService>();

            //even but will be overridden for the given value
            var duration = new VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Duration(aggregateInfo.Task.Duration.Value, new DurationConstraint(aggregateInfo.Task.Duration.Value.Value));

            // GetProposalAsync throws ProposalNotFoundException when the proposal is missing.
            var proposal = await GetProposalAsync(aggregateInfo.Task.Proposal);

            if (!proposal.HasPeriod)
            {
                throw new ProposalPeriodNotDefinedException(proposal);
            }

            var durationConverter = new DurationConverterService();

            // The task duration is mapped onto the proposal's period to get the task's own
            // periods. The date is then located within them using the proposal's timescale unit
            // and fiscal offset.
            VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Period taskPeriods = durationConverter.ConvertFrom(aggregateInfo.Task.Duration, proposal.Period);

            var position = taskPeriods.GetPosition(period, proposal.Timescale.Unit(), proposal.FiscalOffset);

            // With no curve, method None and amount 0, the single SpreadValue passed below is the
            // only amount this spread carries.
            var spread = SpreadInfo.Factory.Create(CurveInfo.Empty, SpreadMethod.None, 0, duration);

            var trt = await trtRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);
            var proposalTravelInfo = await travelInfoRepository.FindByAsync(aggregateInfo.Task.Proposal);
            var expenseLibrary = await expenseLibraryRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);

            var calculator = new TravelEstimateCalculationService();
            calculator.Load(aggregateInfo.Task.Proposal, trt.GetSnapshot(), expenseLibrary.GetSnapshot(), proposalTravelInfo.GetSnapshot());

            var expenses = GetExpenses(aggregateInfo.Travel.Destination.Id.Value, days, people, calculator, trt.Timescale == TimeUnit.None)
                .Select(e => TravelEstimateExpense.Factory.CreateFrom(e));

            var travelEstimate = TravelEstimate.Factory.Create(
                EntityId.NextId(),
                aggregateInfo.PBS.Id,
                aggregateInfo.Task.Id,
                aggregateInfo.Travel.Id,
                people,
                days,
                spread,
                new[]
                {
                    new SpreadValue(
                        position, 
                        PPMath.Round(value, 0))
                },
                expenses: expenses);

            var verification = await verificationService.IsDuplicatedAsync(travelEstimate);

            if (verification.IsDuplicated)
            {
                throw new TravelEstimateDuplicatedException(travelEstimate, verification);
            }

            return travelEstimate;
        }

        /// <summary>
        /// Same as the date-based overload, except that the caller supplies the position directly.
        /// The proposal is therefore not loaded and no proposal period is required.
        /// </summary>
        public async Task<TravelEstimate> CreateAsync(TravelEstimateAggregateInfo aggregateInfo, int position, double value, double days, short people)
        {
            if (aggregateInfo == null)
            {
                throw new ArgumentNullException(nameof(aggregateInfo));
            }

            Validate(aggregateInfo);

            days = PPMath.Round(days, 2);

            var verificationService = provider.GetService<IVerifyTravelEstimateService>();

            //even but will be overridden for the given value
            var duration = new VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects.Duration(aggregateInfo.Task.Duration.Value, new DurationConstraint(aggregateInfo.Task.Duration.Value.Value));

            var spread = SpreadInfo.Factory.Create(CurveInfo.Empty, SpreadMethod.None, 0, duration);

            var trt = await trtRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);
            var proposalTravelInfo = await travelInfoRepository.FindByAsync(aggregateInfo.Task.Proposal);
            var expenseLibrary = await expenseLibraryRepository.FindByProposalAsync(aggregateInfo.Task.Proposal);

            var calculator = new TravelEstimateCalculationService();
            calculator.Load(aggregateInfo.Task.Proposal, trt.GetSnapshot(), expenseLibrary.GetSnapshot(), proposalTravelInfo.GetSnapshot());

            var expenses = GetExpenses(aggregateInfo.Travel.Destination.Id.Value, days, people, calculator, trt.Timescale == TimeUnit.None)
                .Select(e => TravelEstimateExpense.Factory.CreateFrom(e));

            var travelEstimate = TravelEstimate.Factory.Create(
                EntityId.NextId(),
                aggregateInfo.PBS.Id,
                aggregateInfo.Task.Id,
                aggregateInfo.Travel.Id,
                people,
                days,
                spread,
                new[]
                {
                    new SpreadValue(
                        position,
                        PPMath.Round(value, 0))
                },
                expenses);

            var verification = await verificationService.IsDuplicatedAsync(travelEstimate);

            if (verification.IsDuplicated)
            {
                throw new TravelEstimateDuplicatedException(travelEstimate, verification);
            }

            return travelEstimate;
        }

        /// <summary>
        /// Finds the curve for the key in the proposal's curve library, throwing when the proposal
        /// has no library at all.
        /// </summary>
        private async Task<CurveInfo> GetCurveAsync(EntityId proposal, CurveKey key)
        {
            var curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();

            var curveLibrary = await curveLibraryRepository.FindByProposalAsync(proposal);

            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposal);
            }

            return curveLibrary.GetCurveInfoBy(key);
        }


        /// <summary>
        /// Resolves the proposal repository on each call and turns a missing proposal into
        /// ProposalNotFoundException rather than returning null.
        /// </summary>
        private async Task<Proposal> GetProposalAsync(EntityId id)
        {
            var proposalrepository = provider.GetService<IProposalRepository>();

            Proposal proposal = await proposalrepository.FindByAsync(id);

            if (proposal == null)
            {
                throw new ProposalNotFoundException(id);
            }

            return proposal;
        }

        /// <summary>
        /// Requires the PBS, task and travel to point at the same proposal, and the task and travel
        /// to both belong to the given PBS. The proposal checks run first, so a travel from another
        /// proposal raises ProposalMismatchException, not PBSMismatchException.
        /// </summary>
        private void Validate(TravelEstimateAggregateInfo args)
        {
            if (args.PBS.Proposal != args.Task.Proposal)
            {
                throw new ProposalMismatchException(args.PBS.Proposal, args.Task.Proposal);
            }
            if (args.PBS.Proposal != args.Travel.Proposal)
            {
                throw new ProposalMismatchException(args.PBS.Proposal, args.Travel.Proposal);
            }

            if (args.PBS.Id != args.Travel.ProposalBreakdownStructure)
            {
                throw new PBSMismatchException(args.PBS.Id, args.Travel.ProposalBreakdownStructure);
            }

            if (args.PBS.Id != args.Task.ProposalBreakdownStructure)
            {
                throw new PBSMismatchException(args.PBS.Id, args.Task.ProposalBreakdownStructure);
            }
        }

        /// <summary>
        /// Asks the calculator for the trip cost breakdown for the destination, people and days.
        /// Each expense's definition id and three quantities are copied into a snapshot, giving an
        /// empty list when the breakdown has no expenses.
        /// </summary>
        private List<TravelEstimateExpenseSnapshot> GetExpenses(Guid destinationId, double days, short people, TravelEstimateCalculationService calculator, bool addRates)
        {
            var costInfo = calculator.GetCostInfoByTrip(destinationId, people, days, 0d);

            var expenseSnapShots = new List<TravelEstimateExpenseSnapshot>();

            foreach (var expense in costInfo.GetExpenses())
            {
                var expenseSnapshot = new TravelEstimateExpenseSnapshot()
                {
                    ExpenseId = expense.ExpenseDefinitionId,
                    Quantity = expense.Quantity,
                    Quantity2 = expense.Quantity2,
                    Quantity3 = expense.Quantity3
                };

                // When addRates is false the Rate fields are left unset, so the snapshot carries
                // quantities only.
                if (addRates)
                {
                    expenseSnapshot.Rate = expense.Rate;
                    expenseSnapshot.Rate2 = expense.Rate2;
                    expenseSnapshot.Rate3 = expense.Rate3;
                }

                expenseSnapShots.Add(expenseSnapshot);
            }

            return expenseSnapShots;
        }
    }
}

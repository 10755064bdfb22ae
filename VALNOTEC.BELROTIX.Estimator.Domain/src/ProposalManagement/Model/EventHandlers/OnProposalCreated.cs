/*
 * Reacts to a newly created proposal by building its set of per-proposal library records
 * (accounting calendar, curves, destinations, indirect pools, rate bands, resource fields,
 * resources and travel expenses). Each record gets a fresh id from EntityId.NextId(), is tied back
 * to @event.Proposal.Id, and is handed to its repository, which is resolved from the injected
 * service provider. When the proposal was not built from a template, the handler also creates
 * general info, integration info, travel info, notes and text records, seeded with hardcoded
 * defaults and the system-wide report settings. The records placed in the shared events list are
 * returned together in one DomainEventResponse.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Data.Proposal;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;
    using SharedKernel.ValueObjects;
    using SystemSettings.Model;

    /// <summary>
    /// Defines the <see cref="OnProposalCreated" />
    /// </summary>
    public sealed class OnProposalCreated : IDomainEventHandler<ProposalCreated>
    {
        /// <summary>
        /// Defines the provider
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalCreated"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnProposalCreated(IServiceProvider provider)
        {
            // A missing provider fails here, at construction, instead of on the first event, when
            // every repository lookup would need it.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="ProposalCreated"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public async Task<DomainEventResponse> HandleAsync(ProposalCreated @event, IDomainContext context)
        {
            // Both the unconditional library step and the non-template step append to this list,
            // so the returned response carries whichever records each path built.
            var events = new List<IDomainEventRecorder>();

            var acRepository = provider.GetService<IAccountingCalendarLibraryRepository>();

            // Each handled event yields one library of each kind, each with its own new id and the
            // same owning proposal id.
            var accountingCalendar = AccountingCalendarLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            acRepository.Create(accountingCalendar);

            var cuRepository = provider.GetService<ICurveLibraryRepository>();

            var curveLibrary = CurveLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            cuRepository.Create(curveLibrary);

            var deRepository = provider.GetService<IDestinationLibraryRepository>();

            var destinationLibrary = DestinationLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            deRepository.Create(destinationLibrary);

            var ipRepository = provider.GetService<IIndirectPoolLibraryRepository>();

            var indirectPoolLibrary = IndirectPoolLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            ipRepository.Create(indirectPoolLibrary);

            var rbRepository = provider.GetService<IRateBandLibraryRepository>();

            var rateBandLibrary = RateBandLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            rbRepository.Create(rateBandLibrary);

            var rfRepository = provider.GetService<IResourceFieldLibraryRepository>();

            var resourceFieldLibrary = ResourceFieldLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            rfRepository.Create(resourceFieldLibrary);

            var reRepository = provider.GetService<IResourceLibraryRepository>();

            var resourceLibrary = ResourceLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            reRepository.Create(resourceLibrary);

            var teRepository = provider.GetService<ITravelExpenseLibraryRepository>();

            var travelExpenseLibrary = TravelExpenseLibrary.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

            teRepository.Create(travelExpenseLibrary);

            // The libraries are added as IDomainEventRecorder so the response can carry them as
            // the records produced by this event.
            events.AddRange(new List<IDomainEventRecorder>
            {
                curveLibrary,
                destinationLibrary,
                indirectPoolLibrary,
                rateBandLibrary,
                resourceFieldLibrary,
                resourceLibrary,
                travelExpenseLibrary,
            });

            // With FromTemplate set, this block is skipped and the response holds only the library
            // records added above.
            if (!@event.FromTemplate)
            {
                var reportDefaultsSettingRepository = provider.GetService<IReportDefaultsRepository>();

                // The system-wide report defaults are read before general info is built because
                // its footer and headlines seed the new proposal's report settings.
                var reportDefaultsSetting = await reportDefaultsSettingRepository.GetAsync();

                var ggiRepository = provider.GetService<IProposalGeneralInfoRepository>();

                var defaults = GetDefaults();

                // The ?. operators turn a null Settings into null footer and headline arguments
                // instead of an exception.
                var reportSettings = new ReportSettings(reportDefaultsSetting.Settings?.ReportFooter, reportDefaultsSetting.Settings?.HeadLines);

                // The factory applies the fixed defaults first, then Update overlays the report
                // settings; both must happen before the record goes to the repository.
                var proposalGeneralInfo = ProposalGeneralInfo.Factory.Create(EntityId.NextId(), @event.Proposal.Id, defaults);
                proposalGeneralInfo.Update(reportSettings);

                ggiRepository.Create(proposalGeneralInfo);

                var propIntRepository = provider.GetService<IProposalIntegrationInfoRepository>();

                // The third argument is passed as null, with ! silencing the nullable warning, so
                // integration info starts with nothing set for it.
                var propIntInfo = ProposalIntegrationInfo.Factory.Create(EntityId.NextId(), @event.Proposal.Id, null!);

                propIntRepository.Create(propIntInfo);

                var propTriInfoRepository = provider.GetService<IProposalTravelInfoRepository>();
                // Travel info gets its own fixed default set, separate from the general proposal
                // defaults.
                var triInfoDefaults = GetTravelInfoDefaults();
                var triInfo = ProposalTravelInfo.Factory.Create(EntityId.NextId(), @event.Proposal.Id, triInfoDefaults);

                propTriInfoRepository.Create(triInfo);

                var proNotRepository = provider.GetService<IProposalNotesRepository>();
                var proNot = ProposalNotes.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

                proNotRepository.Create(proNot);

                var proTextRepository = provider.GetService<IProposalTextRepository>();
                var proText = ProposalText.Factory.Create(EntityId.NextId(), @event.Proposal.Id);

                proTextRepository.Create(proText);

                // These five records exist only on the non-template path, so they are appended
                // after the check; a template-based proposal's response never includes them.
                events.AddRange(new List<IDomainEventRecorder>
                {
                    proposalGeneralInfo,
                    propIntInfo,
                    triInfo,
                    proNot,
                    proText,
                });
            }

            // Awaiting Task.FromResult just unwraps the response built from the events list.
            return await Task.FromResult(new DomainEventResponse(events));
        }

        /// <summary>
        /// The GetDefaults
        /// </summary>
        /// <returns>The <see cref="ProposalDefaults"/></returns>
        private ProposalDefaults GetDefaults()
        {
            // Fixed starting values for a new proposal: two decimal places for resources and
            // equivalent heads, the breakdown labelled "WBS", alphabetic sorting of the breakdown
            // and task ids, task ids labelled "TASK ID" with length 20, custom text linked to
            // Task, 160 default account hours and a cost fee base. OnProposalTemplateCreated
            // builds the same set, so editing one leaves the two out of step.
            return new ProposalDefaults
            {
                ResourceDecimalPrecision = new ProposalResourceDecimalPrecision(2),
                PBSName = (PBSName)"WBS",
                PBSSortOrder = PBSSortOrder.Alphabetic,
                TaskIdName = (TaskIdName)"TASK ID",
                TaskIdLength = (StandardMaxLength)20,
                TaskIdSortType = TaskIdSortOrder.Alphabetic,
                TextLinkType = TaskCustomFieldTextLink.Task,
                DefaultAccountHours = new DefaultAccountHours(160),
                EquivalentHeadDecimalPrecision = new EquivalentHeadDecimalPrecision(2),
                FeeBase = FeeBaseType.Cost,
            };
        }

        /// <summary>
        /// Supplies the travel info starting values used for non-template proposals.
        /// </summary>
        private ProposalTravelInfoDefaults GetTravelInfoDefaults()
        {
            // One person per car, misc quantity figured by days, and a per diem factor of 1 for
            // single, first and last days.
            return new ProposalTravelInfoDefaults
            {
                PeoplePerCar = new TravelInfoPeoplePerCar(1),
                MiscQtyFormula = TravelMiscQtyFormula.Days,
                PerDiemSingleDayPercent = (PerDiemRateFactor)1d,
                PerDiemFirstDayPercent = (PerDiemRateFactor)1d,
                PerDiemLastDayPercent = (PerDiemRateFactor)1d,
            };
        }
    }
}

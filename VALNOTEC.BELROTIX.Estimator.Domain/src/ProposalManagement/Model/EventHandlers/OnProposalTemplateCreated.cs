/*
 * When a proposal template is created, it gives the template the same five supporting records that
 * a non-template proposal receives: general info, integration info, travel info, notes and text.
 * Each record is keyed to @event.Template.Id. General info starts from hardcoded defaults, which
 * are then overlaid with the system-wide report footer and headlines. A template made from an
 * existing proposal skips all of this and returns an empty response. Otherwise the five records
 * are returned together in one DomainEventResponse.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Threading.Tasks;
    using Data.Proposal;
    using DomainEvents;
    using Template.Model.DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;
    using SharedKernel.ValueObjects;
    using SystemSettings.Model;

    /// <summary>
    /// Defines the <see cref="OnProposalTemplateCreated" />
    /// </summary>
    public sealed class OnProposalTemplateCreated : IDomainEventHandler<ProposalTemplateCreated>
    {
        /// <summary>
        /// Defines the provider
        /// </summary>
        private readonly IServiceProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalTemplateCreated"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnProposalTemplateCreated(IServiceProvider provider)
        {
            // Fails at construction when no provider is supplied, because every repository below
            // is resolved through it.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="ProposalTemplateCreated"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public async Task<DomainEventResponse> HandleAsync(ProposalTemplateCreated @event, IDomainContext context)
        {
            // A template created from a proposal gets none of these records and an empty response;
            // only templates created without a source proposal continue.
            if(@event.FromProposal)
               return await Task.FromResult(new DomainEventResponse());

            var reportDefaultsSettingRepository = provider.GetService<IReportDefaultsRepository>();

            // The stored report defaults feed the template's report settings, so they are read
            // before general info is built.
            var reportDefaultsSetting = await reportDefaultsSettingRepository.GetAsync();

            var ggiRepository = provider.GetService<IProposalGeneralInfoRepository>();

            var defaults = GetDefaults();

            // A null Settings gives null footer and headlines through ?. rather than throwing.
            var reportSettings = new ReportSettings(reportDefaultsSetting.Settings?.ReportFooter, reportDefaultsSetting.Settings?.HeadLines);

            // The template id is used where OnProposalCreated uses the proposal id, so these
            // records hang off the template. The defaults are applied at creation, then Update
            // sets the report settings before the record reaches the repository.
            var proposalGeneralInfo = ProposalGeneralInfo.Factory.Create(EntityId.NextId(), @event.Template.Id, defaults);
            proposalGeneralInfo.Update(reportSettings);

            ggiRepository.Create(proposalGeneralInfo);

            var propIntRepository = provider.GetService<IProposalIntegrationInfoRepository>();

            // Integration info is created with a null third argument, the ! only silencing the
            // nullable warning.
            var propIntInfo = ProposalIntegrationInfo.Factory.Create(EntityId.NextId(), @event.Template.Id, null!);

            propIntRepository.Create(propIntInfo);

            var propTriInfoRepository = provider.GetService<IProposalTravelInfoRepository>();
            var triInfoDefaults = GetTravelInfoDefaults();
            // Travel info starts from the fixed travel defaults built by GetTravelInfoDefaults.
            var triInfo = ProposalTravelInfo.Factory.Create(EntityId.NextId(), @event.Template.Id, triInfoDefaults);
            propTriInfoRepository.Create(triInfo);

            var proNotRepository = provider.GetService<IProposalNotesRepository>();
            var proNot = ProposalNotes.Factory.Create(EntityId.NextId(), @event.Template.Id);

            proNotRepository.Create(proNot);

            var proTextRepository = provider.GetService<IProposalTextRepository>();
            var proText = ProposalText.Factory.Create(EntityId.NextId(), @event.Template.Id);

            proTextRepository.Create(proText);

            // The five records go back in one response in creation order. Awaiting Task.FromResult
            // only unwraps that value.
            return await Task.FromResult(new DomainEventResponse(proposalGeneralInfo, propIntInfo, triInfo, proNot, proText));
        }

        /// <summary>
        /// The GetDefaults
        /// </summary>
        /// <returns>The <see cref="ProposalDefaults"/></returns>
        private ProposalDefaults GetDefaults()
        {
            // The same fixed starting values used for new proposals: precision 2, "WBS" breakdown
            // name, alphabetic orders, "TASK ID" with length 20, Task text link, 160 account hours
            // and a cost fee base. Keep this in line with OnProposalCreated when changing either
            // one.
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

        private ProposalTravelInfoDefaults GetTravelInfoDefaults()
        {
            // One person per car, misc quantity by days, and per diem factors of 1 for single,
            // first and last days, the same as in OnProposalCreated.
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

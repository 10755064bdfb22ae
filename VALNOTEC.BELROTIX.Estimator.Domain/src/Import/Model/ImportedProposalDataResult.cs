/*
 * Bundles everything produced by importing a proposal: the proposal and its general, travel, notes
 * and text parts, the workflow, the imported source data, and the task and local resource custom
 * fields. GetRecorders hands all of these out as one list of event recorders, so a caller can go
 * over them in a single pass. Both custom field sequences start as empty arrays, so GetRecorders
 * works even when they were never assigned.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class ImportedProposalDataResult
    {
        public IEnumerable<TaskCustomFieldDefinition> TaskCustomFields
        {
            get => taskCustomFields;
            set => taskCustomFields = value;
        }
        /// <summary>
        /// Starts as an empty array so that AddRange in GetRecorders adds nothing by default.
        /// Assigning null here makes that AddRange throw ArgumentNullException.
        /// </summary>
        IEnumerable<TaskCustomFieldDefinition> taskCustomFields = Array.Empty<TaskCustomFieldDefinition>();

        public IEnumerable<LocalResourceCustomField> LocalCustomFields
        {
            get => localCustomFields;
            set => localCustomFields = value;
        }
        IEnumerable<LocalResourceCustomField> localCustomFields = Array.Empty<LocalResourceCustomField>();

        public Proposal Proposal { get; set; }

        public ImportedSourceData SourceData { get; set; }

        public ProposalGeneralInfo GeneralInfo { get; set; }

        public ProposalTravelInfo TravelInfo { get; set; }

        public ProposalNotes Notes { get; set; }

        public ProposalText Text { get; set; }

        public Workflow.Model.Workflow Workflow { get; set; }

        /// <summary>
        /// Builds the list in a fixed order: the proposal parts and workflow, then the rate tables,
        /// then the eight libraries, then the task and local custom fields. SourceData must be set
        /// before the call, because it is read without a null check. Only the two rate tables are
        /// skipped when null. The other properties and libraries are added as they are, so an unset
        /// one becomes a null entry in the list.
        /// </summary>
        public IEnumerable<IDomainEventRecorder> GetRecorders()
        {
            List<IDomainEventRecorder> recorders = new List<IDomainEventRecorder>();
            recorders.Add(Proposal);
            recorders.Add(GeneralInfo);
            recorders.Add(TravelInfo);
            recorders.Add(Notes);
            recorders.Add(Text);
            recorders.Add(Workflow);

            // The direct and travel rate tables are treated as optional: each is added only when
            // present.
            if (this.SourceData.DirectRateTable != null)
            {
                recorders.Add(this.SourceData.DirectRateTable);
            }

            if (this.SourceData.TravelRateTable != null)
            {
                recorders.Add(this.SourceData.TravelRateTable);
            }

            recorders.Add(this.SourceData.AccountingCalendarLibrary);
            recorders.Add(this.SourceData.CurveLibrary);
            recorders.Add(this.SourceData.DestinationLibrary);
            recorders.Add(this.SourceData.IndirectPoolLibrary);
            recorders.Add(this.SourceData.RateBandLibrary);
            recorders.Add(this.SourceData.ResourceFieldLibrary);
            recorders.Add(this.SourceData.ResourceLibrary);
            recorders.Add(this.SourceData.TravelExpenseLibrary);

            recorders.AddRange(this.TaskCustomFields);
            recorders.AddRange(this.LocalCustomFields);
            return recorders;
        }
    }
}

/*
 * Builds the Entity Framework Core model by registering each persisted data type with the model
 * builder and passing that type's builder to a matching Configure overload.
 * Configure(ModelBuilder) is the single entry point. For each type T it calls
 * modelBuilder.Entity<T>, which adds T to the model if it is not already there and then runs the
 * given action on an EntityTypeBuilder<T>. Because the action is the method group Configure,
 * overload resolution picks the Configure method that takes EntityTypeBuilder<T>, so each type's
 * settings come from that overload. Nothing is shared between the calls except the model builder
 * they all write into.
 */
#nullable enable

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using NodaTime;


namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Mapping
{
    public partial class DefaultMappingStrategy : IMappingStrategy
    {
        /// <summary>
        /// A type left off this list gets no Configure overload applied here, though EF Core can
        /// still pick it up through a navigation property of a mapped type or a DbSet on the
        /// context. Listing a type twice does not throw: Entity&lt;T&gt; returns the existing
        /// builder, and the overload runs again on top of the earlier settings.
        /// </summary>
        public void Configure(ModelBuilder modelBuilder)
        {
            // Each line is the same as modelBuilder.Entity<T>(b => Configure(b)). If a newly
            // listed type has no Configure overload accepting EntityTypeBuilder<T>, the build
            // fails instead of the mapping being skipped silently. These ten calls cover the types
            // named with the Proposal prefix.
            modelBuilder.Entity<DataModel.ProposalData>(Configure);
            modelBuilder.Entity<DataModel.ProposalGeneralInfoData>(Configure);
            modelBuilder.Entity<DataModel.ProposalIntegrationInfoData>(Configure);
            modelBuilder.Entity<DataModel.ProposalTravelInfoData>(Configure);
            modelBuilder.Entity<DataModel.ProposalNotesData>(Configure);
            modelBuilder.Entity<DataModel.ProposalTextData>(Configure);
            modelBuilder.Entity<DataModel.ImportReportData>(Configure);
            modelBuilder.Entity<DataModel.WhatIfReportData>(Configure);
            modelBuilder.Entity<DataModel.ProposalLastAccessData>(Configure);
            modelBuilder.Entity<DataModel.ProposalLastUpdateData>(Configure);

            // EF Core adds a type to the model as soon as a relationship refers to it. So the
            // order of these calls groups related types for reading and is not needed to satisfy
            // references between them. This block registers the eight library types.
            modelBuilder.Entity<DataModel.AccountingCalendarLibraryData>(Configure);
            modelBuilder.Entity<DataModel.CurveLibraryData>(Configure);
            modelBuilder.Entity<DataModel.IndirectPoolLibraryData>(Configure);
            modelBuilder.Entity<DataModel.RateBandLibraryData>(Configure);
            modelBuilder.Entity<DataModel.ResourceFieldLibraryData>(Configure);
            modelBuilder.Entity<DataModel.ResourceLibraryData>(Configure);
            modelBuilder.Entity<DataModel.TravelExpenseDefinitionLibraryData>(Configure);
            modelBuilder.Entity<DataModel.DestinationLibraryData>(Configure);

            // Eight item types follow, registered in the same way as the library types above them.
            modelBuilder.Entity<DataModel.AccountingCalendarData>(Configure);
            modelBuilder.Entity<DataModel.ResourceData>(Configure);
            modelBuilder.Entity<DataModel.RateBandData>(Configure);
            modelBuilder.Entity<DataModel.DestinationData>(Configure);
            modelBuilder.Entity<DataModel.TravelExpenseDefinitionData>(Configure);
            modelBuilder.Entity<DataModel.CurveData>(Configure);
            modelBuilder.Entity<DataModel.ResourceFieldData>(Configure);
            modelBuilder.Entity<DataModel.ResourceFieldValueData>(Configure);

            // Table and element types are registered as pairs here and in the indirect, rate band
            // and travel blocks below. Each generic argument is a distinct type, so each member of
            // a pair gets its own overload.
            modelBuilder.Entity<DataModel.DirectRateTableData>(Configure);
            modelBuilder.Entity<DataModel.DirectRateTableElementData>(Configure);

            modelBuilder.Entity<DataModel.DefaultResourceFieldInfoData>(Configure);

            // These four indirect-rate types each resolve to a separate overload, even where their
            // names suggest they share a shape.
            modelBuilder.Entity<DataModel.IndirectRateTableData>(Configure);
            modelBuilder.Entity<DataModel.IndirectRateTableElementData>(Configure);
            modelBuilder.Entity<DataModel.IndirectPoolData>(Configure);
            modelBuilder.Entity<DataModel.IndirectRateInfoData>(Configure);

            modelBuilder.Entity<DataModel.RateBandTableData>(Configure);
            modelBuilder.Entity<DataModel.RateBandTableElementData>(Configure);

            // There are three travel rate types here, because the element has a further expense
            // type beneath it.
            modelBuilder.Entity<DataModel.TravelRateTableData>(Configure);
            modelBuilder.Entity<DataModel.TravelRateTableElementData>(Configure);
            modelBuilder.Entity<DataModel.TravelRateTableElementExpenseData>(Configure);

            modelBuilder.Entity<DataModel.DefaultTravelResourceFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.DefaultTravelExpenseResourceFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.ResourceAliasData>(Configure);

            // These four calls and the nine travel calls at 70 repeat a similar pattern of
            // estimate, value and field info types. The two sets stay separate overloads, so a
            // change to one set does not carry over to the other.
            modelBuilder.Entity<DataModel.ResourceEstimateData>(Configure);
            modelBuilder.Entity<DataModel.DiscreteValueData>(Configure);
            modelBuilder.Entity<DataModel.AliasResourceFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.AliasLocalResourceCustomFieldInfoData>(Configure);

            modelBuilder.Entity<DataModel.TravelData>(Configure);
            modelBuilder.Entity<DataModel.TravelResourceFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.TravelLocalResourceCustomFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.TravelExpenseData>(Configure);
            modelBuilder.Entity<DataModel.TravelExpenseResourceFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.TravelExpenseLocalResourceCustomFieldInfoData>(Configure);
            modelBuilder.Entity<DataModel.TravelEstimateData>(Configure);
            modelBuilder.Entity<DataModel.TravelEstimateExpenseData>(Configure);
            modelBuilder.Entity<DataModel.TravelDiscreteValueData>(Configure);

            modelBuilder.Entity<DataModel.LocalResourceCustomFieldData>(Configure);
            modelBuilder.Entity<DataModel.LocalResourceCustomFieldValueData>(Configure);
            
            // Three breakdown structure types, each configured on its own.
            modelBuilder.Entity<DataModel.ProposalBreakdownStructureData>(Configure);
            modelBuilder.Entity<DataModel.PBSContentData>(Configure);
            modelBuilder.Entity<DataModel.PBSAttachmentContentData>(Configure);

            modelBuilder.Entity<DataModel.TaskCustomFieldDefinitionData>(Configure);
            modelBuilder.Entity<DataModel.TaskCustomFieldDefinitionListValueData>(Configure);

            // These are the four task types. Together with the custom field definitions at 87 they
            // make up six task-related registrations before the activity blocks.
            modelBuilder.Entity<DataModel.TaskData>(Configure);
            modelBuilder.Entity<DataModel.TaskContentData>(Configure);
            modelBuilder.Entity<DataModel.TaskCustomFieldValueData>(Configure);
            modelBuilder.Entity<DataModel.TaskAttachmentContentData>(Configure);

            // Four owners repeat the same five-type pattern of activity feed, follower, comment,
            // reply and event info: System here, then Proposal at 101, ProposalBreakdownStructure
            // at 107 and Task at 113. Because every type is distinct, changing one owner's set
            // means changing its five overloads, not the other owners'.
            modelBuilder.Entity<DataModel.SystemActivityFeedData>(Configure);
            modelBuilder.Entity<DataModel.SystemFollowerData>(Configure);
            modelBuilder.Entity<DataModel.SystemCommentData>(Configure);
            modelBuilder.Entity<DataModel.SystemReplyData>(Configure);
            modelBuilder.Entity<DataModel.SystemEventInfoData>(Configure);

            modelBuilder.Entity<DataModel.ProposalActivityFeedData>(Configure);
            modelBuilder.Entity<DataModel.ProposalFollowerData>(Configure);
            modelBuilder.Entity<DataModel.ProposalCommentData>(Configure);
            modelBuilder.Entity<DataModel.ProposalReplyData>(Configure);
            modelBuilder.Entity<DataModel.ProposalEventInfoData>(Configure);

            modelBuilder.Entity<DataModel.ProposalBreakdownStructureActivityFeedData>(Configure);
            modelBuilder.Entity<DataModel.ProposalBreakdownStructureFollowerData>(Configure);
            modelBuilder.Entity<DataModel.ProposalBreakdownStructureCommentData>(Configure);
            modelBuilder.Entity<DataModel.ProposalBreakdownStructureReplyData>(Configure);
            modelBuilder.Entity<DataModel.ProposalBreakdownStructureEventInfoData>(Configure);

            modelBuilder.Entity<DataModel.TaskActivityFeedData>(Configure);
            modelBuilder.Entity<DataModel.TaskFollowerData>(Configure);
            modelBuilder.Entity<DataModel.TaskCommentData>(Configure);
            modelBuilder.Entity<DataModel.TaskReplyData>(Configure);
            modelBuilder.Entity<DataModel.TaskEventInfoData>(Configure);

            // Notifications and users are each registered once, on their own.
            modelBuilder.Entity<DataModel.NotificationData>(Configure);

            modelBuilder.Entity<DataModel.UserData>(Configure);

            // Both version types are registered next to each other.
            modelBuilder.Entity<DataModel.VersionData>(Configure);
            modelBuilder.Entity<DataModel.VersionSPData>(Configure);

            // A role type is registered along with its permission type.
            modelBuilder.Entity<DataModel.SecurityRoleData>(Configure);
            modelBuilder.Entity<DataModel.SecurityRolePermissionData>(Configure);

            // A single grant type is registered here.
            modelBuilder.Entity<DataModel.PersistedGrantData>(Configure);

            // The company and report defaults types are configured independently of each other.
            modelBuilder.Entity<DataModel.CompanyData>(Configure);
            modelBuilder.Entity<DataModel.ReportDefaultsData>(Configure);

            modelBuilder.Entity<DataModel.RegistrationData>(Configure);
            modelBuilder.Entity<DataModel.ActivationData>(Configure);

            // There are nine tag types. The access tag comes first, followed by a taggable and tag
            // info pair for each of Proposal, PBS, Task and User.
            modelBuilder.Entity<DataModel.AccessTagData>(Configure);
            modelBuilder.Entity<DataModel.ProposalTaggableComponentData>(Configure);
            modelBuilder.Entity<DataModel.ProposalTagInfoData>(Configure);
            modelBuilder.Entity<DataModel.PBSTaggableComponentData>(Configure);
            modelBuilder.Entity<DataModel.PBSTagInfoData>(Configure);
            modelBuilder.Entity<DataModel.TaskTaggableComponentData>(Configure);
            modelBuilder.Entity<DataModel.TaskTagInfoData>(Configure);
            modelBuilder.Entity<DataModel.UserTaggableData>(Configure);
            modelBuilder.Entity<DataModel.UserTagInfoData>(Configure);

            // The single entity lock type is registered before the six lock object types at 149 to
            // 154. These cover PBS, task, resource alias, resource estimate, travel and travel
            // estimate.
            modelBuilder.Entity<DataModel.EntityLockData>(Configure);

            modelBuilder.Entity<DataModel.PBSLockObjectData>(Configure);
            modelBuilder.Entity<DataModel.TaskLockObjectData>(Configure);
            modelBuilder.Entity<DataModel.ResourceAliasLockObjectData>(Configure);
            modelBuilder.Entity<DataModel.ResourceEstimateLockObjectData>(Configure);
            modelBuilder.Entity<DataModel.TravelLockObjectData>(Configure);
            modelBuilder.Entity<DataModel.TravelEstimateLockObjectData>(Configure);

            // The final block holds the ten workflow types. A new type added here, or anywhere
            // above, needs both a line in this method and a Configure overload for its builder.
            modelBuilder.Entity<DataModel.WorkflowData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowAdminData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepAssociatedUserData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepPBSAssignmentData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepPBSOverrideData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowPBSAssociatedUserOverrideData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepTaskAssignmentData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowStepTaskOverrideData>(Configure);
            modelBuilder.Entity<DataModel.WorkflowTaskAssociatedUserOverrideData>(Configure);
        }
    }
}

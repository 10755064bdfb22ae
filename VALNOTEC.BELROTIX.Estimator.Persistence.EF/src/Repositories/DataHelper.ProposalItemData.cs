/*
 * Converts domain snapshots into persistence data objects for the proposal, template,
 * breakdown-structure, task, travel, tagging, workflow, lock, user and activity-feed repositories.
 * Nearly every method follows one pattern: it creates an empty data object, passes it with the
 * source to the Map overload chosen by the two argument types, and returns it. The field copying
 * therefore happens in Map, and these methods only pick the target type. A few methods preset a
 * key before Map runs, or take a second snapshot for the parent record. One overload turns a whole
 * list of resource fields into an array, and the private methods can be called only from
 * DataHelper code.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.UserManagement;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        // Default Travel Expense Resource Field Info -------------
        public static DefaultTravelExpenseResourceFieldInfoData[] GetData(TravelRateTableSnapshot.TravelElementExpenseSnapshot snapshot,
            Guid destinationId, Guid travelRateTableId, Guid expenseDefinitionId)
        {
            // Count is read once, so the array length and the loop bound always match. An empty
            // ResourceFields yields an empty array, and a null snapshot throws here before
            // anything is allocated.
            var count = snapshot.ResourceFields.Count;
            var data = new DefaultTravelExpenseResourceFieldInfoData[count];

            // Each element is built from the field at the same index, so the output order follows
            // ResourceFields. For three fields, data[0], data[1] and data[2] come from
            // ResourceFields[0], [1] and [2].
            for (var i = 0; i < count; i++)
            {
                // Each slot gets its own new object before Map writes into it, so no slot is left
                // at its default value.
                data[i] = new DefaultTravelExpenseResourceFieldInfoData();
                // The same three ids are passed for every field. All rows in the array therefore
                // share destinationId, travelRateTableId and expenseDefinitionId, and differ only
                // in what Map takes from each field.
                Map(data[i], snapshot.ResourceFields[i], destinationId, travelRateTableId, expenseDefinitionId);
            }

            return data;
        } // GetData

        /// <summary>
        /// Single-field counterpart of the array overload. It repeats the same construct-and-Map
        /// steps instead of being called by the loop, so a change to how one row is built has to be
        /// made in both methods. The three extra Guid parameters separate it from
        /// GetData(ResourceFieldSnapshot), which returns AliasResourceFieldInfoData.
        /// </summary>
        public static DefaultTravelExpenseResourceFieldInfoData GetData(ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot,
            Guid destinationId, Guid travelRateTableId, Guid expenseDefinitionId)
        {
            var data = new DefaultTravelExpenseResourceFieldInfoData();
            Map(data, snapshot, destinationId, travelRateTableId, expenseDefinitionId);
            return data;
        } // GetData

        // Proposal Info Repository --------------------
        public static ProposalData GetData(ProposalSnapshot snapshot)
        {
            // ProposalSnapshot and ProposalTemplateSnapshot both produce a ProposalData. Proposals
            // and templates thus end up in the same data type, each through its own Map overload.
            var data = new ProposalData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static ProposalGeneralInfoData GetData(ProposalGeneralInfoSnapshot snapshot)
        {
            var data = new ProposalGeneralInfoData();
            Map(data, snapshot);
            return data;
        } // GetData

        /// <summary>
        /// The this modifier makes this an extension method, so callers can write
        /// snapshot.GetData(). The same applies to every other method here marked this, such as the
        /// text, PBS content, task content, workflow step and override conversions.
        /// </summary>
        public static ProposalTravelInfoData GetData(this ProposalTravelInfoSnapshot snapshot)
        {
            var data = new ProposalTravelInfoData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static ProposalIntegrationInfoData GetData(ProposalIntegrationInfoSnapshot snapshot)
        {
            var data = new ProposalIntegrationInfoData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static ProposalNotesData GetData(ProposalNotesSnapshot snapshot)
        {
            var data = new ProposalNotesData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static ProposalTextData GetData(this ProposalTextSnapshot snapshot)
        {
            var data = new ProposalTextData();
            Map(data, snapshot);
            return data;
        } // GetData

        // Proposal Template Repository -------------
        public static ProposalData GetData(ProposalTemplateSnapshot snapshot)
        {
            var data = new ProposalData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static LocalResourceCustomFieldData GetData(LocalResourceCustomFieldSnapshot snapshot)
        {
            var data = new LocalResourceCustomFieldData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static TaskCustomFieldDefinitionData GetData(TaskCustomFieldDefinitionSnapshot snapshot)
        {
            var data = new TaskCustomFieldDefinitionData();
            Map(data, snapshot);
            return data;
        } // GetData

        // PBS Repositories -------------------
        public static ProposalBreakdownStructureData GetData(ProposalBreakdownStructureSnapshot snapshot)
        {
            var data = new ProposalBreakdownStructureData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static PBSContentData GetData(this PBSContentSnapshot source)
        {
            var destination = new PBSContentData();
            Map(destination, source);
            return destination;
        } // GetData

        public static PBSAttachmentContentData GetData(PBSAttachmentContentSnapshot snapshot)
        {
            var data = new PBSAttachmentContentData();
            Map(data, snapshot);
            return data;
        } // GetData

        // Task Repositories ------------------
        public static TaskData GetData(TaskSnapshot snapshot)
        {
            var data = new TaskData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static TaskCustomFieldDefinitionListValueData GetData(TaskCustomFieldDefinitionListValueSnapshot source)
        {
            var destination = new TaskCustomFieldDefinitionListValueData();
            Map(destination, source);
            return destination;
        } // GetData

        public static LocalResourceCustomFieldValueData GetData(LocalResourceCustomFieldValueSnapshot source)
        {
            var destination = new LocalResourceCustomFieldValueData();
            Map(destination, source);
            return destination;
        } // GetData

        public static ResourceAliasData GetData(ResourceAliasSnapshot snapshot)
        {
            var data = new ResourceAliasData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static ResourceEstimateData GetData(ResourceEstimateSnapshot snapshot)
        {
            var data = new ResourceEstimateData();
            Map(data, snapshot);
            return data;
        } // GetData

        public static TaskContentData GetData(this TaskContentSnapshot source)
        {
            var destination = new TaskContentData();
            Map(destination, source);
            return destination;
        } // GetData

        public static TaskAttachmentContentData GetData(TaskAttachmentContentSnapshot source)
        {
            var destination = new TaskAttachmentContentData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// C# cannot overload on return type alone, so every method taking one
        /// ResourceFieldSnapshot needs a different name. Its other conversions are
        /// GetTravelResourceFieldData and GetTravelExpenseExternalResourceFieldData, and this plain
        /// GetData is the alias variant.
        /// </summary>
        public static AliasResourceFieldInfoData GetData(ResourceIdentitySnapshot.ResourceFieldSnapshot source)
        {
            var destination = new AliasResourceFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// LocalResourceFieldSnapshot follows the same naming split. GetData gives the alias row,
        /// while GetTravelLocalResourceFieldData and GetTravelExpenseLocalResourceFieldData give
        /// the travel and travel-expense rows.
        /// </summary>
        public static AliasLocalResourceCustomFieldInfoData GetData(ResourceIdentitySnapshot.LocalResourceFieldSnapshot source)
        {
            var destination = new AliasLocalResourceCustomFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// KeyValuePair is a struct, so source can never be null here; its int key and double value
        /// go to Map as one pair. GetTravelDiscreteData takes the identical parameter type, which
        /// is why it cannot also be called GetData.
        /// </summary>
        public static DiscreteValueData GetData(System.Collections.Generic.KeyValuePair<int, double> source)
        {
            var destination = new DiscreteValueData();
            Map(destination, source);
            return destination;
        } // GetData

        // Travel Repository ---------------------
        public static TravelData GetData(TravelSnapshot source)
        {
            var destination = new TravelData();
            Map(destination, source);
            return destination;
        } // GetData

        public static TravelResourceFieldInfoData GetTravelResourceFieldData(ResourceIdentitySnapshot.ResourceFieldSnapshot source)
        {
            var destination = new TravelResourceFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetTravelResourceFieldData

        public static TravelLocalResourceCustomFieldInfoData GetTravelLocalResourceFieldData(ResourceIdentitySnapshot.LocalResourceFieldSnapshot source)
        {
            var destination = new TravelLocalResourceCustomFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetTravelLocalResourceFieldData

        /// <summary>
        /// TravelId comes from the caller because the snapshot argument describes the expense
        /// alone. The object initializer runs before Map, so any TravelId that Map writes would
        /// replace the caller's value.
        /// </summary>
        public static TravelExpenseData GetData(TravelExpenseSnapshot source, System.Guid travelId)
        {
            var destination = new TravelExpenseData() { TravelId = travelId };
            Map(destination, source);
            return destination;
        } // GetData

        public static TravelEstimateData GetData(TravelEstimateSnapshot source)
        {
            var destination = new TravelEstimateData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// Travel counterpart of the DiscreteValueData conversion. It has the same
        /// KeyValuePair&lt;int, double&gt; parameter, so only the method name selects
        /// TravelDiscreteValueData.
        /// </summary>
        public static TravelDiscreteValueData GetTravelDiscreteData(System.Collections.Generic.KeyValuePair<int, double> source)
        {
            var destination = new TravelDiscreteValueData();
            Map(destination, source);
            return destination;
        } // GetTravelDiscreteData

        public static TravelEstimateExpenseData GetData(TravelEstimateExpenseSnapshot source)
        {
            var destination = new TravelEstimateExpenseData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// Private travel-expense variant, callable only within DataHelper. Across these methods,
        /// one ResourceFieldSnapshot type feeds four target types: three are told apart by method
        /// name and the default-travel one by its extra id parameters.
        /// </summary>
        private static TravelExpenseResourceFieldInfoData GetTravelExpenseExternalResourceFieldData(ResourceIdentitySnapshot.ResourceFieldSnapshot source)
        {
            var destination = new TravelExpenseResourceFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetTravelExpenseExternalResourceFieldData

        private static TravelExpenseLocalResourceCustomFieldInfoData GetTravelExpenseLocalResourceFieldData(ResourceIdentitySnapshot.LocalResourceFieldSnapshot source)
        {
            var destination = new TravelExpenseLocalResourceCustomFieldInfoData();
            Map(destination, source);
            return destination;
        } // GetTravelExpenseLocalResourceFieldData

        // Access Tag Repository -------------
        public static AccessTagData GetData(AccessTagSnapshot source)
        {
            var destination = new AccessTagData();
            Map(destination, source);
            return destination;
        } // GetData

        // Proposal Tag Repository -------------
        public static ProposalTaggableComponentData GetProposalComponentData(TaggableComponentSnapshot source)
        {
            var destination = new ProposalTaggableComponentData();
            Map(destination, source);
            return destination;
        } //GetProposalComponentData

        /// <summary>
        /// One TaggableComponentSnapshot type feeds the proposal, PBS and task tag components.
        /// Which data type is built, and with it which Map overload runs, depends only on the
        /// method called.
        /// </summary>
        public static PBSTaggableComponentData GetPBSComponentData(TaggableComponentSnapshot source)
        {
            var destination = new PBSTaggableComponentData();
            Map(destination, source);
            return destination;
        } //GetPBSComponentData

        public static TaskTaggableComponentData GetTaskComponentData(TaggableComponentSnapshot source)
        {
            var destination = new TaskTaggableComponentData();
            Map(destination, source);
            return destination;
        } //GetTaskComponentData

        /// <summary>
        /// User tagging uses a separate snapshot type, TaggableUserSnapshot, so this conversion can
        /// keep the plain GetData name.
        /// </summary>
        public static UserTaggableData GetData(TaggableUserSnapshot source)
        {
            var destination = new UserTaggableData();
            Map(destination, source);
            return destination;
        }//GetData
      
        /// <summary>
        /// TagInfoSnapshot maps to four private tag-info types. The proposal version uses the plain
        /// GetData name, while the PBS, task and user versions need suffixed names because their
        /// parameter type is identical.
        /// </summary>
        private static ProposalTagInfoData GetData(TagInfoSnapshot source)
        {
            var destination = new ProposalTagInfoData();
            Map(destination, source);
            return destination;
        } //GetData

        private static PBSTagInfoData GetPBSData(TagInfoSnapshot source)
        {
            var destination = new PBSTagInfoData();
            Map(destination, source);
            return destination;
        } //GetPBSData

        private static TaskTagInfoData GetTaskData(TagInfoSnapshot source)
        {
            var destination = new TaskTagInfoData();
            Map(destination, source);
            return destination;
        } //GetTaskData

        private static UserTagInfoData GetUserTagData(TagInfoSnapshot source)
        {
            var destination = new UserTagInfoData();
            Map(destination, source);
            return destination;
        }//GetUserTagData

        // Workflow Repository ---------------------
        public static WorkflowData GetData(WorkflowSnapshot source)
        {
            var destination = new WorkflowData();
            Map(destination, source);
            return destination;
        } // GetData

        public static WorkflowStepData GetData(this WorkflowStepSnapshot source)
        {
            var destination = new WorkflowStepData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// Private, so workflow admin rows are produced only from inside DataHelper rather than by
        /// repository callers.
        /// </summary>
        private static WorkflowAdminData GetData(WorkflowAdminSnapshot source)
        {
            var destination = new WorkflowAdminData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// An assignment snapshot becomes either a PBS or a task assignment row, chosen by calling
        /// GetPBSData or GetTaskData. These names also exist for TagInfoSnapshot, which is allowed
        /// because the parameter types differ.
        /// </summary>
        public static WorkflowStepPBSAssignmentData GetPBSData(WorkflowStepAssignmentSnapshot source)
        {
            var destination = new WorkflowStepPBSAssignmentData();
            Map(destination, source);
            return destination;
        } // GetPBSData

        /// <summary>
        /// As an extension, an override snapshot can be converted with override.GetPBSData() or
        /// override.GetTaskData(). The row type depends solely on which of the two is called.
        /// </summary>
        public static WorkflowStepPBSOverrideData GetPBSData(this WorkflowStepOverrideSnapshot source)
        {
            var destination = new WorkflowStepPBSOverrideData();
            Map(destination, source);
            return destination;
        }// GetPBSData

        public static WorkflowStepTaskAssignmentData GetTaskData(WorkflowStepAssignmentSnapshot source)
        {
            var destination = new WorkflowStepTaskAssignmentData();
            Map(destination, source);
            return destination;
        } // GetTaskData

        public static WorkflowStepTaskOverrideData GetTaskData(this WorkflowStepOverrideSnapshot source)
        {
            var destination = new WorkflowStepTaskOverrideData();
            Map(destination, source);
            return destination;
        } // GetTaskData

        /// <summary>
        /// AssociatedUserSnapshot is converted three ways: a step user here, and PBS or task
        /// override users in the two methods below. All three are private.
        /// </summary>
        private static WorkflowStepAssociatedUserData GetData(AssociatedUserSnapshot source)
        {
            var destination = new WorkflowStepAssociatedUserData();
            Map(destination, source);
            return destination;
        } // GetData

        private static WorkflowPBSAssociatedUserOverrideData GetPBSOverrideData(AssociatedUserSnapshot source)
        {
            var destination = new WorkflowPBSAssociatedUserOverrideData();
            Map(destination, source);
            return destination;
        } // GetPBSOverrideData

        private static WorkflowTaskAssociatedUserOverrideData GetTaskOverrideData(AssociatedUserSnapshot source)
        {
            var destination = new WorkflowTaskAssociatedUserOverrideData();
            Map(destination, source);
            return destination;
        } // GetTaskOverrideData

        // Entity Lock Repository ------------------
        public static EntityLockData GetEntityLockData(EntityLockSnapshot source)
        {
            var destination = new EntityLockData();
            Map(destination, source);
            return destination;
        } // GetEntityLockData

        # region Task Custom Field

        private static TaskCustomFieldValueData GetData(TaskCustomFieldValueSnapshot source)
        {
            // source.Definition is read before Map, so a null source throws NullReferenceException
            // at this line. The Definition value fills TaskCustomFieldDefinitionId in the
            // initializer, and Map runs afterwards, so it can still overwrite that value.
            var destination = new TaskCustomFieldValueData() { TaskCustomFieldDefinitionId = source.Definition };
            Map(destination, source);
            return destination;
        }
        #endregion

        // User Repository ------------------
        public static UserData GetData(UserSnapshot source)
        {
            // The user row is built the same way as the others, with nothing preset before Map.
            var destination = new UserData();
            Map(destination, source);
            return destination;
        }

        // System Activity Repository ---------------
        public static SystemActivityFeedData GetData(SystemActivitySnapshot source)
        {
            // The system activity feed row comes from the activity snapshot alone. Followers,
            // comments, replies and event info are converted by the separate methods that follow.
            var destination = new SystemActivityFeedData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// Follower rows take both the activity and the follower, and both go to one three-argument
        /// Map call. This overload coexists with GetData(SystemActivitySnapshot) because the
        /// parameter lists differ in length.
        /// </summary>
        public static SystemFollowerData GetData(SystemActivitySnapshot activity, ActivityFeedSnapshot.FollowerSnapshot source)
        {
            var destination = new SystemFollowerData();
            Map(destination, activity, source);
            return destination;
        } // GetData

        /// <summary>
        /// CommentSnapshot serves both the system and the proposal feeds. The comment, reply and
        /// event-info conversions therefore carry System or Proposal in their names instead of
        /// overloading GetData.
        /// </summary>
        public static SystemCommentData GetSystemCommentData(CommentSnapshot source)
        {
            var destination = new SystemCommentData();
            Map(destination, source);
            return destination;
        }//GetSystemCommentData

        /// <summary>
        /// A reply is mapped with its parent comment passed alongside it, so Map receives both
        /// snapshots in a single call.
        /// </summary>
        public static SystemReplyData GetSystemReplyData(CommentSnapshot comment, ReplySnapshot source)
        {
            var destination = new SystemReplyData();
            Map(destination, comment, source);
            return destination;
        }//GetSystemReplyData

        public static SystemEventInfoData GetSystemEventInfoData(EventInfoSnapshot source)
        {
            var destination = new SystemEventInfoData();
            Map(destination, source);
            return destination;
        }//GetSystemEventInfoData

        // Proposal Activity Repository ---------------
        public static ProposalActivityFeedData GetData(this ProposalActivitySnapshot source)
        {
            // The proposal feed methods mirror the system ones but target Proposal data types.
            // Several are extension methods, so a comment can be converted with
            // comment.GetProposalCommentData(), while the system versions must be called as static
            // methods.
            var destination = new ProposalActivityFeedData();
            Map(destination, source);
            return destination;
        } // GetData

        /// <summary>
        /// Two-snapshot follower overload. Unlike the one-argument extension GetData on
        /// ProposalActivitySnapshot, it is a plain static method, so it is called as
        /// DataHelper.GetData(activity, follower).
        /// </summary>
        public static ProposalFollowerData GetData(ProposalActivitySnapshot activity, ActivityFeedSnapshot.FollowerSnapshot source)
        {
            var destination = new ProposalFollowerData();
            Map(destination, activity, source);
            return destination;
        } // GetData

        public static ProposalCommentData GetProposalCommentData(this CommentSnapshot source)
        {
            var destination = new ProposalCommentData();
            Map(destination, source);
            return destination;
        }//GetProposalCommentData

        /// <summary>
        /// Proposal counterpart of GetSystemReplyData, taking the same comment and reply pair but
        /// producing a ProposalReplyData.
        /// </summary>
        public static ProposalReplyData GetProposalReplyData(CommentSnapshot comment, ReplySnapshot source)
        {
            var destination = new ProposalReplyData();
            Map(destination, comment, source);
            return destination;
        }//GetProposalReplyData

        /// <summary>
        /// Extension form of the event-info conversion. The system version, GetSystemEventInfoData,
        /// takes the same EventInfoSnapshot but is not marked this.
        /// </summary>
        public static ProposalEventInfoData GetProposalEventInfoData(this EventInfoSnapshot source)
        {
            var destination = new ProposalEventInfoData();
            Map(destination, source);
            return destination;
        }//GetProposalEventInfoData
    }
}

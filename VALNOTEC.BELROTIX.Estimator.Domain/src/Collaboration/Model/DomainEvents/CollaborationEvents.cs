/*
 * Defines the domain events raised when something changes on a proposal breakdown structure:
 * activities, comments, replies, followers, tasks, locks and workflow step assignments. The events
 * are built up through three abstract layers. CollaborationEvent requires a user name. The generic
 * layer adds the source aggregate and its event info, and reads SourceId from that source.
 * ProposalCollaborationEvent adds the owning Proposal. Each concrete event passes its arguments up
 * this chain and adds its own payload, such as a comment, follower, task or previous name. Every
 * property in the file has a private setter and is assigned only in a constructor.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    /// <summary>
    /// Root of the collaboration events, so a handler can read the acting user and the affected
    /// aggregate's id without knowing the concrete source type.
    /// </summary>
    public abstract class CollaborationEvent: DomainEvent
    {
        /// <summary>
        /// Abstract so that each subclass decides where the id comes from; the generic subclass
        /// reads it from Source instead of storing its own copy.
        /// </summary>
        public abstract EntityId SourceId { get; }

        /// <summary>
        /// This check runs before any derived constructor body. So a null user name is reported
        /// ahead of every other null argument, even when several are null.
        /// </summary>
        public CollaborationEvent(StandardName userName)
        {
            if (userName == null)
                throw new ArgumentNullException(nameof(userName));

            UserName = userName;
        }

        /// <summary>
        /// Set only by the constructor above, so it is non-null on every instance built through it.
        /// </summary>
        public StandardName UserName { get; private set; }
    }
    /// <summary>
    /// The constraints tie the source to AggregateRoot and the info to EventInfo. This lets
    /// SourceId be derived from Source.Id and gives handlers typed access to both objects.
    /// </summary>
    public abstract class CollaborationEvent<TSource, TEventInfo> : CollaborationEvent
       where TSource : AggregateRoot
       where TEventInfo : EventInfo
    {
        /// <summary>
        /// Runs after the base user-name check, then tests source before eventInfo. With a valid
        /// userName and both of the others null, the exception names source.
        /// </summary>
        public CollaborationEvent(TSource source, StandardName userName, TEventInfo eventInfo) : base(userName)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (eventInfo == null)
                throw new ArgumentNullException(nameof(eventInfo));

            Source = source;
            EventInfo = eventInfo;
        }

        /// <summary>
        /// Reads through Source on every access, so it returns whatever Id the source object holds
        /// at the time of the call, not at construction.
        /// </summary>
        public override EntityId SourceId { get { return Source.Id; } }

        public TSource Source { get; private set; }
        
        public TEventInfo EventInfo { get; private set; }
    }


    /// <summary>
    /// Adds the proposal that owns the changed structure. Every concrete collaboration event in
    /// this namespace derives from this class.
    /// </summary>
    public abstract class ProposalCollaborationEvent<TSource, TEventInfo> : CollaborationEvent<TSource, TEventInfo>
       where TSource : AggregateRoot
       where TEventInfo : EventInfo
    {
        /// <summary>
        /// The proposal is checked last. The full order of null checks is userName, source,
        /// eventInfo, proposal, so a null proposal is only reported once the other three are
        /// present.
        /// </summary>
        public ProposalCollaborationEvent(TSource source, StandardName userName, TEventInfo eventInfo, Proposal proposal) : base(source, userName, eventInfo) 
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            Proposal = proposal;
        }

        public Proposal Proposal { get; private set; }
    }

    /// <summary>
    /// The four workflow step assignment events are sealed and carry nothing beyond the shared base
    /// data. The event type alone tells a handler which kind of assignment change took place.
    /// </summary>
    public sealed class PBSActivityWorkflowStepAssignmentOverriden : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public PBSActivityWorkflowStepAssignmentOverriden(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }

    public sealed class PBSActivityWorkflowStepAssignmentRejected : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public PBSActivityWorkflowStepAssignmentRejected(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }

    public sealed class PBSActivityWorkflowStepAssignmentAdvanced : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public PBSActivityWorkflowStepAssignmentAdvanced(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }

    public sealed class PBSWorkflowStepAssignmentCreated : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public PBSWorkflowStepAssignmentCreated(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }

    /// <summary>
    /// Adds a required comment. It is validated only after the base constructors have accepted
    /// userName, pbs, eventInfo and proposal.
    /// </summary>
    public class ProposalBreakdownStructureActivityCommentCreated : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityCommentCreated(ProposalBreakdownStructureComment comment, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal) 
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));

            Comment = comment;
        }

        
        public ProposalBreakdownStructureComment Comment { get; private set; }
    }

    /// <summary>
    /// Same shape as the comment-created event. It carries the removed comment object itself, with
    /// the same null rule.
    /// </summary>
    public class ProposalBreakdownStructureActivityCommentDeleted : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityCommentDeleted(ProposalBreakdownStructureComment comment, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));

            Comment = comment;
        }


        public ProposalBreakdownStructureComment Comment { get; private set; }
    }
    /// <summary>
    /// Involves two structures: pbs goes to the base as Source, and sorce is kept separately as
    /// FromPBS.
    /// </summary>
    public class ProposalBreakdownStructureActivityCopied : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        /// <summary>
        /// Unlike the other extra arguments in this file, sorce is stored without a null check, so
        /// FromPBS is null whenever no source structure is passed.
        /// </summary>
        public ProposalBreakdownStructureActivityCopied(ProposalBreakdownStructure sorce, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal): base(pbs, userName, eventInfo, proposal)
        {
            FromPBS = sorce;
        }

        public ProposalBreakdownStructure FromPBS { get; private set; }
    }

    public class ProposalBreakdownStructureActivityDeleted: ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityDeleted(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }
    /// <summary>
    /// Follower is required. The removal event below applies the same check, so both events carry
    /// the follower they concern.
    /// </summary>
    public class ProposalBreakdownStructureActivityFollowerAdded : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityFollowerAdded(Follower follower, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            if (follower == null)
                throw new ArgumentNullException(nameof(follower));

            Follower = follower;
        }

        
        public Follower Follower { get; private set; }
    }

    public class ProposalBreakdownStructureActivityFollowerRemoved : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityFollowerRemoved(Follower follower, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            if (follower == null)
                throw new ArgumentNullException(nameof(follower));

            Follower = follower;
        }


        public Follower Follower { get; private set; }
    }
    
    /// <summary>
    /// The parent comment and the reply are both required. Comment is checked first, so if both are
    /// null the exception names comment.
    /// </summary>
    public class ProposalBreakdownStructureActivityReplyAdded : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityReplyAdded(ProposalBreakdownStructureComment comment, ProposalBreakdownStructureReply reply, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs , userName, eventInfo , proposal) 
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));

            if (reply == null)
                throw new ArgumentNullException(nameof(reply));

            Comment = comment;
            Reply = reply;
        }


        public ProposalBreakdownStructureComment Comment { get; private set; }

        /// <summary>
        /// The reply is received as ProposalBreakdownStructureReply but exposed through the Reply
        /// type, so handlers see it as Reply.
        /// </summary>
        public Reply Reply { get; private set; }
    }

    /// <summary>
    /// Mirrors the reply-added event, with the same argument order and the same null checks in the
    /// same sequence.
    /// </summary>
    public class ProposalBreakdownStructureActivityReplyRemoved : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityReplyRemoved(ProposalBreakdownStructureComment comment, ProposalBreakdownStructureReply reply, ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal) 
        {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));

            if (reply == null)
                throw new ArgumentNullException(nameof(reply));

            Comment = comment;
            Reply = reply;
        }
        public ProposalBreakdownStructureComment Comment { get; private set; }

        public Reply Reply { get; private set; }
    }

    public class ProposalBreakdownStructureActivityCreated : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityCreated(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }

    /// <summary>
    /// Derives straight from DomainEvent, so it has no user name, source, SourceId or proposal. Its
    /// only content is the event info record.
    /// </summary>
    public class ProposalBreakdownStructureEventInfoCreated : DomainEvent
    {
        public ProposalBreakdownStructureEventInfoCreated(ProposalBreakdownStructureEventInfo eventInfo)
        {
            if (eventInfo == null)
                throw new ArgumentNullException(nameof(eventInfo));

            this.EventInfo = eventInfo;
        }

        public ProposalBreakdownStructureEventInfo EventInfo { get; private set; }
    }

    /// <summary>
    /// Counterpart of the created event above, with the same single required argument.
    /// </summary>
    public class ProposalBreakdownStructureEventInfoDeleted : DomainEvent
    {
        public ProposalBreakdownStructureEventInfoDeleted(ProposalBreakdownStructureEventInfo eventInfo)
        {
            if (eventInfo == null)
                throw new ArgumentNullException(nameof(eventInfo));

            this.EventInfo = eventInfo;
        }
        public ProposalBreakdownStructureEventInfo EventInfo { get; private set; }
    }

    public class ProposalBreakdownStructureActivityImported : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityImported(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal) 
        {
        }
    }

    /// <summary>
    /// Lock and unlock carry only the base data; which of the two happened is told by the event
    /// type.
    /// </summary>
    public class ProposalBreakdownStructureActivityLocked : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityLocked(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal) 
        {
        }
    }

    public class ProposalBreakdownStructureActivityMoved : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        /// <summary>
        /// pbs becomes Source, and parent is kept separately and must be non-null. The
        /// moved-as-root event below takes no parent argument at all.
        /// </summary>
        public ProposalBreakdownStructureActivityMoved(ProposalBreakdownStructure pbs, ProposalBreakdownStructure parent, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal) 
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            Parent = parent;
        }
        
        public ProposalBreakdownStructure Parent { get; private set; }
    }

    public class ProposalBreakdownStructureActivityMovedAsRoot : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityMovedAsRoot(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }
    public class ProposalBreakdownStructureActivityRenamed : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        /// <summary>
        /// Keeps only the prior ElementName, which must be non-null; the event takes no separate
        /// new-name argument.
        /// </summary>
        public ProposalBreakdownStructureActivityRenamed(ProposalBreakdownStructure pbs, ElementName previous, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            if (previous == null)
                throw new ArgumentNullException(nameof(previous));

            Previous = previous;
        }
        public ElementName Previous { get; private set; }
    }

    public class ProposalBreakdownStructureActivityTaskCopied : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        /// <summary>
        /// The argument order differs from the property names: source becomes FromTask and task
        /// becomes Task. Neither is null-checked, so either one may be null.
        /// </summary>
        public ProposalBreakdownStructureActivityTaskCopied(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Task source, Task task, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            Task = task;
            FromTask = source;
        }

        public Task Task { get; private set; }

        public Task FromTask { get; private set; }
    }

    public class ProposalBreakdownStructureActivityTaskCreated : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        /// <summary>
        /// task is stored without a null check, as in the deleted and imported task events, so Task
        /// may be null.
        /// </summary>
        public ProposalBreakdownStructureActivityTaskCreated(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Task task, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            Task = task;
        }

        public Task Task { get; private set; }
    }
    public class ProposalBreakdownStructureActivityTaskDeleted : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityTaskDeleted(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Task task, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            Task = task;
        }
        public Task Task { get; private set; }
    }

    public class ProposalBreakdownStructureActivityTaskImported : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityTaskImported(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Task task, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
            Task = task;
        }
        public Task Task { get; private set; }
    }

    public class ProposalBreakdownStructureActivityUnlocked : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalBreakdownStructureEventInfo>
    {
        public ProposalBreakdownStructureActivityUnlocked(ProposalBreakdownStructure pbs, StandardName userName, ProposalBreakdownStructureEventInfo eventInfo, Proposal proposal) : base(pbs, userName, eventInfo, proposal)
        {
        }
    }
}

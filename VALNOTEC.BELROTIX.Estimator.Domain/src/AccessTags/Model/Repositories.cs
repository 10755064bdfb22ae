/*
 * Declares the persistence and traversal contracts for access tagging. Repositories look up
 * taggable components and users by their source entity, resolve the tags attached to proposals,
 * PBS entries and tasks, and answer access questions for a TaggableUser. A visitor walks proposal,
 * PBS and task nodes. Reads and checks return Tasks, while Create, CreateBatch, Update and Delete
 * are plain void calls that give the caller no result to inspect.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
	public interface ITaggableComponentRepository : IRepository
	{
		/// <summary>
		/// A lookup is keyed by the source id together with a ComponentType, so callers must pass
		/// the type that matches the source they hold.
		/// </summary>
		Task<TaggableComponent> FindBySourceAsync(EntityId source, ComponentType type);
		Task<IEnumerable<TaggableComponent>> FindManyBySourceAsync(IEnumerable<EntityId> sources, ComponentType type);
		Task<IEnumerable<TaggableComponent>> FindAllByProposalAsync(EntityId proposalId);
		Task<bool> HasTagsAsync(EntityId proposal);
		Task<ComponentStructure> GetProposalStructureAsync(EntityId source);
		Task<ComponentStructure> GetPBSStructureAsync(EntityId proposalId, EntityId source);
		Task<ComponentStructure> GetTaskStructureAsync(EntityId proposalId, EntityId source);
		Task<TaggableComponent> GetPBSMaster(EntityId proposalId, EntityId pbs);
		Task<TaggableComponent> GetTaskMaster(EntityId proposalId, EntityId taskPBS);

		/// <summary>
		/// Takes the selected PBS ids and task ids alongside the proposal and user, and answers
		/// with one bool for the whole selection rather than one answer per item.
		/// </summary>
		Task<bool> HasAccessToAllTasks(EntityId proposalId, IEnumerable<EntityId> selectedPBS, IEnumerable<EntityId> selectedTasks, TaggableUser taggableUser);
		Task<bool> HasFullProposalAccess(EntityId proposalId, TaggableUser taggableUser);

		Task<IEnumerable<EntityId>> ResolveTasksTagsAsync(IEnumerable<ProposalManagement.Model.Task> entities);
		/// <summary>
		/// This overload on ids pairs each entity id with its TagInfo array, whereas the overload
		/// on Task entities above returns only a flat sequence of EntityId values.
		/// </summary>
		Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTasksTagsAsync(IEnumerable<EntityId> entities);
		Task<IEnumerable<EntityId>> ResolvePBSTagsAsync(ProposalBreakdownStructure entities);
		Task<KeyValuePair<EntityId, TagInfo[]>> ResolvePBSTagsAsync(EntityId entity);
		Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveProposalTagsAsync(IEnumerable<EntityId> entities);

		void Create(TaggableComponent component);
		void CreateBatch(IEnumerable<TaggableComponent> components);
		void Update(TaggableComponent component);
		void Delete(TaggableComponent component);
	}

	public interface ITaggableSource : IAggregateRoot
	{
		EntityId Id { get; }
	}

	public interface ITaggableUserRepository : IRepository
	{
		Task<TaggableUser> FindBySourceAsync(EntityId source);
		Task<IEnumerable<TaggableUser>> FindByTagsAsync(IEnumerable<EntityId> tags);
		Task<bool> HasTagsAsync(EntityId user);

		void Create(TaggableUser taggableUser);
		void Update(TaggableUser taggableUser);
		void Delete(TaggableUser taggableUser);
	}

	public interface ITaggableVisitor
	{
		/// <summary>
		/// Each node kind has Enter, Visit and Leave hooks, so an implementation can act before, at
		/// and after a node; the order of the calls is set by whatever walks the nodes.
		/// </summary>
		void Enter(ProposalNode proposal);
		void Visit(ProposalNode proposal);
		void Leave(ProposalNode proposal);

		void Enter(PBSNode pbs);
		void Visit(PBSNode pbs);
		void Leave(PBSNode pbs);

		void Enter(TaskNode task);
		void Visit(TaskNode task);
		void Leave(TaskNode task);
	}

}

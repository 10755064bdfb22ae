/*
 * Declares the domain service contracts for access tags. They cover creating, renaming and batch
 * deleting tags, assigning tags and users to each other, and setting or clearing tags on
 * proposals, templates, PBS entries and tasks. They also resolve which tags apply to components or
 * sources, and check whether the context user may access, import or move tagged items.
 * GetModifications turns a component and a requested tag list into an UpdateAccessTagsInfo, the
 * same type the Update services accept, which then applies it together with a TaggableUser.
 * Structure building and tag resolution each come as a service with a matching strategy that
 * returns the same kind of result.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
	/// <summary>
	/// Both assign services take two EntityId sequences in opposite order, users then tags here and
	/// tags then users below, so swapped arguments still compile.
	/// </summary>
	public interface IAssignMultipleTagsToUsersService
	{
		Task<IEnumerable<TaggableUser>> AssignAsync(IEnumerable<EntityId> users, IEnumerable<EntityId> tags);
	}

	public interface IAssignMultipleUsersToTagsService
	{
		Task<IEnumerable<TaggableUser>> AssignAsync(IEnumerable<EntityId> tags, IEnumerable<EntityId> users);
	}

	public interface IBuildCompositeStructureService
	{
		Node Build(ComponentStructure structure);
	}

	/// <summary>
	/// Unlike the service above, the strategy receives the target component, its master and the
	/// surrounding components, and returns the Node built from them.
	/// </summary>
	public interface IBuildCompositeStructureStrategy
	{
		Node Build(TaggableComponent target, TaggableComponent master, IEnumerable<TaggableComponent> components);
	}

	public interface IClearProposalTagsService
	{
		Task<UpdateAccessTagsResponse> ClearAsync(EntityId proposal);
	}

	public interface IClearProposalTemplateTagsService
	{
		Task<UpdateAccessTagsResponse> ClearAsync(EntityId template);
	}

	public interface IContextUserCanAccessTaggableService
	{
		/// <summary>
		/// Takes a params array, so one or several components can be checked in a single call, and
		/// the outcome comes back together in one CanAccessTaggablesResults.
		/// </summary>
		Task<CanAccessTaggablesResults> CanAccessAsync(params ITaggableComponent[] taggables);
	}

	public interface IContextUserCanAccessTaggableSourceService
	{
		Task<bool> CanAccessAsync(IEnumerable<ITaggableSource> entities, ComponentType type);
	}

	public interface ICreateAccessTagService
	{
		Task<AccessTag> CreateAsync(StandardName name, StandardText description);
	}

	public interface ICreateBatchAccessTagsService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchAccessTagData[] accessTags);
	}

	public interface ICreateProposalTagsService
	{
		Task<UpdateAccessTagsResponse> CreateAsync(EntityId proposal, IEnumerable<EntityId> tags, TaggableUser taggableUser);
	}

	public interface ICreateProposalTemplateTagsService
	{
		Task<UpdateAccessTagsResponse> CreateAsync(EntityId template, IEnumerable<EntityId> tags, TaggableUser taggableUser);
	}

	public interface IDeleteBatchAccessTagsService
	{
		Task<BatchDomainResult> DeleteAsync(EntityId[] accessTags);
	}

	public interface IRenameAccessTagService
	{
		Task RenameAsync(AccessTag accessTag, StandardName name);
	}

	public interface ITaggableComponentTagResolverService
	{
		Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTagsAsync(IEnumerable<ITaggableComponent> taggables);
	}

	public interface ITaggableProcessHelperService
	{
		/// <summary>
		/// Produces the UpdateAccessTagsInfo that the Update services below accept, working from
		/// one component and a requested tag list.
		/// </summary>
		UpdateAccessTagsInfo GetModifications(TaggableComponent component, IEnumerable<EntityId> tags);
	}

	public interface ITaggableSourceTagResolverService
	{
		Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveTagsAsync(IEnumerable<ITaggableSource> sources, ComponentType type);
	}

	public interface ITaggableTagResolverStrategy
	{
		Task<IEnumerable<KeyValuePair<EntityId, TagInfo[]>>> ResolveAsync(IEnumerable<EntityId> sources);
	}

	public interface IUpdatePBSTagsService
	{
		Task<UpdateAccessTagsResponse> UpdateAsync(ProposalBreakdownStructure pbs, UpdateAccessTagsInfo info, TaggableUser taggableUser);
	}

	public interface IUpdateProposalTagsService
	{
		Task<UpdateAccessTagsResponse> UpdateAsync(EntityId proposal, UpdateAccessTagsInfo info, TaggableUser taggableUser);
	}

	public interface IUpdateProposalTemplateTagsService
	{
		Task<UpdateAccessTagsResponse> UpdateAsync(EntityId template, UpdateAccessTagsInfo info, TaggableUser taggableUser);
	}

	public interface IUpdateTaskTagsService
	{
		Task<UpdateAccessTagsResponse> UpdateAsync(ProposalManagement.Model.Task task, UpdateAccessTagsInfo info, TaggableUser taggableUser);
	}

	public interface IUpdateUserTagsService
	{
		Task<TaggableUser> UpdateAsync(UserManagement.Model.User user, IEnumerable<EntityId> tags);
	}

	public interface IVerifyCanImportPBSService
	{
		Task<bool> VerifyAsync(ProposalBreakdownStructure pbs);
	}

	public interface IVerifyCanMoveAllTasksService
	{
		/// <summary>
		/// Checks a set of tasks against one target PBS and reports through a VerifyMoveTasksResult
		/// instead of the plain bool that the import check above returns.
		/// </summary>
		Task<VerifyMoveTasksResult> VerifyAsync(IEnumerable<Estimator.Domain.ProposalManagement.Model.Task> tasks, ProposalBreakdownStructure target);
	}

	public interface IVerifyCanMovePBSWithTagsService
	{
		Task<VerifyMovePBSResult> VerifyAsync(ProposalBreakdownStructure pbs, ProposalBreakdownStructure target);
	}
}
